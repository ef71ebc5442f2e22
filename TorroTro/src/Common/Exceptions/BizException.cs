/*
 * Exception type for business failures, carrying a message and, optionally, an inner exception.
 */
using System;

namespace TorroTro.Common.Exceptions
{
    [Serializable]
    public class BizException : Exception
    {
        public BizException(string msg)
            : base(msg)
        { }

        public BizException(string msg, Exception innerException)
            : base(msg, innerException)
        { }
    }
}
