/*
 * Pairs a topic and channel with an int lag value, serialized as a data contract.
 */
using System.Runtime.Serialization;

namespace QueuingSystemSDK
{
    [DataContract]
    public class NotificationLag
    {
        [DataMember]
        public string topic { get; set; }
        [DataMember]
        public string channel { get; set; }
        [DataMember]
        public int lag { get; set; }
    }
}
