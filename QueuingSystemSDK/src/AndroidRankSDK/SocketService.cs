using log4net;
using System;
using QueuingSystemSDK;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using System.Diagnostics;
using System.Timers;

namespace AndroidRankSDK
{
    /// <summary>
    /// Every member is static, so all callers share one set of session fields and one connection
    /// target.
    /// </summary>
    public class SocketService
    {
        private static ILog logger = LogManager.GetLogger(typeof(SocketService));

        private static object msgLocker = new object();

        /// <summary>
        /// Set by evaluate when it sends its request, and cleared when that request's handler gets
        /// its first reply of any kind; initialize and updateversion also clear it.
        /// </summary>
        public static bool IsRanking { get; set; }

        /// <summary>
        /// Its RANK_ADDRESS chooses the device host; while it is null, every connection goes to
        /// 127.0.0.1.
        /// </summary>
        public static window CurrentWindow;
        /// <summary>
        /// Session values stored by initialize: Seconds becomes the stopsecond of later messages,
        /// Title their title, and Employee the person on idle-screen messages. Head caches the last
        /// avatar string GetHead produced.
        /// </summary>
        public static int Seconds;
        public static string Title;
        public static employee Employee;
        public static string Head;

        public static bool IsNetwork()
        {
            if (CurrentWindow != null)
            {
                if (!string.IsNullOrWhiteSpace(CurrentWindow.RANK_ADDRESS))
                {
                    if (CurrentWindow.RANK_ADDRESS.ToLower() != "localhost" && CurrentWindow.RANK_ADDRESS != "127.0.0.1")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Timer Elapsed callback; the heartbeat runs on a pool task, so connecting and sending
        /// never block the timer's thread.
        /// </summary>
        public static void Beat(object sender, ElapsedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                doBeat();
            });
        }

        /// <summary>
        /// Head holds the avatar of the employee asked for last; it is resolved again on each call.
        /// </summary>
        public static string GetHead(employee e)
        {
            try
            {
                {
                    // An embedded IMAGE_BASE64 takes precedence over the IMAGE path and is wrapped
                    // as a PNG data URI.
                    if (e != null && !string.IsNullOrEmpty(e.IMAGE_BASE64))
                    {
                        Head = "data:image/png;base64," + e.IMAGE_BASE64;
                        return Head;
                    }
                    // A null employee, or one with no image path, gives an empty avatar and leaves
                    // Head as it was.
                    if (e == null || string.IsNullOrEmpty(e.IMAGE))
                    {
                        return string.Empty;
                    }
                    // The cache file name is built from the UID; UID 42, for example, gives
                    // "EMPLOYEE_HEAD_42.png".
                    Image img = ResourceHelper.LoadRemoteResources(e.IMAGE, "EMPLOYEE_HEAD_" + e.UID + ".png", false);
                    if (img != null)
                    {
                        Head = ImageUtils.getHeadImageBase64(img);
                    }
                }
            }
            catch (Exception)
            {
                // A picture that cannot be loaded gives no avatar, not the previous employee's.
                Head = string.Empty;
            }
            return Head;
        }

        /// <summary>
        /// Clears IsRanking and records title, employee and seconds for later commands, then sends
        /// an init message that puts the employee on the device. e must be non-null, because its
        /// NAME is read before any connection is made.
        /// </summary>
        public static void initialize(string title, employee e, int seconds, bool tag = false)
        {
            IsRanking = false;
            logger.Info("EvaluateClient initialize");
            Title = title;
            Employee = e;
            Seconds = seconds;

            SocketMsg init = new SocketMsg();
            init.cmdId = SocketMsg.init;
            init.fromeWhere = 1;
            init.title = title;

            init.msg = new ContentMsg
            {
                topPartText = "",
                person = new Person
                {
                    name = e.NAME,

                    id = e.ID,
                    sex = "",
                    grade = 0,
                    part = "窗口业务员"
                }, 
       
            };
            init.stopsecond = seconds;
            // With tag false the avatar is sent as an empty string, and GetHead is not called at
            // all.
            if (tag)
            {
                init.msg.person.avatar = GetHead(e);
            }
            else
            {
                init.msg.person.avatar = "";
            }

            // The trailing newline ends each message on the stream; evaluate splits the device's
            // replies on line breaks in the same way.
            byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(init) + "\n");

            var socketClient = getNewSocketClient();

            try
            {
                socketClient.SendMessage(socketsend);
                CloseOnReply(socketClient);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                // Shutdown is only attempted on a still-connected socket, but the client is
                // disposed in every case.
                if (socketClient.Socket != null && socketClient.Socket.Connected)
                {
                    socketClient.Shutdown(SocketShutdown.Both);
                }
                socketClient.Dispose();
            }
        }

