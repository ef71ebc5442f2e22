/*
 * Exception for ID-card reader failures, with an optional inner exception that carries the
 * underlying cause.
 */
using System;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 读卡器异常
    /// </summary>
    public class IdCardException : Exception
    {
        public IdCardException(string message) : base(message)
        { }

        public IdCardException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
