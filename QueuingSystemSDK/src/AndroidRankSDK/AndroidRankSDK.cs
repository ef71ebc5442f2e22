/*
 * Drives an Android rating tablet over a socket. SocketService builds SocketMsg commands such as
 * init, welcome, show text, evaluate, exit, update, heartbeat and screen frames, frames them as
 * JSON packets and matches each ResponseMsg to its message by MsgId. EvaluateClient is the static
 * entry point: under one lock it manages a shared init client, a screen-mirroring client that runs
 * on its own background thread, and a client for each rating, and it stops mirroring before
 * welcome, evaluate and exit. initialize must run first, since most other static calls go through
 * the client it creates. AdbService runs a bundled adb through cmd.exe, and ImageUtils captures,
 * scales and Base64-encodes screen and portrait images.
 */
using Newtonsoft.Json;
using log4net;
using QueuingSystemSDK;
using QueuingSystemSDK.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AndroidRankSDK;

namespace QueuingSystemSDK.AndroidRankSDK
{

    /// <summary>
    /// Wraps one SocketHelper.AsynchronousClient per instance. The static Title, Seconds, Employee
    /// and Head values are shared by every instance, so whatever one instance's initialize stores
    /// is what welcome, evaluate and ShowString read on the others.
    /// </summary>
    public class SocketService
    {
        /// <summary>
        /// Set by initialize and copied into the title of later welcome and evaluate messages.
        /// </summary>
        public static string Title;
        /// <summary>
        /// Set by initialize and sent as stopsecond in later messages.
        /// </summary>
        public static int Seconds;
        public static employee Employee;
        /// <summary>
        /// Holds the last portrait data URI produced by GetHead, shared across instances.
        /// </summary>
        public static string Head;

        public static bool IsRanking { get; set; }

        private SocketHelper.AsynchronousClient asyncSocket;
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(SocketService));
        /// <summary>
        /// The time in milliseconds, here 10 s, that AsyncSendKeepAlive and exit wait on the reply
        /// event.
        /// </summary>
        private static int waitTime = 10000;


        /// <summary>
        /// Because the flag is static and volatile, one write stops the mirroring loop of every
        /// instance, and the next loop check sees a write made from another thread.
        /// </summary>
        public static volatile bool cancelPrintScreen = false;

        public SocketService(String ip, int port)
        {
            asyncSocket = new SocketHelper.AsynchronousClient(ip, port);
        }

        /// <summary>
        /// Returns the client's event, or null, without waiting on it.
        /// </summary>
        private ManualResetEvent AsyncSend(byte[] content, Action<String> callBack = null)
        {
            return asyncSocket.AsyncSend(content, callBack);
        }
        /// <summary>
        /// 支持保活的发送机制
        /// </summary>
        /// <param name="content"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        private ResponseMsg AsyncSendKeepAlive(byte[] content, Action<String> callBack = null)
        {
            ManualResetEvent reset = null;
            for (var i = 0; i < 3; i++)
            {
                reset = asyncSocket.AsyncSend(content, callBack);
                if (reset != null) break;
                Thread.Sleep(500);
            }
            // Returned with ErrCode 100 and no message when every send attempt gave a null event.
            ResponseMsg error = new ResponseMsg();
            error.ErrCode = 100;
            try
            {
                if (reset != null)
                {
                    reset.WaitOne(waitTime);
                    return JsonUtils.JsonDeserialize<ResponseMsg>(asyncSocket.GetResponse());
                }
            }
            catch (Exception e)
            {
                SocketService.logger.ErrorFormat("平板应答错误:{0}", e.Message);
                error.ErrCode = 101;
                error.Msg = e.Message;
            }
            return error;
        }

        /// <summary>
        /// Sends without an event or a reply; heartbeats and the non-final screen chunks go this
        /// way.
        /// </summary>
        private void AsyncSendOneway(byte[] sendBuffer, int offset, int len)
        {
            asyncSocket.AsyncSendOneway(sendBuffer);
        }

        /// <summary>
        /// Stores the shared title, employee and seconds first, so they stay set even if the send
        /// fails. It then sends an init message carrying the employee's name, id and portrait, and
        /// requires a reply with ErrCode 0 and this message's MsgId. On any failure it logs the
        /// error, shows an OK/Cancel box when no callBack is given, and rethrows.
        /// </summary>
        public void initialize(string title, employee e, int seconds, SocketHelper.DG_CallBack callBack = null)
        {
            logger.Info("EvaluateClient initialize");
            SocketService.Title = title;
            SocketService.Employee = e;
            SocketService.Seconds = seconds;
            try
            {
                SocketMsg msg = new SocketMsg()
                {
                    cmdId = SocketMsg.init,
                    fromeWhere = 1,
                    title = title,
                    msg = new ContentMsg()
                };
                msg.msg.topPartText = "";
                msg.msg.topPartText = "";
                msg.msg.person = new Person()
                {
                    name = e.NAME,
                    id = e.ID,
                    sex = "",
                    grade = 0,
                    part = "窗口业务员"
                };
                msg.stopsecond = seconds;
                // GetHead also updates the static Head as a side effect.
                msg.msg.person.avatar = GetHead(e);
                byte[] content = msg.Wrapper();

                ResponseMsg rep = AsyncSendKeepAlive(content);

                // A null reply, a nonzero ErrCode or a different MsgId each count as failure.
                if (rep == null || rep.ErrCode != 0 || rep.MsgId != msg.msgId)
                {
                    throw new CustomException("评价器应答错误!");
                }
            }
            catch (Exception e1)
            {
                logger.Error(e1);
                if (callBack == null) SocketService.ReSendMsg("评价器初始化消息发送失败是否重试？");
                throw e1;
            }
        }





