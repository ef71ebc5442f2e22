/*
 * Wraps a SuperWebSocket server and re-raises its message, connect and close events as its own, so
 * subscribers can attach to this object whether or not the server has started. Open binds to the
 * WebSocketIP app setting and the given port.
 */
using SuperWebSocket;
using System;
using System.Configuration;

namespace QueuingSystemService
{
    /// <summary>
    /// WebSocket 服务端（SuperWebSocket），监听 appSettings WebSocketIP 上的端口
    /// </summary>
    public class WSocketServer : IDisposable
    {
        public event SessionHandler<string> MessageReceived;
        public event SessionHandler NewConnected;
        public event SessionHandler Closed;

        public WebSocketServer WebSocket { get; private set; }

        public WSocketServer()
        {
            WebSocket = new WebSocketServer();
            WebSocket.NewMessageReceived += (session, message) => MessageReceived?.Invoke(session, message);
            WebSocket.NewSessionConnected += session => NewConnected?.Invoke(session);
            WebSocket.SessionClosed += session => Closed?.Invoke(session);
        }

        public bool Open(int port, string name, bool secure, string certificateFile, string password, string storeName)
        {
            // && short-circuits, so Start is not attempted when Setup fails, and true comes back
            // only when both succeed.
            return WebSocket.Setup(ConfigurationManager.AppSettings["WebSocketIP"], port) && WebSocket.Start();
        }

        public void SendMessage(WebSocketSession session, string message)
        {
            session.Send(message);
        }

        public void Dispose()
        {
            WebSocket.Dispose();
        }
    }
}
