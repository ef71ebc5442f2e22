using System;

namespace TorroTro.Common.Exceptions
{
    /// <summary>
    /// Sdk导出异常类
    /// </summary>
    [Serializable]
	public class BizException : Exception
	{
		/// <summary>
		/// Constructors only forward to Exception; the SDK sets Source itself when it needs to
		/// carry the result code.
		/// </summary>
		public BizException(String msg)
		: base(msg)
		{
		}

		public BizException(String msg,Exception innerException)
			: base(msg,innerException)
		{
		}
	}
}