        /// <summary>
        /// Sends the two text lines, plus the given person with its avatar removed. It retries
        /// until a reply arrives with ErrCode 0 and this message's MsgId. A failed reply or an
        /// exception moves on to the next pass, and after the last pass it throws CustomException.
        /// </summary>
        public void ShowString(String LED_TEXT, String title, Brush color, Person p = null, SocketHelper.DG_CallBack callBack = null)
        {
            logger.InfoFormat("显示文本 START {0} {1}", LED_TEXT, title);
            SocketMsg msg = new SocketMsg()
            {
                cmdId = SocketMsg.showString,
                fromeWhere = 1,
                msg = new ContentMsg(),
                stopsecond = SocketService.Seconds
            };
            if (p != null)
            {
                msg.msg.person = p;
                // This changes the caller's Person object itself, so its avatar stays empty for
                // the caller afterwards.
                msg.msg.person.avatar = "";
            }
            msg.msg.topPartText = LED_TEXT;
            msg.msg.bottomPartText = title;
            byte[] content = msg.Wrapper();
            // Gives three passes in all, because retry is 0, 1 and 2 when the loop condition is
            // checked.
            int max_retry = 2;
            int retry = 0;
            ResponseMsg rep = null;
            while (retry <= max_retry)
            {
                try
                {
                    retry++;
                    rep = AsyncSendKeepAlive(content);
                    if (rep == null || rep.ErrCode != 0 || rep.MsgId != msg.msgId)
                    {
                        logger.Warn("评价器应答错误");
                        continue;
                    }
                    if (rep.ErrCode == 0 && rep.MsgId == msg.msgId)
                    {
                        break;
                    }
                }
                catch (Exception e) { logger.Warn(e.StackTrace); continue; }
                Thread.Sleep(500);
            }
            // A reply counts only with this message's MsgId, so a stale earlier reply left in the
            // client after the last pass timed out is not taken as success.
            if (rep == null || rep.ErrCode != 0 || rep.MsgId != msg.msgId)
            {
                throw new CustomException("评价器应答错误!");
            }
        }

        /// <summary>
        /// Sends a welcome screen with the shared title and seconds. p must not be null, because
        /// its avatar is cleared in place. The reply is not checked; any exception is only logged,
        /// with an OK/Cancel prompt when no callBack is given.
        /// </summary>
        public void welcome(String LED_TEXT, String title, Person p, SocketHelper.DG_CallBack callBack)
        {
            logger.Info("EvaluateClient 欢迎光临");
            try
            {
                SocketMsg msg = new SocketMsg()
                {
                    cmdId = SocketMsg.welcome,
                    fromeWhere = 1,
                    stopsecond = SocketService.Seconds,
                    title = SocketService.Title
                };
                msg.msg = new ContentMsg()
                {
                    person = p
                };
                msg.msg.person.avatar = "";
                msg.msg.topPartText = LED_TEXT;
                msg.msg.bottomPartText = title;
                byte[] content = msg.Wrapper();
                AsyncSendKeepAlive(content);
            }
            catch (Exception e)
            {
                SocketService.logger.Warn(e.Message);
                if (callBack == null) SocketService.ReSendMsg("评价器初始化消息发送失败是否重试？");
            }
        }

        /// <summary>
        /// Sends a rating request for employee e, with the ticket's contact name and phone, or
        /// empty strings when t is null; e must not be null. callBack goes to the client's send,
        /// and the ResponseMsg from the wait is discarded.
        /// </summary>
        public void evaluate(ticket t, employee e, Action<String> callBack)
        {
            logger.Info("EvaluateClient evaluate START");
            SocketMsg msg = new SocketMsg();
            msg.cmdId = SocketMsg.evaluate;
            msg.fromeWhere = 1;
            msg.title = SocketService.Title;
            msg.stopsecond = Seconds;
            msg.msg = new ContentMsg();
            msg.msg.topPartText = "";
            msg.msg.topPartText = "";
            msg.msg.person = new Person()
            {
                name = e.NAME,
                id = e.ID,
                sex = "",
                grade = 0,
                part = "窗口业务员",
                avatar = ""
            };
            msg.msg.ticketinfo = new TicketInfo()
            {
                contactname = (t != null ? t.VERIFY_NAME : ""),
                contactphone = (t != null ? t.getVerifyPhone() : "")
            };
            byte[] buf = msg.Wrapper();
            AsyncSendKeepAlive(buf, callBack);
        }

        /// <summary>
        /// Sends an exit message carrying the texts without waiting for it. exit() then sends a
        /// second, bare exit message and waits up to waitTime for its event. Exceptions are logged
        /// and not rethrown.
        /// </summary>
        public void Exit(String LED_TEXT, String title)
        {
            logger.InfoFormat("退出程序 START {0} {1}", LED_TEXT, title);
            try
            {
                SocketMsg msg = new SocketMsg();
                msg.cmdId = SocketMsg.exit;
                msg.fromeWhere = 1;
                msg.msg = new ContentMsg();
                msg.stopsecond = SocketService.Seconds;
                msg.msg.topPartText = LED_TEXT;
                msg.msg.bottomPartText = title;
                byte[] buf = msg.Wrapper();
                AsyncSend(buf);
                this.exit();
                logger.Info("退出程序 END");
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }

        }



