using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SocketHelper
{
    public class AsynchronousClient
    {
        ManualResetEvent connectDone;
        ManualResetEvent sendDone;
        ManualResetEvent receiveDone;
        private IPEndPoint remoteEP;
        private Socket client;
        /// <summary>
        /// The state of the receive chain running on client; one chain reads each connection.
        /// </summary>
        private StateObject receiveState;
        /// <summary>
        /// Applied to each connect and send wait.
        /// </summary>
        private TimeSpan timeOut = new TimeSpan(0, 0, 7);
        /// <summary>
        /// Volatile because it is written on the receive thread and read through GetResponse on the
        /// caller's thread.
        /// </summary>
        private volatile string response = String.Empty;
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(AsynchronousClient));

        public AsynchronousClient(string ip, int port)
        {
            remoteEP = new IPEndPoint(IPAddress.Parse(ip), port);
            connectDone = new ManualResetEvent(false);
            sendDone = new ManualResetEvent(false);
        }

        /// <summary>
        /// Returns the event that is set when a reply or a close arrives, or null if connecting or
        /// sending threw.
        /// </summary>
        public ManualResetEvent AsyncSend(byte[] data, Action<string> callBack = null)
        {
            try
            {
                if (!IsConnected(client))
                {
                    client = new Socket(remoteEP.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    connectDone.Reset();
                    client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);
                    // Nagle is disabled so short command packets go out at once.
                    client.NoDelay = true;
                    // The wait result is ignored; after the 7-second timeout the send is still
                    // attempted and any failure lands in the catch.
                    connectDone.WaitOne(timeOut);
                }
                // A fresh event per send, made before sending so a quick reply read by an earlier
                // receive chain sets it, and a caller waiting on an earlier returned event is not
                // woken by later replies.
                receiveDone = new ManualResetEvent(false);
                // One receive chain per connection: a send on a connection that already has one
                // hands it this send's callback, before sending, instead of starting a second chain.
                bool receiving = receiveState != null && receiveState.workSocket == client;
                if (receiving)
                {
                    receiveState.callback = callBack;
                }
                sendDone.Reset();
                Send(client, data);
                sendDone.WaitOne(timeOut);
                if (!receiving)
                {
                    Receive(client, callBack);
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex.Message + " " + remoteEP.Address.ToString());
                return null;
            }
            return receiveDone;
        }

        public bool IsConnected(Socket c)
        {
            try
            {
                if (c == null)
                {
                    return false;
                }

                // Treats the socket as dead when it polls readable with no pending data (the peer
                // closed it), or when Connected is false; a dead socket is closed here.
                bool part1 = c.Poll(1000, SelectMode.SelectRead);
                bool part2 = part1 && (c.Available == 0);
                if ((part1 && part2) || !c.Connected)
                {
                    try
                    {
                        c.Close();
                    }
                    catch (Exception)
                    {
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal void AsyncSendOneway(byte[] sendBuffer)
        {
            if (!IsConnected(client))
            {
                client = new Socket(remoteEP.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                connectDone.Reset();
                client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);
                // A failed connect does not set the event, so the wait is timed as in AsyncSend.
                connectDone.WaitOne(timeOut);
            }
            // Reset before sending so a completion left over from an earlier send cannot release
            // this wait.
            sendDone.Reset();
            Send(client, sendBuffer);
            sendDone.WaitOne(timeOut);
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;

                client.EndConnect(ar);
                connectDone.Set();
                logger.DebugFormat("Socket connected to {0}", client.RemoteEndPoint.ToString());
            }
            catch (Exception ex)
            {
                logger.Warn(ex.Message);
                try
                {
                    // Closes the field rather than the callback's socket; these are the same only
                    // while no newer connect has replaced the field.
                    this.client.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private IAsyncResult Receive(Socket client, Action<string> callBack = null)
        {
            IAsyncResult result = null;
            try
            {
                StateObject state = new StateObject();
                state.callback = callBack;
                state.workSocket = client;
                receiveState = state;
                result = client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                logger.Warn(ex.ToString());
                try
                {
                    client.Close();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);

                // Zero bytes read means the peer closed the connection, so the wait is released
                // without a new reply.
                if (bytesRead > 0)
                {
                    // Scans backwards for the last zero byte; a chunk without one is kept for the
                    // next read, so a reply split over several reads is joined.
                    if (Array.IndexOf(state.buffer, (byte)0, 0, bytesRead) < 0)
                    {
                        state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
                    }
                    for (int i = bytesRead - 1; i >= 0; i--)
                    {
                        if (state.buffer[i] == 0)
                        {
                            // Only bytes before the last zero are decoded; anything after it in
                            // this chunk is dropped, not carried into the next reply.
                            state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, i));
                            response = state.sb.ToString();
                            logger.DebugFormat("收到平板应答:{0}", response);
                            state.sb.Clear();
                            receiveDone.Set();
                            if (state.callback != null)
                            {
                                state.callback.Invoke(response);
                            }
                            break;
                        }
                    }

                    //get the rest of the data.
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    receiveDone.Set();
                    logger.Debug("receiveDone ---");
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex.ToString());
            }
        }

        private void Send(Socket client, byte[] data, bool async = true)
        {
            if (async)
            {
                client.BeginSend(data, 0, data.Length, 0, new AsyncCallback(SendCallback), client);
            }
            else
            {
                client.Send(data);
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                client.EndSend(ar);

                sendDone.Set();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the latest completed reply, which may belong to an earlier request; empty until
        /// the first reply.
        /// </summary>
        public string GetResponse()
        {
            return response;
        }

        /// <summary>
        /// Errors are swallowed so shutting down an already broken socket does not throw.
        /// </summary>
        public void shutDown()
        {
            try
            {
                if (client != null)
                {
                    client.Shutdown(SocketShutdown.Both);
                    client.Close();
                    client.Dispose();
                    client = null;
                }
            }
            catch
            {
            }
        }
    }
}
