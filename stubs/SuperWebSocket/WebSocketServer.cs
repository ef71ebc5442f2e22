// Stands in for SuperWebSocket's WebSocketServer and WebSocketSession (not served by NuGet): the members
// QueuingSystemService.WSocketServer uses, on WebSocketSharp-netstandard. One service at "/" takes every
// client; a session keeps its request path and cookies.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SuperWebSocket
{
    /// <summary>
    /// Adapts WebSocketSharp to a SuperWebSocket-style API. Setup registers one service at the root
    /// path whose per-client behaviour objects are WebSocketSession instances, so Setup must run
    /// before Start. Each session calls back into its server on open, message and close, and the
    /// server keeps open sessions in a concurrent map keyed by session ID and raises its events.
    /// </summary>
    public delegate void SessionHandler(WebSocketSession session);
    public delegate void SessionHandler<T>(WebSocketSession session, T value);

    public class WebSocketServer : IDisposable
    {
        private readonly ConcurrentDictionary<string, WebSocketSession> sessions = new ConcurrentDictionary<string, WebSocketSession>();
        private WebSocketSharp.Server.WebSocketServer server;

        public event SessionHandler NewSessionConnected;
        public event SessionHandler<string> NewMessageReceived;
        public event SessionHandler SessionClosed;

        public bool Setup(string ip, int port)
        {
            server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Parse(ip), port);
            server.AddWebSocketService("/", () => new WebSocketSession(this));
            return true;
        }

        public bool Start()
        {
            server.Start();
            return server.IsListening;
        }

        public void Stop()
        {
            server?.Stop();
        }

        public IEnumerable<WebSocketSession> GetAllSessions()
        {
            return sessions.Values;
        }

        public void Dispose()
        {
            Stop();
        }

        internal void Opened(WebSocketSession session)
        {
            sessions[session.SessionID] = session;
            NewSessionConnected?.Invoke(session);
        }

        internal void Received(WebSocketSession session, string message)
        {
            NewMessageReceived?.Invoke(session, message);
        }

        internal void Closed(WebSocketSession session)
        {
            sessions.TryRemove(session.SessionID, out _);
            SessionClosed?.Invoke(session);
        }
    }

    public class WebSocketSession : WebSocketBehavior
    {
        private readonly WebSocketServer server;

        internal WebSocketSession(WebSocketServer server)
        {
            this.server = server;
        }

        public string SessionID { get; private set; }
        public string Path { get; private set; }
        public IDictionary<string, string> Cookies { get; } = new Dictionary<string, string>();

        public new void Send(string message)
        {
            base.Send(message);
        }

        protected override void OnOpen()
        {
            SessionID = ID;
            Path = Context.RequestUri.PathAndQuery;
            foreach (WebSocketSharp.Net.Cookie cookie in Context.CookieCollection)
            {
                Cookies[cookie.Name] = cookie.Value;
            }
            server.Opened(this);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            server.Received(this, e.Data);
        }

        protected override void OnClose(CloseEventArgs e)
        {
            server.Closed(this);
        }
    }
}