        /// <summary>
        /// Clears the shared flag so a printScreen loop that is still running keeps going; it does
        /// not start a new loop.
        /// </summary>
        public void syncScreen()
        {
            cancelPrintScreen = false;
        }

        /// <summary>
        /// Sets the shared flag. The loop checks it before each chunk and each frame, so it stops
        /// at the next check.
        /// </summary>
        public void pauseSyncScreen()
        {
            cancelPrintScreen = true;
        }

        /// <summary>
        /// Captures the screen again and again and streams each frame in chunks of at most 1 MiB
        /// minus headLen. If headLen were 15, a 2,500,000-byte frame would go out as 1,048,561 +
        /// 1,048,561 + 402,878 bytes. Each chunk except the last is sent one-way and followed by a
        /// 300 ms pause. The last chunk of a frame with more than one chunk is sent with a reply
        /// wait. A frame that fits in one chunk never waits, because curLen is 0 for it.
        /// </summary>
        public void printScreen(SocketHelper.DG_CallBack callBack = null)
        {
            int headLen = SocketByteUtil.headLen;
            // Runs until pauseSyncScreen sets the volatile flag; each pass captures one frame and
            // streams it in chunks.
            while (!cancelPrintScreen)
            {
                try
                {
                    // Created fresh for each frame, so each frame gets a new msgId that all of its
                    // chunks share.
                    SocketMsg msg = new SocketMsg();
                    msg.cmdId = SocketMsg.printScreen;

                    // Null means capture or encoding failed inside ImageUtils; the exception is
                    // logged and the next frame is tried.
                    byte[] sendbyte = ImageUtils.capturewinscreenBytes();
                    if (sendbyte == null)
                        throw new InvalidOperationException("截图内容为空");
                    else
                    {
                        int dataLen = sendbyte.Length;
                        int curLen = 0;
                        int sendLen;
                        for (; curLen < dataLen && !cancelPrintScreen; curLen += sendLen)
                        {
                            //每次截屏分块发送大小不超过1M
                            sendLen = Math.Min(dataLen - curLen, 1024 * 1024 - headLen);
                            // True only for the final chunk of a frame that needed more than one
                            // chunk.
                            bool reply = curLen >= 1 && curLen + sendLen >= dataLen;
                            byte[] realbyte = SocketByteUtil.SubArray(sendbyte, curLen, sendLen);
                            // Passes the whole frame length, dataLen, along with the bytes of this
                            // chunk.
                            byte[] content = SocketByteUtil.Wrapper(msg.msgId, msg.cmdId, realbyte, dataLen);
                            if (reply)
                            {
                                ResponseMsg responseMsg = AsyncSendKeepAlive(content);
                                // On success, continue skips the one-way send below, so the last
                                // chunk goes out only once; curLen then reaches dataLen and the
                                // next frame starts.
                                if (responseMsg?.ErrCode == 0) //呼吸成功
                                {
                                    continue;
                                }
                                else //呼吸失败的处理
                                {
                                    // A failed reply ends this frame only; the outer loop still
                                    // captures the next frame unless it has been cancelled.
                                    if (callBack == null) break;
                                    callBack(global::SocketHelper.WKSTATE.SEND, 3, "链接评价器失败，请检查设备链路", null);
                                    break;
                                }
                            }
                            AsyncSendOneway(content, 0, 0);
                            Thread.Sleep(300);
                        }
                    }
                }
                catch (System.IO.IOException e)
                {
                    logger.WarnFormat("同屏IO错误：{0}", e.Message);
                }
                catch (Exception e) when (!(e is OutOfMemoryException) && !(e is StackOverflowException))
                {
                    logger.WarnFormat("同屏未知错误：{0}", e.Message);
                }
            }
            // Runs once after the loop ends, so a caller that joins this thread waits at least 3
            // s.
            Thread.Sleep(3000);
            if (cancelPrintScreen)
            {
                // Resetting the cache makes the next capture read the primary screen bounds again.
                ImageUtils.ClearScreenBoundsCache();
            }
        }





        /// <summary>
        /// Closes the underlying client; it is called when a mirroring or rating connection is
        /// dropped.
        /// </summary>
        public void shutdown()
        {
            asyncSocket.shutDown();
        }





        /// <summary>
        /// Sends a bare exit command and blocks for up to 10 s on the client's event; it reads no
        /// reply content.
        /// </summary>
        public void exit()
        {
            SocketMsg msg = new SocketMsg();
            msg.cmdId = SocketMsg.exit;
            msg.fromeWhere = 1;
            byte[] buf = msg.Wrapper();
            ManualResetEvent reset = AsyncSend(buf);
            if (reset != null)
            {
                reset.WaitOne(waitTime);
            }
        }

        /// <summary>
        /// Sends a heartbeat one-way with the shared seconds and does not wait for a reply.
        /// </summary>
        public void DoBeat()
        {
            SocketMsg msg = new SocketMsg();
            msg.cmdId = SocketMsg.heartBeats;
            msg.fromeWhere = 1;
            msg.stopsecond = SocketService.Seconds;
            AsyncSendOneway(msg.Wrapper(), 0, 0);
        }
        //评价器升级
        public void updateversion(string updateUrl, string unitCode, Action<String> callBack = null)
        {
            logger.Info("EvaluateClient updateversion");
            try
            {
                SocketMsg msg = new SocketMsg()
                {
                    cmdId = SocketMsg.updateApk,
                    fromeWhere = 1,
                    msg = new ContentMsg()
                };
                msg.msg.updateConfig = new UpdateConfig()
                {
                    unitCode = unitCode,
                    updateUrl = updateUrl
                };
                byte[] content = msg.Wrapper();
                AsyncSend(content, callBack);
            }
            catch (CustomException ce)
            {
                if (SocketService.ReSendMsg("评价器更新消息发送失败是否重试？"))
                {
                    logger.Error(ce);
                    this.updateversion(updateUrl, unitCode, null);
                }
            }
            catch (Exception e)
            {
                SocketService.logger.Warn(e.Message);
            }
        }

