/*
 * Small shared types. An attribute gives enum fields a Chinese description. LEDException wraps a
 * failed LED card call together with its cause. CustomException reports an evaluator reply error.
 */
using System;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 枚举项的中文描述
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        public EnumDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    /// <summary>
    /// LED 控制卡调用失败
    /// </summary>
    public class LEDException : Exception
    {
        public LEDException(string message, Exception innerException) : base(message, innerException)
        { }
    }

    /// <summary>
    /// 评价器应答错误
    /// </summary>
    public class CustomException : Exception
    {
        public CustomException(string message) : base(message)
        { }
    }
}
