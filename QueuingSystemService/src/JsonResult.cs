/*
 * Result object returned by the JSON interface, serialized through its DataMember properties.
 */
using System;
using System.Runtime.Serialization;

namespace QueuingSystemService
{
    /// <summary>
    /// JSON 接口的统一返回结果
    /// </summary>
    [DataContract]
    public class JsonResult
    {
        [DataMember]
        public int code { get; set; }
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public bool success { get; set; }
        [DataMember]
        public int effects { get; set; }
        [DataMember]
        public string data { get; set; }

        public JsonResult(int code)
        {
            this.code = code;
        }

        public JsonResult(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        /// <summary>
        /// Code -1 with the exception's message marks a failure. The other constructors also leave
        /// success false, so callers set it on success.
        /// </summary>
        public JsonResult(Exception ex)
        {
            code = -1;
            message = ex.Message;
            success = false;
        }
    }
}