        /// <summary>
        /// Encodes the bitmap as JPEG Base64 into the screen field and sends it with a reply wait
        /// whose result is ignored; errors are logged.
        /// </summary>
        public void CaptureScreen(Bitmap image)
        {
            logger.Info("开始截屏 START");
            try
            {
                SocketMsg msg = new SocketMsg();
                msg.cmdId = SocketMsg.captureScreen;
                msg.fromeWhere = 1;
                msg.msg = new ContentMsg();
                msg.msg.screen = ImageUtils.getImageBase64(image);
                byte[] buf = msg.Wrapper();
                AsyncSendKeepAlive(buf);
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Returns the bundled unknown-face image resized to 150x220 as a data URI, or an empty
        /// string when the resource does not load.
        /// </summary>
        private String GetEmptyHead()
        {
            Image head = ResourceHelper.LoadResources("face_unknown.png");
            if (head != null)
                return ImageUtils.getHeadImageBase64(head);
            return String.Empty;
        }
        /// <summary>
        /// Picks the portrait in this order. A stored IMAGE_BASE64 becomes a data URI as it is. A
        /// null employee or an empty IMAGE gives the empty head. Otherwise the remote image is
        /// fetched under a file name built from the employee's UID and resized to 150x220. The
        /// result is also stored in the shared Head.
        /// </summary>
        public String GetHead(employee e)
        {
            try
            {
                // Loaded for each employee; a remote image is cached on disk by LoadRemoteResources.
                {
                    if (e != null && !string.IsNullOrEmpty(e.IMAGE_BASE64))
                    {
                        Head = "data:image/png;base64," + e.IMAGE_BASE64;
                        return Head;
                    }
                    if (e == null || string.IsNullOrEmpty(e.IMAGE))
                    {
                        Head = GetEmptyHead();
                        return Head;
                    }
                    var head = ResourceHelper.LoadRemoteResources(e.IMAGE, $"EMPLOYEE_HEAD_{e.UID}.png", false);
                    if (head != null)
                    {
                        Head = ImageUtils.getHeadImageBase64(head);
                    }
                }
            }
            // A picture that cannot be loaded gives the empty head, not the previous employee's.
            catch (Exception) { Head = GetEmptyHead(); }
            return Head;
        }

        /// <summary>
        /// Returns true without checking the link.
        /// </summary>
        public Boolean IsNetwork()
        {
            return true;
        }

        /// <summary>
        /// Shows a WPF OK/Cancel box that blocks the calling thread, and returns true only when OK
        /// is pressed.
        /// </summary>
        private static Boolean ReSendMsg(String msg)
        {
            if (System.Windows.MessageBox.Show(msg, "提示", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                return true;

            return false;
        }
    }


}

namespace AndroidRankSDK
{
    using QueuingSystemSDK.AndroidRankSDK;
    using System;

    /// <summary>
    /// Runs adb commands through cmd.exe using a relative path, so adb\adb.exe must sit under the
    /// working directory. Each command returns its trimmed standard output, or an empty string when
    /// it fails or its argument is rejected.
    /// </summary>
    public class AdbService
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(EvaluateClient));

        /// <summary>
        /// These are characters that cmd.exe treats as quoting, variable, pipe, redirection, escape
        /// or line-break markers.
        /// </summary>
        private static readonly char[] unsafeChars = { '"', '%', '&', '|', '<', '>', '^', '\r', '\n' };

        /// <summary>
        /// Null passes, as does any string that contains none of those characters.
        /// </summary>
        private static bool IsSafeArgument(string value)
        {
            return value == null || value.IndexOfAny(unsafeChars) < 0;
        }

        /// <summary>
        /// 多命令,换行分割
        /// </summary>
        /// <param name="commands"></param>
        /// <returns></returns>
        private static string cmd(string[] commands)
        {
            return cmd(string.Join(Environment.NewLine, commands));
        }
        /// <summary>
        /// 执行cmd命令
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private static string cmd(string command)
        {
            string data = string.Empty;
            logger.DebugFormat("run command {0}", command);
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Arguments = "/c " + command;
                process.Start();

                //开始读取
                data = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                process.Close();
                if (!string.IsNullOrEmpty(data))
                {
                    data = data.Trim();
                }
                logger.DebugFormat("run command result:{0}", data);
            }
            catch (Exception e)
            {
                logger.Error("run command exception", e);
            }
            return data;
        }

        public static string adb_devices()
        {
            return cmd("adb\\adb.exe devices");
        }
        public static string adb_kill_server()
        {
            return cmd(new string[] { "adb\\adb.exe kill-server" });
        }
        public static string adb_killstart_server()
        {
            return cmd(new string[] { "adb\\adb.exe kill-server", "adb\\adb.exe start-server" });
        }
        /// <summary>
        /// 端口转发
        /// </summary>
        public static string adb_forward()
        {
            // Forwards local TCP port 9500 to the device's port 9500, the same port EvaluateClient
            // connects to.
            string command = @"adb\adb.exe forward tcp:9500 tcp:9500";
            return cmd(new string[] { command });
        }


        /// <summary>
        /// Refuses an address that contains any of the listed characters before appending it to the
        /// command line.
        /// </summary>
        public static string adb_connect(string ip)
        {
            if (!IsSafeArgument(ip))
            {
                logger.WarnFormat("invalid adb argument {0}", ip);
                return string.Empty;
            }
            string command;
            command = @"adb\adb.exe connect " + ip;
            return cmd(command);
        }

        /// <summary>
        /// 安装apk文件
        /// 1,先进行卸载再安装
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string adb_install(string filename)
        {
            if (!IsSafeArgument(filename))
            {
                logger.WarnFormat("invalid adb argument {0}", filename);
                return string.Empty;
            }
            return cmd(new string[] { @"adb\adb.exe uninstall com.ace.gradepro", @"adb\adb.exe install " + filename });
        }

        public static string adb_reboot()
        {
            string command;

            command = @"adb\adb.exe reboot";

            return cmd(command);
        }
        //杀死系统中的进程adb
        public static void kill()
        {
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("adb");
            foreach (System.Diagnostics.Process proc in procs)
            {
                try
                {
                    proc.Kill();
                    proc.WaitForExit();
                }
                catch (System.Exception we)
                {
                    logger.Error(we);
                }
            }
        }
    }

