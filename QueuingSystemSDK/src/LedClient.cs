using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace QueuingSystemSDK
{
    /// <summary>
    /// LED 客户端：serial 为接入 WebSocket 时 cookie 中的 serial；参数来自 SRV_MAPPING.PARAMS（JSON）
    /// </summary>
    [DataContract]
    public class LedClient
    {
        [DataMember]
        public int serial { get; set; }

        [DataMember]
        public string text { get; set; }

        public LedClient()
        { }

        public LedClient(string parameters, string text)
        {
            JsonConvert.PopulateObject(parameters, this);
            this.text = text;
        }
    }
}
