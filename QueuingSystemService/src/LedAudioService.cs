/*
 * Forwards speech and LED requests to one shared WCFService instance and returns its results
 * unchanged.
 */
using QueuingSystemSDK;
using QueuingSystemWCFService;
using System.Collections.Generic;

namespace QueuingSystemService
{
    /// <summary>
    /// JSON 接口的语音与 LED 功能，与 SOAP 服务 WCFService 做同样的工作
    /// </summary>
    public static class LedAudioService
    {
        /// <summary>
        /// Created once along with the type and shared by all callers.
        /// </summary>
        private static WCFService service = new WCFService();

        public static int Read(string text)
        {
            return service.Read(text);
        }

        public static int ReadAsync(string text)
        {
            return service.ReadAsync(text);
        }

        public static int Send(List<LedClient> clients, string text)
        {
            return service.Send(clients, text);
        }
    }
}