    /// <summary>
    /// Payload placed in SocketMsg.msg. Each command fills only the fields it needs: person and the
    /// two texts, screen, ticketinfo or updateConfig.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ContentMsg
    {
        public Person person;

        public string screen;

        public TicketInfo ticketinfo;

        public UpdateConfig updateConfig;

        public string topPartText;

        public string bottomPartText;
    }

    public class CaptureEventArgs : EventArgs
    {
        public bool BackToDeskTop = true;
    }

    public delegate void AfterStopCaptureHander(object sender, CaptureEventArgs e);

    public delegate void EvaluateEndHander(Person person, TicketInfo t);

    /// <summary>
    /// Static facade over three SocketService connections to RANK_ADDRESS on port 9500.
    /// androidClient handles init, text, welcome, update, capture and exit; screenSocket handles
    /// mirroring; stEvaluateClnt handles ratings. CurrentWindow must be set beforehand, and
    /// initialize must run before any method that uses androidClient.
    /// </summary>
    public class EvaluateClient
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(EvaluateClient));

        /// <summary>
        /// Created once by initialize and reused; the other methods use it without a null check.
        /// </summary>
        private static SocketService androidClient;

        public static window CurrentWindow { get; set; }

        /// <summary>
        /// Serialises creating, replacing and tearing down clients. welcome, updateversion,
        /// GetHead, CaptureScreen and Exit call androidClient outside this lock.
        /// </summary>
        private static object locker = new object();


        /// <summary>
        /// Creates the shared client on the first call only, then sends init while holding the
        /// lock, so concurrent calls send one after another. An init failure propagates to the
        /// caller.
        /// </summary>
        public static void initialize(string title, employee currentEmployee, int rankSecond, bool tag = false, SocketHelper.DG_CallBack callBack = null)
        {
            lock (locker)
            {
                if (androidClient == null)
                {
                    androidClient = new SocketService(CurrentWindow.RANK_ADDRESS, ScreenPort);
                }
                androidClient.initialize(title, currentEmployee, rankSecond, callBack);
            }
        }

        /// <summary>
        /// Holds the lock for the whole send, up to three reply waits, which blocks the other
        /// locked calls in the meantime.
        /// </summary>
        public static void ShowString(String lED_TEXT, String title, Brush color, SocketHelper.DG_CallBack callBack = null)
        {
            lock (locker)
            {
                androidClient.ShowString(lED_TEXT, title, color, null, callBack);
            }
        }

        //# 截屏通讯端口
        private const int ScreenPort = 9500;
        /// <summary>
        /// The mirroring thread and its connection are paired: printScreen sets both and
        /// cancelPrintScreen clears both.
        /// </summary>
        static Thread screenThread;
        static SocketService screenSocket;
        /// <summary>
        /// The first call opens the mirroring connection and starts a background thread that runs
        /// SocketService.printScreen; later calls only clear the shared cancel flag. An empty
        /// RANK_ADDRESS is logged and the call returns without starting anything.
        /// </summary>
        public static void printScreen(SocketHelper.DG_CallBack callback = null)
        {
            try
            {
                lock (locker)
                {
                    if (screenSocket == null)
                    {
                        if (string.IsNullOrEmpty(CurrentWindow.RANK_ADDRESS))
                        {
                            logger.DebugFormat($"{nameof(CurrentWindow.RANK_ADDRESS)} 不能为空");
                            return;
                        }
                        screenSocket = new SocketService(CurrentWindow.RANK_ADDRESS, ScreenPort);
                        screenThread = new Thread(() =>
                        {
                            screenSocket.printScreen(callback);
                        });
                        screenThread.IsBackground = true;
                        screenThread.Start();
                    }
                    screenSocket.syncScreen();
                }
            }
            catch (Exception e)
            {
                logger.ErrorFormat($"{nameof(printScreen)} 发生异常: {e.Message}");
            }
        }


        /// <summary>
        /// Sets the stop flag, then waits on a task that joins the mirroring thread and shuts down
        /// its connection, all while holding the lock. printScreen sleeps 3 s after its loop, so
        /// when a thread is running this call blocks for at least that long. With no mirroring
        /// connection it returns at once.
        /// </summary>
        public static void cancelPrintScreen(int sleeps = 0)
        {
            lock (locker)
            {
                if (screenSocket != null)
                {
                    screenSocket.pauseSyncScreen();
                    System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                    {
                        if (screenThread != null)
                        {
                            screenThread.Join();
                            screenThread = null;
                        }
                        if (screenSocket != null)
                        {
                            screenSocket.shutdown();
                            screenSocket = null;
                        }
                    }
                    )).Wait();
                }
            }
        }

        public static Boolean IsNetwork()
        {
            return androidClient.IsNetwork();
        }




        /// <summary>
        /// Forwards to androidClient without taking the lock.
        /// </summary>
        public static void updateversion(String url_template, String unit_id, Action<String> callBack = null)
        {
            androidClient.updateversion(url_template, unit_id, callBack);
        }





        /// <summary>
        /// Stops mirroring first, which can block for several seconds, and then sends the welcome
        /// on androidClient.
        /// </summary>
        public static void welcome(String lED_TEXT, String title, Person person, SocketHelper.DG_CallBack callBack = null)
        {
            // 评价器欢迎界面，停止截屏
            cancelPrintScreen();
            androidClient.welcome(lED_TEXT, title, person, callBack);
        }

        public static String GetHead(employee currentEmployee)
        {
            return androidClient.GetHead(currentEmployee);
        }

        /// <summary>
        /// Holds the connection for the current rating; each evaluate call replaces it.
        /// </summary>
        static SocketService stEvaluateClnt;
        /// <summary>
        /// Throws when callBack is null, stops mirroring, then opens a fresh connection for this
        /// rating. The send and its reply wait of up to 10 s happen outside the lock.
        /// </summary>
        public static void evaluate(ticket currentTicket, employee currentEmployee, Action<String> callBack)
        {
            if (callBack == null)
            {
                throw new Exception($"invalid callback fun");
            }
            // 评价器开始评价，停止截屏
            cancelPrintScreen();
            lock (locker)
            {
                // An earlier rating client is logged and shut down before it is replaced.
                if (stEvaluateClnt != null)
                {
                    try
                    {
                        logger.Warn("duplicate EvaluateClnt ");
                        stEvaluateClnt.shutdown();
                    }
                    catch (Exception) { }
                }
                stEvaluateClnt = new SocketService(CurrentWindow.RANK_ADDRESS, ScreenPort);
            }
            stEvaluateClnt.evaluate(currentTicket, currentEmployee, callBack);
        }

        public static void CaptureScreen(Bitmap picture)
        {
            androidClient.CaptureScreen(picture);
        }

        /// <summary>
        /// Stops mirroring, then sends exit on androidClient, which itself sends two exit messages.
        /// </summary>
        public static void Exit()
        {
            // 评价器评价结束后/退出时，停止截屏
            cancelPrintScreen();
            // 评价器退出
            androidClient.Exit("", "");
        }



        /// <summary>
        /// Sends exit on the rating connection if one exists and logs any failure; this method
        /// neither shuts down nor clears that connection.
        /// </summary>
        public static void closeEvaluate()
        {
            if (stEvaluateClnt != null)
            {
                try
                {
                    stEvaluateClnt.exit();
                }
                catch (Exception e1)
                {
                    logger.Error(e1.Message);
                }
            }
            logger.Error($"评价链接无效");
        }


    }
}

