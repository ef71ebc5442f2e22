/*
 * Holds one message as a data contract with a guid, a topic and channel, a command, a string
 * payload, a long time and an int status, each serialized as a member.
 */
using System.Runtime.Serialization;

namespace QueuingSystemSDK
{
    [DataContract]
    public class Notification
    {
        [DataMember]
        public string guid { get; set; }
        [DataMember]
        public string topic { get; set; }
        [DataMember]
        public string channel { get; set; }
        [DataMember]
        public string command { get; set; }
        [DataMember]
        public string data { get; set; }
        [DataMember]
        public long time { get; set; }
        [DataMember]
        public int status { get; set; }
    }
}
