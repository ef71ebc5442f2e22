/*
 * Runs a WebSocket server that routes incoming client commands by topic and pushes queued
 * notifications to the sessions bound to a topic-channel key, one message at a time per key.
 * Notifications wait in a per-key queue in messageQueue, and a timer every 100 ms sends the head
 * of a queue only when pushCache has no entry for that key and at least one session is bound to
 * it. The sent message is then held in pushCache, and the next one for that key waits until
 * ClearPushCache removes it. Sessions get a key through BindSessionKey, kept in sessionCache by
 * session ID and dropped on close. Push and Send deliver nothing until Start has set _isRunning.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Data.SQLite;
using log4net;
using SuperWebSocket;
using QueuingSystemSDK;
using System.Threading;

namespace QueuingSystemService
{
    public class WebSocketInstance
    {
        private static ILog logger = log4net.LogManager.GetLogger(typeof(WSocketServer));
        WSocketServer _server = null;
        bool _isRunning = false;
        static Object locker = new Object();

        #region 队列缓存
        //用于缓存一般消息 一个主题消息支持多个频道 主题-消息【】
        private ConcurrentDictionary<string, Queue<Notification>> messageQueue;
        //用于缓存推送的消息 一个主题消息支持多个频道 主题-消息
        private ConcurrentDictionary<string, Notification> pushCache;
        //用于保存在线会话的主题
        private ConcurrentDictionary<string, string> sessionCache;
        #endregion

        /// <summary>
        /// Hooks the server events, creates the three caches and starts the queue timer; an
        /// exception here is only logged, so any field assigned after the failing step stays null.
        /// </summary>
        public WebSocketInstance()
        {
            try
            {
                _server = new WSocketServer();
                _server.MessageReceived += Server_MessageReceived;
                _server.NewConnected += Server_NewConnected;
                _server.Closed += _server_Closed;

                messageQueue = new ConcurrentDictionary<string, Queue<Notification>>();
                pushCache = new ConcurrentDictionary<string, Notification>();
                sessionCache = new ConcurrentDictionary<string, string>();

                // First tick after 100 ms, then every 100 ms; the state argument is not read by
                // the tick.
                MQWatcher = new Timer(MQWatcher_Tick, this, 100, 100);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// A null notification maps to the "unknown" key.
        /// </summary>
        private string GetCacheKey(Notification message)
        {
            if (message == null) return "unknown";
            return GetCacheKey(message.topic, message.channel);
        }

        /// <summary>
        /// The key joins topic and channel with a dash, e.g. topic "rank" and channel "3" give
        /// "rank-3", and topic "rank" with a null channel gives "rank-". Only when both are empty
        /// is "unknown" returned, so a key is never empty.
        /// </summary>
        private string GetCacheKey(string topic, string channel)
        {
            if(String.IsNullOrEmpty(topic) && String.IsNullOrEmpty(channel)) return "unknown";
            return $"{topic}-{channel}";
        }

        private Timer MQWatcher = null;
        private int _isMQWatcherBusy = 0;
        /// <summary>
        /// Sends at most one message per key per tick, and only when that key's previous message
        /// has been cleared from pushCache.
        /// </summary>
        private void MQWatcher_Tick(object param)
        {
            // Set and tested in one step, so overlapping ticks do not both run.
            if (Interlocked.Exchange(ref _isMQWatcherBusy, 1) == 1) return;
            try
            {
                // Returning inside try still runs finally, so the busy flag is reset.
                if (messageQueue == null || messageQueue.Count == 0) return;

                // Keys are handled in parallel; a return inside this lambda ends only the current
                // key's iteration.
                Parallel.ForEach(messageQueue.Keys, (key) =>
                {
                    Queue<Notification> mq = null;
                    messageQueue.TryGetValue(key, out mq);

                    logger.DebugFormat("队列：{0} 消息数：{1}", key, mq == null ? 0 : mq.Count);
                    if (mq != null)
                    {
                        // Commands enqueue and clear this queue on other threads.
                        lock (mq)
                        {
                            Notification noti = null;
                            pushCache.TryGetValue(key, out noti);
                            // An entry in pushCache means a message for this key was pushed and
                            // not yet cleared, so the queue stays put until ClearPushCache is
                            // called.
                            if (noti == null && mq.Count > 0)
                            {
                                //从队列中取消息发送
                                Notification topMessage = mq.FirstOrDefault();
                                // A null head is dropped without sending, and the next tick looks
                                // at the message behind it.
                                if (topMessage == null)
                                {
                                    mq.Dequeue(); //同时从队列里出列一个
                                    return;
                                }

                                List<WebSocketSession> sessions = getOnlineSessions(topMessage.topic, topMessage.channel);
                                logger.DebugFormat("队列：{0} 消费者数量：{1}", key, sessions == null ? 0 : sessions.Count);

                                // With no bound session the message is left at the head and
                                // retried on the next tick.
                                if (sessions == null || sessions.Count == 0) return;

                                Notification msg = mq.Dequeue();
                                if (msg != null)
                                {
                                    // The key is marked as waiting before sending, so the next
                                    // tick already sees the entry even while the background sends
                                    // are running.
                                    pushCache.AddOrUpdate(GetCacheKey(msg), msg, (cacheKey, oldValue) => msg);

                                    logger.InfoFormat("Push Message Start. Topic={0} Channel={1}", msg.topic, msg.channel);
                                    Push(msg);
                                    logger.InfoFormat("Push Message End. Topic={0} Channel={1}", msg.topic, msg.channel);
                                }
                            }
                            else
                            {
                                //队列中有待进度的消息
                                if (noti != null)
                                    logger.DebugFormat("队列：{0}  等待消息提交：guid={1}, command={2}", key, noti.guid, noti.command);
                                else
                                    logger.DebugFormat("队列：{0}  队列无消息", key);
                            }
                        }
                    }
                });
            }
            catch(Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // Cleared in finally so an exception in one tick does not block all later ticks.
                _isMQWatcherBusy = 0;
            }
        }

        private void _server_Closed(WebSocketSession session)
        {
            logger.InfoFormat("Session Closed ={0} id={1}", HttpUtility.UrlDecode(session.Path, Encoding.UTF8), session.SessionID);
            String key = null;

            // Removing the binding stops getOnlineSessions from matching the closed session; the
            // removed key is discarded.
            sessionCache.TryRemove(session.SessionID, out key);
            
        }

        private void Server_NewConnected(WebSocketSession session)
        {
            logger.InfoFormat("New Session Connected ={0} id={1}", HttpUtility.UrlDecode(session.Path, Encoding.UTF8), session.SessionID);

            // A new session starts bound to the empty string, which matches no key because
            // GetCacheKey never returns an empty string. If the ID is already present its existing
            // key is kept.
            sessionCache.AddOrUpdate(session.SessionID, "", (key, val) => val);
            logger.Info("当前Session：");
            // Lists every session and its key; because of Parallel.ForEach the log order is
            // arbitrary.
            Parallel.ForEach(sessionCache, sc =>
            {
                logger.InfoFormat("sid={0}  key={1}", sc.Key, sc.Value);
            });
        }

        /// <summary>
        /// URL-decodes and then parses JSON; empty input or any decoding or parsing error gives
        /// null, which the caller treats as a message to ignore.
        /// </summary>
        private WsMessage ConvertWsMessage(string message)
        {
            if(!String.IsNullOrEmpty(message))
            {
                try
                {
                    message = HttpUtility.UrlDecode(message);
                    return JsonUtils.JsonDeserialize<WsMessage>(message);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Work runs on a separate task, so the server callback returns before the command is
        /// handled.
        /// </summary>
        private void Server_MessageReceived(WebSocketSession session, string message)
        {
            Task.Factory.StartNew(() =>
            {
                Console.WriteLine("from " + HttpUtility.UrlDecode(session.Path, Encoding.UTF8) + " => " + message);

                // The result text built here is only written to the log.
                WsMessage data = new WsMessage();
                data.command = "result";
                try
                {
                    WsMessage cmd = ConvertWsMessage(message);
                    if (cmd == null) return;

                    //websocket客户端消息处理
                    switch (cmd.topic)
                    {
                        case null:
                        case "":
                            Utils.InvokeCommand(typeof(DefaultCommands), cmd.command, session, cmd);
                            break;
                        case "rank":
                            Utils.InvokeCommand(typeof(RankCommands), cmd.command, session, cmd);
                            break;
                        case "rank_report":
                            Utils.InvokeCommand(typeof(RankReportCommands), cmd.command, session, cmd);
                            break;
                        default:
                            break;
                    }

                    data.data = string.Format("Command:{0} 正常处理完成", cmd.command);
                }
                catch(Exception ex)
                {
                    logger.Error(ex);
                    data.data = string.Format("处理异常：{0}", ex.Message);
                }

                logger.Info(data.data);
            });
        }

        /// <summary>
        /// The port comes from the WebSocketPort app setting; a missing setting is null, which
        /// Convert.ToInt32 turns into 0. _isRunning is set before Open, so it is true even when
        /// Open returns false.
        /// </summary>
        public bool Start()
        {
            _isRunning = true;
            return _server.Open(Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WebSocketPort"]), "QueuingSystem", false, "", "", "");
        }

        /// <summary>
        /// A session holds one key; binding again replaces the old key, so the session then only
        /// receives pushes for the new topic and channel.
        /// </summary>
        public void BindSessionKey(WebSocketSession session, string topic, string channel)
        {
            sessionCache.AddOrUpdate(session.SessionID, GetCacheKey(topic, channel), (key, val) => GetCacheKey(topic, channel));
        }

        /// <summary>
        /// Queues the notification under its topic-channel key unless a message with the same guid
        /// is already queued; the log line is written in both cases.
        /// </summary>
        public void AddPushQueue(Notification message)
        {
            if (messageQueue == null) messageQueue = new ConcurrentDictionary<string, Queue<Notification>>();
            string cacheKey = GetCacheKey(message);

            // One queue per key, even when two calls add the first message at once.
            Queue<Notification> queue = messageQueue.GetOrAdd(cacheKey, key => new Queue<Notification>());

            // The timer locks the same queue object, so enqueueing never overlaps a dequeue.
            lock (queue)
            {
                //检查指令是否已在队列中，不存在则入队
                if(queue.Where(s=>s.guid == message.guid).Count() == 0)
                {
                    queue.Enqueue(message);
                }
            }
            logger.InfoFormat("Message Cached, GUID={0}", message.guid);            
        }

        /// <summary>
        /// 清除消息队列
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="channel"></param>
        public void ClearPushQueue(string topic, string channel)
        {
            // GetOrAdd creates an empty queue for an unknown key, so clearing also registers the
            // key for the timer.
            if (messageQueue == null) messageQueue = new ConcurrentDictionary<string, Queue<Notification>>();
            string cacheKey = GetCacheKey(topic, channel);

            Queue<Notification> queue = messageQueue.GetOrAdd(cacheKey, key => new Queue<Notification>());

            lock (queue)
            {
                queue.Clear();
            }
            logger.InfoFormat("Push Queue Cleared, topic={0}  channel={1}", topic, channel);
        }

        /// <summary>
        /// 清除推送缓存
        /// </summary>
        /// <param name="message"></param>
        public void ClearPushCache(Notification message)
        {
            // Removing the entry lets the next tick send the following queued message for this
            // key; removing a key that is absent does nothing.
            if (messageQueue == null) messageQueue = new ConcurrentDictionary<string, Queue<Notification>>();
            string cacheKey = GetCacheKey(message);
            

            Notification noti = null;
            pushCache.TryRemove(cacheKey, out noti);
            logger.InfoFormat("Message Cache Removed, GUID={0}", message?.guid);
        }

        public void ClearPushCache(string topic, string channel)
        {
            // Same release as the overload above, with the key built from topic and channel
            // directly.
            if (messageQueue == null) messageQueue = new ConcurrentDictionary<string, Queue<Notification>>();
            string cacheKey = GetCacheKey(topic, channel);

            Notification noti = null;
            pushCache.TryRemove(cacheKey, out noti);
            logger.InfoFormat("Message Cache Removed, topic={0}, channel={1}", topic, channel);
        }

        /// <summary>
        /// Replaces the queue for a key with the stored notifications in the order Query returns
        /// them, then releases any waiting message. When nothing is returned the queue is left as
        /// it was, but the push cache is still cleared.
        /// </summary>
        public void LoadNotifications(string topic, string channel)
        {
            //从数据持久层读取数据
            List<Notification> msg = MsgQueueInstance.Query(topic, channel, 0);

            if (msg != null && msg.Count > 0)
            {
                ClearPushQueue(topic, channel);
                foreach(Notification noti in msg)
                {
                    // AddPushQueue skips any guid that appears twice in the loaded list.
                    AddPushQueue(noti);

                    logger.InfoFormat("Load Data to Cache, GUID={0}", noti.guid);
                }
            }

            ClearPushCache(topic, channel);
        }

        /// <summary>
        /// Matches sessions whose bound key equals the topic-channel key; sessions with no entry
        /// give null and are never matched.
        /// </summary>
        public List<WebSocketSession> getOnlineSessions(string topic, string channel)
        {
            IEnumerable<WebSocketSession> collection = _server.WebSocket.GetAllSessions();
            List<WebSocketSession> clients = collection.Where(s =>
            {
                try
                {
                    string _key = null;
                    sessionCache.TryGetValue(s.SessionID, out _key);
                    return (_key == GetCacheKey(topic, channel));
                }
                catch(Exception ex)
                {
                    return false;
                }
            }).ToList();
            return clients;
        }

        /// <summary>
        /// The message is serialized once and sent on a background task, so this returns before any
        /// send finishes. An empty session list sends nothing.
        /// </summary>
        public void Push(Notification message)
        {
            if (message == null) return;

            if (_isRunning)
            {
                string msg = JsonUtils.JsonSerializer(message);

                List<WebSocketSession> targetSession = getOnlineSessions(message.topic, message.channel);

                logger.InfoFormat("WebSocket push data to {0} clients:{1}", targetSession == null ? 0 : targetSession.Count, msg);

                Task.Factory.StartNew(() =>
                {                    
                    Parallel.ForEach(targetSession, (s) =>
                    {
                        try
                        {
                            // A failed send is caught and ignored, and the other sessions still
                            // receive the message.
                            _server.SendMessage(s, msg);

                            logger.InfoFormat("WebSocket push data:SessionID:{0}", s.SessionID);

                            // Each successful send stores the message under its key again, keeping
                            // that key waiting in pushCache.
                            pushCache.AddOrUpdate(GetCacheKey(message), message, (key, oldValue) => message);
                        }
                        catch (Exception ex)
                        {
                        }
                    });                   
                });
            }
        }

        /// <summary>
        /// Each LedClient is matched to sessions by a numeric "serial" cookie, and each client's
        /// sends run on their own task in list order.
        /// </summary>
        public void Send(List<LedClient> clients, string message)
        {
            if (_isRunning)
            {
                IEnumerable<WebSocketSession> collection = _server.WebSocket.GetAllSessions();
                foreach (LedClient ld in clients)
                {
                    int targetSerial = ld.serial;
                    List<WebSocketSession> targetSession = collection.Where(s =>
                    {
                        // Sessions without the cookie keep -999 and match only a client whose
                        // serial is -999; a non-numeric cookie throws in Convert and is treated as
                        // no match.
                        int iSerial = -999;
                        try
                        {
                            if (s.Cookies != null && s.Cookies.ContainsKey("serial"))
                            {
                                iSerial = Convert.ToInt32(s.Cookies["serial"]);
                            }
                            return iSerial == targetSerial;
                        }
                        catch(Exception ex)
                        {
                            return false;
                        }
                    }).ToList();

                    Task.Factory.StartNew(() =>
                    {
                        foreach (WebSocketSession s in targetSession)
                        {
                            _server.SendMessage(s, message);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The flag is cleared first, so Push and Send deliver nothing while and after the server
        /// is disposed.
        /// </summary>
        public void Stop()
        {
            _isRunning = false;
            _server.Dispose();
        }
    }

    /// <summary>
    /// Parsed form of an incoming client message; topic picks the command class and command names
    /// the command.
    /// </summary>
    public class WsMessage
    {
        public string command { get; set; }
        public int serial { get; set; }
        public string topic { get; set; }
        public string channel { get; set; }
        public string guid { get; set; }
        public string data { get; set; }
        
    }

}