namespace AndroidRankSDK
{
    using QueuingSystemSDK;
    using QueuingSystemSDK.Utils;
    using log4net;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    /// <summary>
    /// 使用iwindows api截取屏幕的方式截图
    /// </summary>
    public class ImageUtils
    {
        #region  截屏区域缓存（性能优化）
        // 缓存屏幕区域，避免每次都重新获取（性能优化）
        private static System.Drawing.Rectangle _screenBounds;
        /// <summary>
        /// When true, _screenBounds holds the primary screen bounds read at the first capture.
        /// </summary>
        private static bool _isScreenBoundsCached = false;
        // 缓存屏幕区域
        private static void CacheScreenBounds()
        {
            // Reads the bounds only once until ClearScreenBoundsCache resets the flag, so a change
            // of resolution goes unseen until then.
            if (!_isScreenBoundsCached)
            {
                _screenBounds = Screen.PrimaryScreen.Bounds;
                _isScreenBoundsCached = true;
            }
        }

        // 清除缓存（如果屏幕配置改变，可以调用此方法）
        public static void ClearScreenBoundsCache()
        {
            _isScreenBoundsCached = false;
        }
        #endregion

        #region  用c#后台获取图片和调用
        /// <summary>
        /// Captures the primary screen, scales it to half size at JPEG quality 30 and returns a
        /// data URI; any failure returns an empty string.
        /// </summary>
        public static string capturewinscreen()
        {
            try
            {
                Image image = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
                Graphics g = Graphics.FromImage(image);
                // Copies from the top-left corner using the size of the first screen in
                // AllScreens, while the bitmap takes its size from PrimaryScreen.
                g.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), Screen.AllScreens[0].Bounds.Size);

