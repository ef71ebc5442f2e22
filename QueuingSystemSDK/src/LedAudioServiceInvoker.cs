/*
 * Sends text to read aloud and LED messages to a remote service, picking the transport from the
 * LEDAUDIOSERVICE_TYPE setting, which defaults to SOAP. SOAP calls go through WcfHelper by method
 * name; JSON calls post a serialized anonymous object to endpoints built by getEndpointsForJson.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QueuingSystemSDK
{
    public class LedAudioServiceInvoker
    {
        public static void Read(string url, string text)
        {
            string serviceType = SystemControl.Get("LEDAUDIOSERVICE_TYPE", "SOAP");
            // The match is exact and case-sensitive, so any setting other than "SOAP" or "JSON"
            // sends nothing.
            if (serviceType == "SOAP")
            {
                WcfHelper.ExecuteMethod<IWCFService>(url, "Read", new object[] { text });
            }
            if (serviceType == "JSON")
            {
                dynamic obj = new { text = text };
                HttpHelper.httpPostByJson(
                    getEndpointsForJson(url, "json", "Read"), 
                    JsonUtils.JsonSerializer(obj));
            }
        }

        public static void Send(string url, List<LedClient> clients, string ledMessage)
        {
            string serviceType = SystemControl.Get("LEDAUDIOSERVICE_TYPE", "SOAP");
            if (serviceType == "SOAP")
            {
                WcfHelper.ExecuteMethod<IWCFService>(url, "Send", new object[] { clients, ledMessage });
            }
            if (serviceType == "JSON")
            {
                // The message goes in a JSON property named "name", next to the clients list.
                dynamic obj = new { clients = clients, name = ledMessage };
                HttpHelper.httpPostByJson(
                    getEndpointsForJson(url, "json", "Send"),
                JsonUtils.JsonSerializer(obj));
            }
        }

        private static List<string> getEndpointsForJson(string url, string type, string method)
        {
            List<string> endpoints = HttpHelper.getEndPoints(url);
            // Changes the list in place; for example, "base" with "json" and "Send" becomes
            // "base/json/Send".
            for (int i = 0; i < endpoints.Count; i++)
            {
                endpoints[i] = endpoints[i] + "/" + type + "/" + method;
            }
            return endpoints;
        }
    }
}
