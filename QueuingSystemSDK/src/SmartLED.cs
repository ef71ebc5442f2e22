using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 广告屏配置
    /// </summary>
    public class SmartLEDConfig
    {
        /// <summary>
        /// 综合核算条款数
        /// </summary>
        public int ZongHeNums { get; set; }
        /// <summary>
        /// 滚动条显示设定
        /// </summary>
        public SmartLEDStyle ZongHeStyle { get; set; }
        /// <summary>
        /// 最近一条显示设定
        /// </summary>
        public SmartLEDStyle WindowStyle { get; set; }
    }

    /// <summary>
    /// 显示样式
    /// </summary>
    public struct SmartLEDStyle
    {
        /// <summary>
        /// 显示区域 左边坐标，相对坐标
        /// </summary>
        public int dwLeft;
        /// <summary>
        /// 显示区域 头部坐标，相对坐标
        /// </summary>
        public int dwTop;
        /// <summary>
        /// 显示区域 宽度，单位像素
        /// </summary>
        public int dwWidth;
        /// <summary>
        /// 显示区域 高度，单位像素
        /// </summary>
        public int dwHeight;
        /// <summary>
        /// 显示速度 0->1->2->3        0最慢    3最快
        /// </summary>
        public int dwSpeed;
        /// <summary>
        /// 停留时间 范围：1~65535   1->表示1000MS， 15->表示15000MS
        /// </summary>
        public int dwWait;
        /// <summary>
        /// 移入方式     只对画卷有效，0->紧接字符(如果放不下采用立即显示)，1->顶头，
        /// 2->靠右，3->顶尾
        /// </summary>
        public int dwIn;
        /// <summary>
        /// 移出方式     只对画卷有效，0->紧接字符(如果放不下采用立即显示)，1->顶头，
        /// 2->靠右，3->顶尾
        /// </summary>
        public int dwOut;
        /// <summary>
        /// 行间距 
        /// </summary>
        public int dwLineSpace;
        /// <summary>
        /// 构造函数
        /// </summary>
        public SmartLEDStyle(int left, int top)
        {
            // Each field gets a fixed default here. By the dwWait rule of 1 → 1000 ms, the wait of
            // 99 means about 99000 ms.
            dwLeft = 0;
            dwTop = 0;
            dwWidth = 8;
            dwHeight = 16;
            dwSpeed = 1;
            dwWait = 99;
            dwIn = 0;
            dwOut = 1;
            dwLineSpace = 0;
        }
    }
    /// <summary>
    /// 出口广告屏SDK
    /// </summary>
    public class SmartLED
    {
        #region SDK
        /// <summary>
        /// 日志
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(SmartLED));
        /// <summary>
        /// 滚动字条缓存
        /// </summary>
        private static List<string> Messages;
        /// <summary>
        /// Guards Messages: a send that only caches its text changes it while another send reads it.
        /// </summary>
        private static Object messagesLocker = new Object();
        /// <summary>
        /// 是否忙
        /// </summary>
        public static bool isprocessing = false;
        /// <summary>
        /// Serializes every send to the native SmartDll, because the port, enable and send calls
        /// must not interleave between threads.
        /// </summary>
        public static Object locker = new Object();
        /// <summary>
        /// 配置文件
        /// </summary>
        public static string ConfigFile = ConfigHelper.GetPath("config.smartled.json");
        /// <summary>
        /// 配置项
        /// </summary>
        public static SmartLEDConfig config { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        static SmartLED()
        {
            // Static constructor, so this runs once, before first use. A missing or unreadable
            // file both end in the defaults.
            try
            {
                if (File.Exists(ConfigFile))
                {
                    //  存在配置文件
                    config = ConfigHelper.ReadConfig<SmartLEDConfig>(ConfigFile, true);
                    logger.Debug("读取配置成功");
                }
                else
                {
                    //  不存在配置文件
                    //  设定默认配置
                    SetDefaultConfig();
                }
            }
            catch (Exception ex)
            {
                // The defaults set below are also written to ConfigFile, so an unreadable file is
                // overwritten with them.
                logger.Error(ex);
                //  异常
                SetDefaultConfig();
            }
        }

        /// <summary>
        /// 设定默认配置
        /// </summary>
        private static void SetDefaultConfig()
        {
            config = new SmartLEDConfig();
            // At most five of the most recent entries are joined into one scrolling message.
            config.ZongHeNums = 5;
            config.WindowStyle = new SmartLEDStyle(0, 0);
            // The initializer overrides the constructor defaults, giving a 16 × 80 area instead of
            // 8 × 16.
            config.ZongHeStyle = new SmartLEDStyle(0, 0)
            {
                dwHeight = 80,
                dwWidth = 16,
                dwIn = 0,
                dwWait = 99,
            };
            //  序列化配置信息到Json字符串
            var JsonText = JsonUtils.JsonSerializer(config);
            //  保存Json字符串到文件
            ConfigHelper.SaveConfig(ConfigFile, JsonText, true);
            logger.DebugFormat("默认配置:{0}", ConfigFile);
        }

        /// <summary>
        /// 在队列中添加条款文本，如果存在则提前到最前面
        /// </summary>
        /// <param name="text"></param>
        private static void AddMessage(string text)
        {
            lock (messagesLocker)
            {
                //  创建缓存，第一次使用
                if (Messages == null)
                {
                    // Created on first use, so Messages stays null until the first AddMessage.
                    Messages = new List<string>();
                }
                //  检查缓存中是否已存在“text”
                if (Messages.Contains(text))
                {
                    //存在则删除
                    Messages.Remove(text);
                }
                //  把"text"插入到第一个位置
                Messages.Insert(0, text);
                //  检查数量是否超过最大允许个数
                if (Messages.Count() > 100)
                {
                    // Trimming starts only past 100 entries, and then keeps the newest 10. For
                    // example, the 101st insert leaves 10 items.
                    Messages = Messages.Take(10).ToList();
                }
                // Serializes the whole list on every call, so the log grows with the list size.
                logger.DebugFormat("缓存快照：{0}", JsonUtils.JsonSerializer(Messages));
            }
        }

        /// <summary>
        /// 读取滚动屏所在的端口号信息
        /// </summary>
        /// <param name="dwSetType">端口号</param>
        /// <param name="dwParams">读取端口数</param>
        /// <returns></returns>
        [DllImport(@"Lib\SmartLED\SmartDll.dll", EntryPoint = "SetConfig")]
        private static extern bool SetConfig(int dwSetType, int dwParams);

        /// <summary>
        /// 向某一卡发送字幕
        /// </summary>
        /// <param name="dwLEDNo">从1开始的序号</param>
        /// <param name="dwScreenNo">屏号</param>
        /// <param name="dwWhere">显示位置 0->显示在第一屏  1->显示在第二屏  2->显示在第三屏   3->显示在第四屏 依次类推</param>
        /// <param name="showstyle">显示形式      结构里的参数(详细参数设定见下)</param>
        /// <param name="pcString">显示内容  U盘序号为16位字符，用来标识U盘； EnAble为0或1， 1表示立即生效， 0表示ramFlash文件中的效果掉电不丢失(ramFlash内有空间限制) EndNo:内容区(多字段结构)；Line1:内容代码_标题，Line2:内容代码_内容</param>
        /// <returns></returns>
        [DllImport("Lib\\SmartLED\\SmartDll.dll", EntryPoint = "SendStrToLed")]
        private static extern int SendStrToLed(int dwLEDNo, int dwScreenNo, int dwWhere, IntPtr showstyle, byte[] pcString);

        /// <summary>
        /// 模式设置
        /// </summary>
        /// <param name="dwLEDNo"></param>
        /// <param name="dwEnable">模式选择        dwEnable为0时，写入新的实时内容；dwEnable为1时，再次更改为低优先级（掉电不丢失）； dwEnable为2时，再次更改为高优先级（掉电不丢失）；</param>
        /// <returns></returns>
        [DllImport("Lib\\SmartLED\\SmartDll.dll", EntryPoint = "SendEnAbleToLed")]
        private static extern bool SendEnAbleToLed(int dwLEDNo, int dwEnable);

        /// <summary>
        /// 发送电子仲裁条
        /// </summary>
        /// <param name="dwLEDNo">从1开始的序号</param>
        /// <param name="dwEndNo">终端序列</param>
        /// <param name="dwWhere">显示位置 0->显示在第一屏  1->显示在第二屏  2->显示在第三屏   3->显示在第四屏 依次类推</param>
        /// <returns></returns>
        [DllImport("Lib\\SmartLED\\SmartDll.dll", EntryPoint = "SendEndToLed")]
        private static extern int SendEndToLed(int dwLEDNo, int dwEndNo, int dwWhere);
        #endregion



        /// <summary>
        /// 向广告屏发送文本，支持发送综合核算条款，需要将最新条款放在最上方先发送
        /// </summary>
        /// <param name="port"></param>
        /// <param name="card"></param>
        /// <param name="text"></param>
        /// <param name="isZH"></param>
        /// <param name="ramFlash"></param>
        public static void SendText(int port, int card, string text, bool isZH = false, int ramFlash = 0)
        {
            // isZH sends go through the Messages list and use ZongHeStyle. Other sends show only
            // this text with WindowStyle.
            bool cached = false;
            try
            {
                logger.DebugFormat("SMARTLED:port:{0},card:{1},text:{2},isZH:{3},ramFlash{4}", port, card, text, isZH, ramFlash);
                //  正忙，并且是综合核算条款，
                if (isprocessing && isZH)
                {
                    // While a scrolling send is in progress, the text is only cached. It appears
                    // with the next isZH send instead of being dropped.
                    logger.Debug("添加至缓存");
                    //  添加至缓存
                    AddMessage(text);
                    cached = true;
                }
                else
                {
                    // The busy check above is made before taking this lock, so several calls can
                    // still wait here in turn.
                    lock (locker)
                    {
                        if (isZH)
                        {
                            //   标记为正忙
                            isprocessing = true;
                        }
                        logger.Debug("SetConfig");
                        // The port is set again before every send, because one process may drive
                        // cards on different ports.
                        SetConfig(1, port);
                        //  默认使用窗口样式
                        SmartLEDStyle showstyle = config.WindowStyle;
                        List<char> listChars = new List<char>();
                        listChars.Insert(0, '\u0002');
                        if (isZH)
                        {
                            showstyle = config.ZongHeStyle;
                            AddMessage(text);
                            List<string> texts;
                            lock (messagesLocker)
                            {
                                texts = Messages.Take(config.ZongHeNums).ToList();
                            }
                            foreach (var item in texts)
                            {
                                listChars.AddRange(item.ToArray());
                                // IndexOf finds the first match. This test marks the last line
                                // only because AddMessage keeps the entries unique.
                                if (texts.Count() - 1 != texts.IndexOf(item))
                                {
                                    listChars.Add('\n');
                                }
                            }
                        }
                        else
                        {
                            listChars.AddRange(text.ToArray());
                        }
                        // SendStrToLed takes the style as a pointer, so the struct is copied into
                        // unmanaged memory that must be freed after the send.
                        var dest = Marshal.AllocHGlobal(Marshal.SizeOf(showstyle));
                        Marshal.StructureToPtr(showstyle, dest, false);//将数据封送到已分配的内存中，发送数据
                        // Per the SendEnAbleToLed notes, mode 0 before the send writes real-time
                        // content. Mode 1 after it switches to low priority, which survives power
                        // loss.
                        SendEnAbleToLed(card, 0);//发送LED使能
                        logger.DebugFormat("发送文字到硬件设备：card：{0}，ramFlash：{1}，style:{2},text:{3}", card, ramFlash, JsonUtils.JsonSerializer(showstyle), string.Join("", listChars));
                        // Screen number is fixed at 1, and ramFlash is passed as the display
                        // position. Encoding.Default is the machine's ANSI code page, so the bytes
                        // depend on the system locale. The DLL reads a 0-terminated string.
                        int result = SendStrToLed(card, 1, ramFlash, dest, Encoding.Default.GetBytes(string.Join("", listChars) + "\0"));
                        SendEnAbleToLed(card, 1);
                        logger.DebugFormat("发送结果：{0}", result);
                        Console.WriteLine(result);
                        //  释放指针
                        Marshal.FreeHGlobal(dest);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // Runs after an exception too, so a failed scrolling send does not leave the busy
                // flag set; a call that only cached its text leaves the running send's flag alone.
                if (isZH && !cached)
                {
                    //   解除忙
                    isprocessing = false;
                }
            }
        }
    }
}