                g.Dispose();
                using (MemoryStream ms = new MemoryStream())
                {
                    GetPicThumbnail(image, ms, 30, 0.5);
                    byte[] arr = new byte[ms.Length];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(arr, 0, arr.Length);
                    return getImageBase64(arr);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Used by the mirroring loop. The bitmap takes the cached bounds, and the frame is scaled
        /// by 0.8 at JPEG quality 30, so 1920x1080 becomes 1536x864. The raw bytes are returned.
        /// Any failure returns null, which printScreen treats as an empty capture.
        /// </summary>
        public static byte[] capturewinscreenBytes()
        {
            // 缓存屏幕区域，避免每次都重新获取（性能优化）
            CacheScreenBounds();

            try
            {
                // 使用 using 语句确保 Bitmap 及时释放（性能和内存优化）
                using (Image image = new Bitmap(_screenBounds.Width, _screenBounds.Height))
                {
                    Graphics g = Graphics.FromImage(image);
                    // 使用第一个屏幕的尺寸进行捕获
                    g.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), Screen.AllScreens[0].Bounds.Size);

                    g.Dispose();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        GetPicThumbnail(image, ms, 30, 0.8);
                        return ms.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the unscaled primary-screen bitmap, which the caller must dispose, or null on
        /// failure; GC.Collect forces a collection after each capture.
        /// </summary>
        public static Image capturescreen()
        {
            try
            {
                Bitmap image = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
                Graphics g = Graphics.FromImage(image);
                g.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), Screen.AllScreens[0].Bounds.Size);

                g.Dispose();
                GC.Collect();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Captures the screen at index screenNum by copying from that screen's location. An index
        /// outside AllScreens ends in null, either through the count check or through the catch.
        /// </summary>
        public static Image capturescreen(int screenNum)
        {
            Image image;
            try
            {
                if (Screen.AllScreens.Count() < screenNum)
                    return null;
                Bitmap bitmap = new Bitmap(Screen.AllScreens[screenNum].Bounds.Width, Screen.AllScreens[screenNum].Bounds.Height);
                Graphics g = Graphics.FromImage(bitmap);
                g.CopyFromScreen(Screen.AllScreens[screenNum].Bounds.Location, new System.Drawing.Point(0, 0), Screen.AllScreens[screenNum].Bounds.Size);
                g.Dispose();
                GC.Collect();
                image = bitmap;
            }
            catch (Exception)
            {
                image = null;
            }

            return image;

        }

        /// <summary>
        /// Saves the bitmap as JPEG, copies the stream to an array and returns it as a data URI, or
        /// null on failure.
        /// </summary>
        public static String getImageBase64(Bitmap bmp)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Jpeg);
                Byte[] hebyte = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(hebyte, 0, (Int32)ms.Length);
                ms.Close();
                return ImageUtils.getImageBase64(hebyte);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stretches the image to 150x220 without keeping its aspect ratio, saves it as JPEG and
        /// returns a data URI, or an empty string on failure.
        /// </summary>
        public static string getHeadImageBase64(Image baseImage)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Bitmap bitmap = new Bitmap(150, 220);
                    Graphics g = Graphics.FromImage(bitmap);
                    g.DrawImage(baseImage, 0, 0, 150, 220);
                    bitmap.Save(ms, ImageFormat.Jpeg);
                    Byte[] hebyte = new byte[ms.Length];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(hebyte, 0, hebyte.Length);
                    bitmap.Dispose();
                    g.Dispose();
                    return ImageUtils.getImageBase64(hebyte);
                }
            }
            catch (Exception) { return ""; }
        }
        /// <summary>
        /// Reads the whole file into memory; an IOException is swallowed.
        /// </summary>
        public static String getImageBase64(String path)
        {
            FileStream fs = null;
            Byte[] heByte = null;
            try
            {
                fs = new FileStream(path, FileMode.Open);
                heByte = new Byte[(Int32)fs.Length];
                fs.Read(heByte, 0, heByte.Length);
            }
            catch (IOException) { }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return "data:image/png;base64," + Convert.ToBase64String(heByte);
        }

        /// <summary>
        /// Uses the same fixed data URI header whatever format the bytes hold.
        /// </summary>
        public static String getImageBase64(Byte[] heByte)
        {
            return "data:image/png;base64," + Convert.ToBase64String(heByte);
        }

        /// <summary>
        /// Scales the image with PercentImage, then writes it to ms using the JPEG encoder at the
        /// given quality, found by its FormatDescription. If no encoder matches, the scaled image
        /// is saved in its own raw format. Returns false when saving throws. The scaled image is
        /// disposed in every case, while baseImage stays with the caller.
        /// </summary>
        public static Boolean GetPicThumbnail(System.Drawing.Image baseImage, System.IO.MemoryStream ms, int quality, double percent)
        {
            System.Drawing.Image image = PercentImage(baseImage, percent);
            System.Drawing.Imaging.ImageFormat thisFormat = image.RawFormat;

            EncoderParameters ep = new EncoderParameters();
            long[] qy = new long[1];
            qy[0] = quality;
            //创建 System.Drawing.Imaging.EncoderParameter 对象   
            EncoderParameter eParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
            ep.Param[0] = eParam;
            try
            {
                //获得包含有关内置图像编码解码器的信息的ImageCodecInfo 对象.  
                ImageCodecInfo[] arrayICI = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegICIinfo = null;
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    if (arrayICI[x].FormatDescription.Equals("JPEG"))
                    {
                        jpegICIinfo = arrayICI[x];
                        break;
                    }
                }
                if (jpegICIinfo != null)
                {
                    //以指定格式、指定压缩质量保存图片  
                    image.Save(ms, jpegICIinfo, ep);
                }
                else
                {
                    image.Save(ms, thisFormat);
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// The new size is each side times percent, rounded with Math.Round's default
        /// round-half-to-even rule: 1365 x 0.5 = 682.5 gives 682, and 1367 x 0.5 = 683.5 gives 684.
        /// Returns null if the bitmap cannot be created or drawn; the caller must dispose the
        /// result.
        /// </summary>
        public static Bitmap PercentImage(Image srcImage, double percent)
        {
            //新的宽度，高度
            int newH = int.Parse(Math.Round(srcImage.Height * percent).ToString());
            int newW = int.Parse(Math.Round(srcImage.Width * percent).ToString());
            try
            {
                //创建空白的画布，指定宽度和高度
                Bitmap newimage = new Bitmap(newW, newH);
                //从这个画布创建画板
                Graphics g = Graphics.FromImage(newimage);
                g.InterpolationMode = InterpolationMode.Default;
                //在指定位置画图
                g.DrawImage(srcImage, new System.Drawing.Rectangle(0, 0, newW, newH), new System.Drawing.Rectangle(0, 0, srcImage.Width, srcImage.Height), GraphicsUnit.Pixel);
                g.Dispose();
                return newimage;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// grade defaults to 0; contactname and contactphone are filled from the ticket by
    /// SocketService.evaluate.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class TicketInfo
    {
        [JsonProperty("grade")]
        public int grade = 0;
        public string contactname;
        public string contactphone;
    }
    [JsonObject(MemberSerialization.OptOut)]
    public class UpdateConfig
    {
        public string unitCode;
        public string updateUrl;
    }

    /// <summary>
    /// Sent as msg.person. avatar holds a data URI from GetHead, or is emptied before welcome and
    /// text messages.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Person
    {
        public string id;

        public String name;

        public string sex;

        public string part;

        public int grade;

        public string avatar;
        /// <summary>
        /// 联系人
        /// </summary>
        public string contactName;
        /// <summary>
        /// 联系人电话
        /// </summary>
        public string contactPhone;
    }

    /// <summary>
    /// One command sent to the tablet. Its public instance fields are serialized to JSON and framed
    /// by Wrapper, and the static bytes are the command ids placed in cmdId.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class SocketMsg
    {
        public static byte init = byte.MaxValue;
        public static byte printScreen = 0;
        public static byte evaluate = 1;
        public static byte evaluateEnd = 2;
        public static byte exit = 3;
        public static byte welcome = 4;
        public static byte showString = 5;
        public static byte captureScreen = 6;
        public static byte heartBeats = 7;
        public static byte updateApk = 9;

        public byte cmdId;

        public int fromeWhere = 1;

        public String title = "";

        public ContentMsg msg;

        public int timeStamp;

        public int dataLen;

        private static Random rand = new Random();

        public int stopsecond = 15;

        /// <summary>
        /// Shared counter behind msgId; it starts at 10 and is read and advanced under msgIdLock.
        /// </summary>
        private static short nextMsgId = 10;

        /// <summary>
        /// Set by a field initializer, so every SocketMsg takes the next id when it is created,
        /// even if it is never sent. Replies are matched against this value.
        /// </summary>
        public short msgId = GetNextMsgId();

        private static readonly object msgIdLock = new object();

        //消息包请求的特征数据，以示请求
        public static byte[] starter = { 0x08, 0x08, 0x08, 0x08 };
        protected static int started_len = 4;//4个字节的特征编码
        protected static int msgId_len = 2;//2个字节
        protected static int cmd_len = 1;//类型-1个字节
        protected static int timeStamp_len = 4;//时间戳-4个字节
        protected static int dataLen_len = 4;//数据包长度-4个字节
        public static int headLen = msgId_len + cmd_len + timeStamp_len + dataLen_len + started_len;//15个字节

        //获取唯一自增ID，并且不能溢出，sendQueue会被用来做key
        private static short GetNextMsgId()
        {
            lock (msgIdLock)
            {
                short result = nextMsgId;
                nextMsgId = (short)(nextMsgId + 1);
                if (nextMsgId > short.MaxValue)
                {
                    nextMsgId = 10000;
                }
                return result;
            }
        }

        /// <summary>
        /// Serializes this message to JSON, appends a newline and encodes the result as UTF-8. It
        /// then passes the body, msgId and cmdId to SocketByteUtil.Wrapper for framing. The body is
        /// also echoed to the console.
        /// </summary>
        public byte[] Wrapper()
        {
            string json = JsonUtils.JsonSerializer(this);
            json += "\n";
            byte[] bBuffer = Encoding.UTF8.GetBytes(json);
            Console.WriteLine($" send ;{Encoding.UTF8.GetString(bBuffer)}");
            return SocketByteUtil.Wrapper(msgId, cmdId, bBuffer);
        }
    }
}

/// <summary>
/// Global delegate types for socket events: received data, lost clients, broadcasting, connect,
/// message, starting and started.
/// </summary>
public delegate void DG_AReceiveMessage(byte[] data);

public delegate void DG_BroadcastLose(object sender, List<System.Net.Sockets.Socket> clients);

public delegate Boolean DG_Broadcasting(object sender, byte[] msgs);

public delegate void DG_ConnectHandle(object sender, System.Net.Sockets.Socket client);

public delegate void DG_ReceiveMessage(object sender, string msgs, System.Net.Sockets.Socket client);
public delegate void DG_Started(object sender);
public delegate Boolean DG_Starting(object sender);
