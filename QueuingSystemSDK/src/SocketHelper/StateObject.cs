using System;
using System.Net.Sockets;
using System.Text;

namespace SocketHelper
{
    public class StateObject
    {
        // Client socket.
        public Socket workSocket;
        // Size of receive buffer.
        public const int BufferSize = 1024;
        /// <summary>
        /// Invoked once per zero-terminated reply found in a received chunk; may be null.
        /// </summary>
        public Action<string> callback;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }
}
