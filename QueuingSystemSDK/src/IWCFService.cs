/*
 * Defines a WCF service contract whose operations mostly return int codes, while Push and Pull
 * exchange Notification objects addressed by topic and channel.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace QueuingSystemSDK
{
    [ServiceContract]
    public interface IWCFService
    {
        [OperationContract]
        int Read(string name);

        [OperationContract]
        int ReadAsync(string name);

        [OperationContract]
        int Send(List<LedClient> clients, string name);

        [OperationContract]
        Notification Push(string topic, string channel, string command, string data);

        [OperationContract]
        Notification Pull(string topic, string channel);

        /// <summary>
        /// Acknowledge and Commit name one message by a guid string, whereas CommitAll takes a
        /// topic and channel pair.
        /// </summary>
        [OperationContract]
        int Acknowledge(string guid);

        [OperationContract]
        int Commit(string guid);

        [OperationContract]
        int CommitAll(string topic, string channel);
    }
}
