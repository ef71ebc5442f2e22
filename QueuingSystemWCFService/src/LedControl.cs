using QueuingSystemSDK;
using QueuingSystemService;
using System.Collections.Generic;

namespace QueuingSystemWCFService
{
    /// <summary>
    /// LED 文字：发给 cookie serial 与 LedClient.serial 相同的 WebSocket 会话
    /// </summary>
    public class LedControl
    {
        public void Send(List<LedClient> clients, string text)
        {
            QueuingService.WebSocket.Send(clients, text);
        }
    }
}