        /// <summary>
        /// Raised from evaluate's receive handler with the person and ticket info parsed from the
        /// device's reply, or with two nulls when that reply cannot be parsed.
        /// </summary>
        public static event EvaluateEndHander EvaluateEnd;

        /// <summary>
        /// Sends an updateApk command that carries the download URL and unit code, and clears
        /// IsRanking.
        /// </summary>
        public static void updateversion(string updateUrl, string unitCode)
        {
            IsRanking = false;
            logger.Info("EvaluateClient updateversion");
            SocketMsg update = new SocketMsg();
            update.cmdId = SocketMsg.updateApk;
            update.fromeWhere = 1;
            update.msg = new ContentMsg();
            update.msg.updateConfig = new UpdateConfig()
            {
                unitCode = unitCode,
                updateUrl = updateUrl
            };
            byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(update) + "\n");

            var socketClient = getNewSocketClient();
            try
            {
                socketClient.SendMessage(socketsend);
                // The first reply is logged, then the connection is closed, just as CloseOnReply
                // does.
                socketClient.ReceiveMessage += new DG_ReceiveMessage((object sender, string msgs, Socket client)  =>
                {
                    try
                    {
                        logger.DebugFormat("Received:{0}", msgs);
                        if (socketClient.Socket != null && socketClient.Socket.Connected)
                        {
                            socketClient.Shutdown(SocketShutdown.Both);
                        }
                        socketClient.Dispose();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
                if (socketClient.Socket != null && socketClient.Socket.Connected)
                {
                    socketClient.Shutdown(SocketShutdown.Both);
                }
                socketClient.Dispose();
            }
        }
       
        /// <summary>
        /// A heartbeat carries only the command and the current stopsecond. It opens a new
        /// connection each time and closes it on the reply.
        /// </summary>
        public static void doBeat()
        {
            logger.Info("EvaluateClient beat");
            SocketMsg heartBeats = new SocketMsg();
            heartBeats.cmdId = SocketMsg.heartBeats;
            heartBeats.stopsecond = Seconds;
            byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(heartBeats) + "\n");
            // The GUID pairs this beat's send log line with its receive log line, because beats
            // from overlapping timer ticks can interleave in the log.
            var eventId = Guid.NewGuid().ToString();
            var socketClient = getNewSocketClient();
            try
            {
                logger.Debug("BeatSend => " + eventId);
                socketClient.SendMessage(socketsend);
                socketClient.ReceiveMessage += new DG_ReceiveMessage((object sender, string msgs, Socket client) =>
                {
                    try
                    {
                        logger.DebugFormat("BeatReceive:{0}", msgs);
                        logger.Debug("BeatReceive => " + eventId);
                        if (socketClient.Socket != null && socketClient.Socket.Connected)
                        {
                            logger.Debug("BeatReceive => socket已断开即将进行重连。");
                            socketClient.Shutdown(SocketShutdown.Both);
                        }

                        socketClient.Dispose();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
                if (socketClient.Socket != null && socketClient.Socket.Connected)
                {
                    socketClient.Shutdown(SocketShutdown.Both);
                }
                socketClient.Dispose();
            }
        }

        /// <summary>
        /// Shows a welcome screen for p. The stored Title goes into the message title, while the
        /// title argument becomes the bottom text under LED_TEXT.
        /// </summary>
        public static void welcome(string LED_TEXT, string title,Person p)
        {
            logger.Info("EvaluateClient 欢迎光临");
            SocketMsg welcome = new SocketMsg();
            welcome.cmdId = SocketMsg.welcome;
            welcome.fromeWhere = 1;
            welcome.stopsecond = Seconds;
            welcome.title = Title;
            welcome.msg = new ContentMsg();
            welcome.msg.person = p;
            welcome.msg.topPartText = LED_TEXT;
            welcome.msg.bottomPartText = title;

            byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(welcome) + "\n");
            var socketClient = getNewSocketClient();
            try
            {
                socketClient.SendMessage(socketsend);
                CloseOnReply(socketClient);
            }
            catch (Exception e)
            {
                logger.Error(e);
                socketClient.Shutdown(SocketShutdown.Both);
                socketClient.Dispose();
            }
        }

        /// <summary>
        /// Closes a message's connection on its first reply (updateversion and doBeat do the same
        /// with a log line of their own).
        /// </summary>
        private static void CloseOnReply(SocketHelper.SocketClient socketClient)
        {
            // The handler runs on the first reply; exceptions while closing are swallowed so an
            // already-closed client raises nothing.
            socketClient.ReceiveMessage += new DG_ReceiveMessage((sender, result, client) =>
            {
                try
                {
                    if (socketClient.Socket != null && socketClient.Socket.Connected)
                    {
                        socketClient.Shutdown(SocketShutdown.Both);
                    }
                    socketClient.Dispose();
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// Set to the most recent client that connected successfully; a failed Connect leaves the
        /// previous value in place.
        /// </summary>
        public static SocketHelper.SocketClient NormalClient { get; set; }

        public static SocketHelper.SocketClient RankClient { get; set; }

        /// <summary>
        /// Builds a client for the chosen host on port 9500 and connects it. Only a SocketException
        /// is caught: it is logged and the client is still returned, possibly unconnected, so
        /// callers find failures when they send.
        /// </summary>
        private static SocketHelper.SocketClient getNewSocketClient(bool isRank=false)
        {
            SocketHelper.SocketClient socketClient = null;
            try
            {
                if (IsNetwork())
                {
                    socketClient = new SocketHelper.SocketClient(CurrentWindow.RANK_ADDRESS, 9500);
                    logger.InfoFormat("socket network connecting {0}:9500", CurrentWindow.RANK_ADDRESS);
                }
                else
                {
                    socketClient = new SocketHelper.SocketClient("127.0.0.1", 9500);
                    logger.InfoFormat("socket usb-local connecting {0}:9500", "127.0.0.1");
                }
                logger.Debug("连接新的SocketClient");
                // The Normal/Rank properties are assigned only after this succeeds.
                socketClient.Connect();
                logger.Debug("已连接");
                // Only evaluate asks for a rank client.
                if (isRank)
                {
                    RankClient = socketClient;
                }
                else
                {
                    NormalClient = socketClient;
                }
            }
            catch (SocketException exc)
            {
                try
                {
                    // Only for error code 10061 is the client disposed and Connect tried once
                    // more; a second SocketException is logged with the first.
                    if (exc.ErrorCode == 10061)
                    {
                        socketClient.Dispose();
                        socketClient.Connect();
                    }
                }
                catch (SocketException retryExc)
                {
                    logger.Error(retryExc);
                }
                logger.Error(exc);
            }
            return socketClient;
        }

        /// <summary>
        /// Asks the device to collect a rating for employee e (which must be non-null) and returns
        /// the open client. That client stays open until a reply containing "cmdId":2 arrives;
        /// other replies leave it open.
        /// </summary>
        public static SocketHelper.SocketClient evaluate(ticket t, employee e)
        {
            IsRanking = true;
            logger.Info("EvaluateClient evaluate START");
            SocketMsg evaluate = new SocketMsg();
            evaluate.cmdId = SocketMsg.evaluate;
            evaluate.fromeWhere = 1;
            evaluate.title = Title;
            evaluate.stopsecond = Seconds;

            // A null ticket sends empty contact name and phone.
            evaluate.msg = new ContentMsg
            {
                topPartText = "",
                person = new Person
                {
                    name = e.NAME,

                    id = e.ID,
                    sex = "",
                    grade = 0,
                    part = "窗口业务员",
                    avatar = GetHead(e),
                },
                ticketinfo = new TicketInfo
                {
                    contactname = t != null ? t.VERIFY_NAME : "",
                    contactphone = t != null ? t.getVerifyPhone() :"",
                }
            };
            byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(evaluate) + "\n");
            var socketClient = getNewSocketClient(true);
            try
            {
                socketClient.SendMessage(socketsend);
                socketClient.ReceiveMessage += new DG_ReceiveMessage((sender, result, client) =>
                {
                    try
                    {
                        Trace.WriteLine("evaluate socket client:");
                        Trace.WriteLine("[ReceiveMessage]:" + result);
                        logger.Debug("[ReceiveMessage]=====>" + result);
                        // The test needs the marker after position 0. A reply such as
                        // {"cmdId":2,...} has it at index 1, so it passes.
                        if (result.IndexOf("\"cmdId\":2") > 0)
                        {
                            try
                            {
                                logger.Info("EvaluateClient evaluate accept");
                                // Splitting on both \r and \n yields one entry per line, plus
                                // empty entries between them. When several replies have piled up,
                                // the last line containing the marker is the one deserialized.
                                var arr = result.Split(Environment.NewLine.ToCharArray());
                                var last = arr.Where(s => s.Contains("\"cmdId\":2")).LastOrDefault();
                                SocketMsg obj = JsonUtils.JsonDeserialize<SocketMsg>(last.Trim());
                                EvaluateEnd(obj.msg.person, obj.msg.ticketinfo);
                            }
                            catch (Exception exe)
                            {
                                Trace.WriteLine(exe);
                                // A parse failure still ends the rating, with null person and
                                // ticket.
                                EvaluateEnd(null, null);
                            }
                            if (socketClient.Socket != null && socketClient.Socket.Connected)
                            {
                                socketClient.Shutdown(SocketShutdown.Both);
                            }
                            socketClient.Dispose();
                        }
                    }
                    catch (Exception se)
                    {
                        Trace.WriteLine(se);
                    }
                    finally
                    {
                        // Runs for every reply, including ones without the marker, so IsRanking
                        // drops on the first message the device sends back.
                        IsRanking = false;
                    }
                });
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                socketClient.Shutdown(SocketShutdown.Both);
                socketClient.Dispose();
            }
            logger.Info("EvaluateClient evaluate END");
            return socketClient;
        }

        /// <summary>
        /// Checked by printscreen after each frame. printscreen never resets it, so the caller must
        /// set it back to false before starting another capture, or the loop stops after one frame.
        /// </summary>
        public static bool cancelPrintScreen = false;

        /// <summary>
        /// Streams screenshots over one connection until cancelPrintScreen is set, sleeping 500 ms
        /// after each frame, so at most about two frames a second go out. At least one frame is
        /// always sent. The connection is closed here only when sending throws.
        /// </summary>
        public static void printscreen()
        {
            var socketClient = getNewSocketClient();
            try
            {
                while (true)
                {
                    SocketMsg evaluate = new SocketMsg();
                    evaluate.cmdId = SocketMsg.printScreen;
                    evaluate.fromeWhere = 1;
                    evaluate.msg = new ContentMsg();
                    evaluate.msg.screen = ImageUtils.capturewinscreen();
                    byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(evaluate) + "\n");
                    socketClient.SendMessage(socketsend);
                    Thread.Sleep(500);
                    if (cancelPrintScreen)
                    {
                        CaptureEventArgs args = new CaptureEventArgs();
                        // The handler receives the live client and may set BackToDeskTop to ask
                        // for the idle screen to be restored on this same connection.
                        if (AfterStopCapture != null)
                        {
                            AfterStopCapture(socketClient, args);
                        }
                        // Resends the init message with the stored Employee and a fresh avatar,
                        // the same message CaptureScreenQuit builds.
                        if (args.BackToDeskTop)
                        {
                            //未处理对应的socket断线的情况，比如中途关闭socket断线
                            SocketMsg initevaluate = new SocketMsg();
                            initevaluate.cmdId = SocketMsg.init;
                            initevaluate.fromeWhere = 1;
                            initevaluate.title = Title;
                            initevaluate.stopsecond = Seconds;
                            initevaluate.msg = new ContentMsg
                            {
                                screen = "",
                                person = new Person
                                {
                                    name = Employee.NAME,
                                    id = Employee.ID,
                                    sex = "",
                                    grade = 0,
                                    part = "窗口业务员",
                                    avatar = GetHead(Employee),
                                }
                            };
                            byte[] initsocketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(initevaluate) + "\n");
                            socketClient.SendMessage(initsocketsend);
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                socketClient.Shutdown(SocketShutdown.Both);
                socketClient.Dispose();
            }
        }

        /// <summary>
        /// Scans the registered codecs and returns the first one whose FormatID equals the format's
        /// Guid, or null when none matches.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                    return codec;
            }
            return null;
        }

        /// <summary>
        /// Sends an exit command whose top and bottom texts are LED_TEXT and title, then closes on
        /// the reply.
        /// </summary>
        public static void Exit(string LED_TEXT, string title, System.Drawing.Brush color, Person p = null)
        {
            logger.InfoFormat("退出程序 START {0} {1}", LED_TEXT, title);

            var socketClient = getNewSocketClient();
            try
            {
                SocketMsg ex = new SocketMsg();
                ex.cmdId = SocketMsg.exit;
                ex.fromeWhere = 1;
                ex.msg = new ContentMsg();
                ex.stopsecond = Seconds;
                ex.msg.topPartText = LED_TEXT;
                ex.msg.bottomPartText = title;
                byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(ex) + "\n");
                socketClient.SendMessage(socketsend);
                CloseOnReply(socketClient);
                logger.Info("退出程序 END");
            }
            catch (Exception e)
            {
                logger.Error(e);
                socketClient.Shutdown(SocketShutdown.Both);
                socketClient.Dispose();
            }
        }

        /// <summary>
        /// Sends LED_TEXT and title as the top and bottom lines; a person is attached only when p
        /// is non-null.
        /// </summary>
        public static void ShowString(string LED_TEXT, string title, System.Drawing.Brush color, Person p = null)
        {
            logger.InfoFormat("显示文本 START {0} {1}", LED_TEXT, title);

            var socketClient = getNewSocketClient();
            try
            {
                SocketMsg msg = new SocketMsg();
                msg.cmdId = SocketMsg.showString;
                msg.fromeWhere = 1;
                msg.msg = new ContentMsg();
                msg.stopsecond = Seconds;
                if (p != null)
                {
                    msg.msg.person = p;
                }                
                msg.msg.topPartText = LED_TEXT;
                msg.msg.bottomPartText = title;
                byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(msg) + "\n");
                socketClient.SendMessage(socketsend);
                CloseOnReply(socketClient);
                logger.Info("显示文本 END");
            }
            catch (Exception e)
            {
                logger.Error(e);
                socketClient.Shutdown(SocketShutdown.Both);
                socketClient.Dispose();
            }
        }

        /// <summary>
        /// Invoked by printscreen once cancelPrintScreen is seen, and only when a handler is
        /// attached.
        /// </summary>
        public static AfterStopCaptureHander AfterStopCapture;

        public static void CaptureScreen(Bitmap image)
        {
            logger.Info("开始截屏 START");
            SocketHelper.SocketClient socketClient = null;
            try
            {
                // Connecting inside the try means a failure here is logged, and the catch checks
                // for a null client before closing.
                socketClient = getNewSocketClient();

                SocketMsg capture = new SocketMsg();
                capture.cmdId = SocketMsg.captureScreen;
                capture.fromeWhere = 1;
                capture.msg = new ContentMsg();
                // Sends a single still image; the connection is closed on the reply.
                capture.msg.screen = ImageUtils.getImageBase64(image);
               
                byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(capture) + "\n");
                socketClient.SendMessage(socketsend);
                CloseOnReply(socketClient);

            }
            catch (Exception e)
            {
                logger.Error(e);
                if (socketClient != null)
                {
                    socketClient.Shutdown(SocketShutdown.Both);
                    socketClient.Dispose();
                }
            }
            finally
            {
                logger.Info("开始截屏 END");
            }
        }

        /// <summary>
        /// Leaves capture mode by sending an init command that rebuilds the employee screen from
        /// the stored Title, Seconds and Employee. If Employee is null, the exception is caught and
        /// logged and nothing is sent.
        /// </summary>
        public static void CaptureScreenQuit()
        {
            logger.Info("退出截屏 START");
            SocketHelper.SocketClient socketClient = null;
            try
            {
                socketClient = getNewSocketClient();

                SocketMsg captureQuit = new SocketMsg();
                captureQuit.cmdId = SocketMsg.init;
                captureQuit.fromeWhere = 1;
                captureQuit.title = Title;
                captureQuit.stopsecond = Seconds;
                captureQuit.msg = new ContentMsg();
                captureQuit.msg.screen = "";
                captureQuit.msg.person = new Person
                {
                    name = Employee.NAME,
                    id = Employee.ID,
                    sex = "",
                    grade = 0,
                    part = "窗口业务员",
                    avatar = GetHead(Employee),
                };

                byte[] socketsend = Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(captureQuit) + "\n");
                socketClient.SendMessage(socketsend);
                CloseOnReply(socketClient);

            }
            catch (Exception e)
            {
                logger.Info("CaptureScreenQuit Exception");
                logger.Error(e);
                if (socketClient != null)
                {
                    socketClient.Shutdown(SocketShutdown.Both);
                    socketClient.Dispose();
                }
            }
            finally
            {
                logger.Info("退出截屏 END");
            }
        }

        /// <summary>
        /// Win32 GDI block transfer, used by capturescreen to copy pixels between device contexts.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

        /// <summary>
        /// Copies a region the size of the screen working area containing control, from the
        /// control's device context into a new bitmap, and returns it as a base64 JPEG.
        /// </summary>
        private static string capturescreen(System.Windows.Forms.Control control)
        {
            Rectangle ScreenArea;
            ScreenArea = Screen.GetWorkingArea(control);

            Graphics g = control.CreateGraphics();
            Image MyImage = new Bitmap(ScreenArea.Width, ScreenArea.Height, g);
            Graphics gg = Graphics.FromImage(MyImage);
            IntPtr dc1 = g.GetHdc();
            IntPtr dc2 = gg.GetHdc();
            // Both HDCs must be released before the bitmap is saved, which is why the releases
            // come before the stream work.
            BitBlt(dc2, 0, 0, ScreenArea.Width, ScreenArea.Height, dc1, 0, 0, 13369376);
            g.ReleaseHdc(dc1);
            gg.ReleaseHdc(dc2);
            // The stream is rewound and read back into a byte array of its exact length, which is
            // then base64-encoded by ImageUtils.
            using (MemoryStream ms = new MemoryStream())
            {
                MyImage.Save(ms, ImageFormat.Jpeg);
                byte[] yData = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(yData, 0, yData.Length);
                return ImageUtils.getImageBase64(yData);
            }
        }
    }
}
