/*
 * Prints queue tickets, moves a kiosk between pages, and checks a customer's ID card against a
 * camera face through a remote service. Validate stores its outcome in LastValidationMessage and,
 * on a pass, in a ticket_verify record and DefaultPhone. MakeTicketDoc later reads DefaultPhone
 * and IDCard when it builds the ticket, and WriteBack reads the record's COMPARECODE, so
 * validation should come before printing and write-back. StepManager fires OnStepChanged whenever
 * CurrentSteps is assigned and hands out one cached Page per page name. Printing builds its list
 * of lines inside each PrintPage event, so configuration and waiting counts are read at print
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using TorroTro;
using TorroTro.Common.Exceptions;
using TorroTro.Model;
using TorroTro.Request;
using TorroTro.Response;
using Emgu.CV;
using log4net;
using QueuingSystemSDK;
using System.Drawing;

namespace TicketClient.WPF
{
    /// <summary>
    /// 打印取号小票
    /// </summary>
    public class PrintManager
    {
        private static ILog logger = LogManager.GetLogger(typeof(PrintManager));
        /// <summary>
        /// 取号时需要备注的信息
        /// </summary>
        public static string Memo;
        /// <summary>
        /// 选择的打印机
        /// </summary>
        public static string SelectedPrinter;
        /// <summary>
        /// Stays null until LoadPrinters runs. After that the same list instance is cleared and
        /// refilled, so a reference a caller kept from an earlier call sees the refreshed names.
        /// </summary>
        public static List<string> Printers = null;

        /// <summary>
        /// 载入可用的打印机
        /// </summary>
        /// <returns></returns>
        public static List<string> LoadPrinters()
        {
            // The first call creates the list. Later calls clear it, so loading again does not
            // duplicate printer names.
            if (PrintManager.Printers == null)
            {
                PrintManager.Printers = new List<string>();
            }
            else
            {
                PrintManager.Printers.Clear();
            }
            System.Drawing.Printing.PrinterSettings.StringCollection pts = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
            if (pts != null)
            {
                foreach (string p in pts)
                {
                    PrintManager.Printers.Add(p);
                }
            }
            // Returns the shared static list itself, so later calls change what earlier callers
            // hold.
            return Printers;
        }

        #region 打印功能
        /// <summary>
        /// 打印指定的序列
        /// </summary>
        /// <param name="t"></param>
        public static Boolean Print(ticket t)
        {
            // Stays true unless the catch below runs.
            Boolean ret = true;
            try
            {
                System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
                //使用标准的打印输出格式
                pd.PrintController = new System.Drawing.Printing.StandardPrintController();
                //设置边距
                pd.DefaultPageSettings.Margins.Top = 0;
                pd.DefaultPageSettings.Margins.Left = 0;
                //选择安装的打印机
                if (!string.IsNullOrEmpty(SelectedPrinter))
                {
                    // With no printer selected, PrinterSettings keeps the system default printer.
                    pd.PrinterSettings.PrinterName = SelectedPrinter;
                }
                // The handler captures the ticket, so OnPrintPage rebuilds the ticket's lines each
                // time the event fires.
                pd.PrintPage += delegate(object s, System.Drawing.Printing.PrintPageEventArgs arg)
                {
                    OnPrintPage(s, arg, t);
                };
                //判断是否已安装此打印机
                if (pd.PrinterSettings.IsValid)
                {
                    pd.Print();
                }
                else
                {
                    // Thrown inside the try, so it reaches the catch below. The message shows an
                    // empty name when the default printer was the invalid one.
                    throw new Exception("打印机(" + SelectedPrinter + ")无效");
                }
            }
            catch (Exception ex)
            {
                // Any failure, from an invalid printer or from the page handler, is logged and
                // shown in a message box. The caller gets false instead of an exception.
                logger.Error(ex);
                MessageBox.Show("错误", ex.Message, true);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 将文本添加到行集合
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="text"></param>
        private static void AddToLines(List<PrintLine> lines, String text, int fontsize = 15)
        {
            // Null or empty text adds no lines.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Splits on the two characters backslash and n as stored in the configuration text,
            // not on real line breaks, and drops empty pieces. For example, the stored text
            // "Welcome\nThanks" becomes the two lines "Welcome" and "Thanks".
            string[] ts = text.Split(new String[] { "\\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string tss in ts)
            {
                // Every piece of one text gets the same font size.
                lines.Add(new PrintLine(tss, fontsize));
            }
        }
        #region ===拼合打印值=== +private static string MakeTicketDoc(ticket t)
        //============================================
        /// <summary>
        /// 拼合打印值
        /// </summary>
        /// <param name="t">票</param>
        /// <returns></returns>
        private static List<PrintLine> MakeTicketDoc(ticket t)
        {
            // The order lines are added here is the order they print, top to bottom.
            List<PrintLine> lines = new List<PrintLine>();
            // BIZ_UID must have a value, because .Value on an empty nullable throws
            // InvalidOperationException.
            business _biz = new business(t.BIZ_UID.Value);
            //头部语录
            AddToLines(lines, SystemControl.Get("PRINT_TICKET_HEAD", null), 16);
            //业务名称
            lines.Add(new PrintLine(_biz.NAME, 15));

            //尝试获取号类特定内容(目前特指手机尾号)
            String phone = ValidationManager.DefaultPhone;
            IDCard card = ValidationManager.IDCard;
            // The special text comes from the phone and ID card left by validation, and it is
            // appended to the ticket number below.
            string sp = SystemControl.TryFindSpecialText(phone, card);
            //票号
            if (t.GetTicketCate() == ticket_type.book)
            {
                // Booked tickets get the "(网)" marker between the number and the special text. For
                // example, TKT_ID "A012" with empty special text prints "A012(网)".
                lines.Add(new PrintLine(t.TKT_ID + "(网)" + sp, 25));
            }
            else
            {
                lines.Add(new PrintLine(t.TKT_ID + sp, 25));
            }
            //业务备注
            if (!String.IsNullOrEmpty(PrintManager.Memo))
            {
                // The memo goes through AddToLines, so a backslash-n in it also starts a new line.
                AddToLines(lines, PrintManager.Memo, 10);
            }
            //二维码(取值序列/结果输出)
            if (SystemControl.Get("PRINT_TICKET_QR_ON", "0") == "1")
            {
                // Any failure while building the QR code is swallowed. The ticket then prints
                // without the image.
                try
                {
                    string code = SystemControl.Get("PRINT_TICKET_QR_URL", null);
                    if (!string.IsNullOrEmpty(code))
                    {
                        // Ticket and system placeholders are filled in before the text is encoded.
                        code = AnalyzeConfig(code, t);
                        System.Drawing.Image image = ResourceHelper.QRCodeEncode(code);
                        if (image != null)
                        {
                            lines.Add(new PrintLine(image, 90));
                        }
                    }
                }
                catch (Exception) { }
            }
            //尾部语录
            AddToLines(lines, SystemControl.Get("PRINT_TICKET_FOOT", null), 15);
            //等候人数
            lines.Add(new PrintLine("本业务有" + t.CountByStatus(ticket_status.waiting, _biz) + "人正在等候", 15));
            //取票时间
            try
            {
                // Date and time each default to empty, so a missing value prints as a blank
                // instead of failing.
                String SDate = String.Empty;
                if (t.TKT_DATE.HasValue)
                {
                    SDate = t.TKT_DATE.Value.ToString("yyyy-MM-dd");
                }
                string STime = string.Empty;
                if (t.TKT_TIME != null)
                {
                    STime = t.TKT_TIME;
                }
                lines.Add(new PrintLine(String.Format("取号时间 {0} {1}", SDate, STime), 10));
            }
            catch (Exception)
            {
            }
            //额外广告
            List<string> keys = new List<string>();
            // These four keys are read in fixed order. A missing or empty value adds no line.
            keys.Add("PRINT_TICKET_EXTRA");
            keys.Add("PRINT_TICKET_EXTRA1");
            keys.Add("PRINT_TICKET_EXTRA2");
            keys.Add("PRINT_TICKET_EXTRA3");
            foreach (string key in keys)
            {
                AddToLines(lines, SystemControl.Get(key, null), 10);
            }
            //返回数据
            return lines;
        }
        #endregion

        /// <summary>
        /// 页输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ev"></param>
        /// <param name="_ticket"></param>
        private static void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev, ticket _ticket)
        {
            // PageBounds is measured in hundredths of an inch. Dividing by 400 gives the scale for
            // every line. For example, a width of 300 gives 0.75, so a 15-point line is drawn at
            // 11.25 points.
            float pageWidth = ev.PageBounds.Width;
            // All margins are zeroed on the page being printed, so text and images start at the
            // page's top-left edge.
            ev.PageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
            float size = pageWidth / 400;
            // fix is the running vertical offset where the next line is drawn.
            float fix = 0f;
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            format.Alignment = System.Drawing.StringAlignment.Center;
            format.LineAlignment = System.Drawing.StringAlignment.Center;
            // Horizontal centre of the page, used to centre images.
            float mid = ev.PageBounds.Width / 2;
            // Built fresh on every page event, so the font scaling below does not build up across
            // prints.
            List<PrintLine> lines = MakeTicketDoc(_ticket);
            foreach (PrintLine line in lines)
            {
                line.fontsize = line.fontsize * size;
                float height = 20f;
                if (lines.IndexOf(line) == 0)
                {
                    height = 0;
                }
                if (line.type == PrintLineType.Text)
                {
                    //计算文本高度
                    System.Drawing.Font font = new System.Drawing.Font("Arial", line.fontsize);
                    // The measure uses the full page width as the layout width, so a long text
                    // that wraps returns the height of all its wrapped rows.
                    height = ev.Graphics.MeasureString(line.text, font, ev.PageBounds.Width, format).Height;
                    System.Drawing.RectangleF rectF = new System.Drawing.RectangleF();
                    rectF.Location = new System.Drawing.PointF(0, fix);
                    // The height is cut down to a whole number for the drawing rectangle, and the
                    // full float height still advances fix.
                    rectF.Size = new System.Drawing.Size(ev.PageBounds.Width, (Int32)height);
                    //绘制文本
                    ev.Graphics.DrawString(line.text, font, System.Drawing.Brushes.Black, rectF, format);
                    fix += height;
                }
                else
                {
                    //图片的大小处理
                    float size0 = Convert.ToInt32(SystemControl.Get("PRINT_TICKET_QRCODE_SIZE", "84"));
                    // The scale is raised to at least 1, so images never shrink below the
                    // configured size, while text can. For example, a scale of 0.75 becomes 1
                    // here. The size config just above is parsed with Convert.ToInt32, so a
                    // non-numeric value throws inside the page handler.
                    float sizeX = (size < 1 ? 1 : size);
                    // For example, the default size 84 times 1 gives a width of 84.
                    line.width = size0 * sizeX; //修正后的大小
                    double _width = line.width;
                    // The image height cancels out, leaving sizeX * size0, the same as the width.
                    // The image is therefore always drawn square, for example 84 by 84.
                    double _height = line.image.Height * sizeX * (size0 / line.image.Height);
                    // Moves the image half its width left of the centre line, so it is centred
                    // horizontally.
                    double _left = mid - _width / 2;
                    ev.Graphics.DrawImage(line.image, (float)_left, fix, (float)_width, (float)_height);
                    fix += (float)_height;
                }
            }
        }
        #endregion

        #region 分析配置语法
        /// <summary>
        /// 分析配置语法
        /// </summary>
        /// <param name="text"></param>
        /// <param name="t"></param>
        private static string AnalyzeConfig(string text, ticket t)
        {
            // Null or empty text is returned unchanged.
            string name = text;
            if (!string.IsNullOrEmpty(name))
            {
                //原生变量
                if (t != null)
                {
                    // Each public property of the ticket becomes the placeholder {NAME} with the
                    // name upper-cased, for example {TKT_ID}. String.Replace is case-sensitive, so
                    // placeholders must be written in upper case.
                    foreach (System.Reflection.PropertyInfo p in t.GetType().GetProperties())
                    {
                        string key = string.Format("{0}{1}{2}", "{", p.Name.ToUpper(), "}");
                        // Date values print as yyyy-MM-dd. Everything else goes through
                        // Convert.ToString, which turns null into an empty string.
                        if ((t.GetValue(p.Name) as DateTime?) != null)
                        {
                            DateTime? _value = t.GetValue(p.Name) as DateTime?;
                            name = name.Replace(key, _value.Value.ToString("yyyy-MM-dd"));
                        }
                        else
                        {
                            name = name.Replace(key, Convert.ToString(t.GetValue(p.Name)));
                        }
                    }
                }
                //额外SQL变量查询
                List<system> fs = system.GetList("");
                // System rows are applied after the ticket properties. When a KEY matches a
                // property placeholder, the ticket value has already replaced it.
                foreach (system f in fs)
                {
                    string key = string.Format("{0}{1}{2}", "{", f.KEY, "}");
                    name = name.Replace(key, f.VALUE);
                }
            }
            return name;
        }
        #endregion
    }

    /// <summary>
    /// 动作-步骤的时间控制
    /// </summary>
    public class TimeRange
    {
        /// <summary>
        /// Today's date plus a configured clock time. Config keeps the whole raw setting the range
        /// was parsed from.
        /// </summary>
        public DateTime TimeStart;
        public DateTime TimeEnd;
        public string Config;
    }

    /// <summary>
    /// 步骤管理器，负责管理Page的切换
    /// </summary>
    public class StepManager
    {
        /// <summary>
        /// Replaced wholesale by ResetAvailableTime, and stays null until a non-empty setting has
        /// been parsed.
        /// </summary>
        public static List<TimeRange> AvailableTime;
        /// <summary>
        /// Holds one instance per page name for the life of the process.
        /// </summary>
        private static Dictionary<string, Page> PageCache = new Dictionary<string, Page>();
        /// <summary>
        /// Created once and appended to on every init call.
        /// </summary>
        public static List<ActionInfo> Actions;
        public static List<StepsInfo> Steps;
        public static MainViewModel Model = null;
        /// <summary>
        /// 当前动作
        /// </summary>
        public static ActionInfo CurrentAction { get; set; }
        /// <summary>
        /// Raised with the new StepsInfo as the sender, which may be null.
        /// </summary>
        public static EventHandler OnStepChanged;

        /// <summary>
        /// 依据当前的时间戳检查功能是否可用
        /// </summary>
        public static bool CheckAvailable()
        {
            bool bret = false;
            // Server time is taken first. The ranges below carry the local date.
            DateTime dt = DbHelperSQL.GetServerTime(true);
            try
            {
                // A parse or database failure means unavailable. An empty setting leaves
                // AvailableTime as it was from an earlier call.
                ResetAvailableTime(SystemControl.GetFromDB("TICKET_ENABLED_TIME", null));
            }
            catch (Exception) { return false; }
            // Nothing configured: unavailable at all times.
            if (AvailableTime == null)
            {
                return false;
            }
            if (AvailableTime.Count > 0)
            {
                // Rebuilds the ranges from the raw text kept in Config, stamped with the current
                // date. This way, ranges kept from an earlier call still compare against today.
                ResetAvailableTime(AvailableTime.First().Config);
            }
            foreach (TimeRange t in AvailableTime)
            {
                // Both bounds are inclusive. With "08:30-12:00|13:30-17:00", 12:00 is available
                // and 12:01 is not. A range whose end is earlier than its start never matches.
                if (dt >= t.TimeStart && dt <= t.TimeEnd)
                {
                    bret = true;
                    break;
                }
            }
            return bret;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="steps"></param>
        /// <param name="model"></param>
        public static void init(List<ActionInfo> actions, List<StepsInfo> steps, MainViewModel model)
        {
            // Actions grows across calls, while Steps and Model are replaced.
            if (Actions == null)
            {
                Actions = new List<ActionInfo>();
            }
            foreach (ActionInfo _action in actions)
            {
                Actions.Add(_action);
            }
            Steps = steps;
            Model = model;
        }

        public static void ResetAvailableTime(string time_configs)
        {
            if (!string.IsNullOrEmpty(time_configs))
            {
                // Ranges are separated by '|' and written as start-end. A piece without '-' throws
                // IndexOutOfRangeException, and a bad time throws FormatException. CheckAvailable
                // catches both.
                string[] sets = time_configs.Split("|".ToCharArray());
                // The new list is assigned before parsing. If a later piece throws, AvailableTime
                // keeps only the ranges parsed so far.
                AvailableTime = new List<TimeRange>();
                foreach (string s in sets)
                {
                    TimeRange t = new TimeRange();
                    // The short date string and the concatenated text are both read with the
                    // current culture.
                    string date = DateTime.Now.ToShortDateString();
                    t.TimeStart = Convert.ToDateTime(date + " " + s.Split("-".ToCharArray())[0]);
                    t.TimeEnd = Convert.ToDateTime(date + " " + s.Split("-".ToCharArray())[1]);
                    t.Config = time_configs;
                    AvailableTime.Add(t);
                }
            }
        }

        /// <summary>
        /// 切换当前动作
        /// </summary>
        /// <param name="mode"></param>
        public static void SwitchAction(ActionMode mode)
        {
            // Null when no action has this mode. Only Default changes the step; other modes leave
            // CurrentSteps as it is.
            CurrentAction = Actions.Where(o => o.Mode == mode).FirstOrDefault();
            switch (mode)
            {
                case ActionMode.Default:
                    // Goes through the CurrentSteps setter, so OnStepChanged fires even if the
                    // step is already card reading.
                    CurrentSteps = Steps.Where(o => o.Mode == StepsMode.CardReading).FirstOrDefault();
                    break;
            }
        }

        /// <summary>
        /// 切换当前步骤
        /// </summary>
        /// <param name="mode"></param>
        public static void SwitchStep(StepsMode mode)
        {
            // Asking for the step already shown returns without raising OnStepChanged.
            if (CurrentSteps != null && CurrentSteps.Mode == mode)
            {
                return;
            }
            // Null when no step has this mode, and the event still fires, with null.
            CurrentSteps = Steps.Where(o => o.Mode == mode).FirstOrDefault();
        }

        //当前步骤
        private static StepsInfo _CurrentSteps;
        public static StepsInfo CurrentSteps
        {
            get { return _CurrentSteps; }
            set
            {
                _CurrentSteps = value;
                if (OnStepChanged != null)
                {
                    OnStepChanged(value, new EventArgs());
                }
            }
        }

        /// <summary>
        /// 获取当前页窗口
        /// </summary>
        public static Page GetCurrentPage()
        {
            // CurrentSteps must be set first, or this throws NullReferenceException.
            return GetNamedPage(CurrentSteps.PageName);
        }

        //获取指定名称的页
        public static Page GetNamedPage(string pagename)
        {
            // Pages are created once per name. A name outside these five leaves page null, so the
            // DataContext line throws NullReferenceException and nothing is cached.
            if (!PageCache.ContainsKey(pagename))
            {
                object page = null;
                switch (pagename)
                {
                    case "PageRealName":
                        {
                            page = new PageRealName();
                            break;
                        }
                    case "PageBiz":
                        {
                            page = new PageBiz();
                            break;
                        }
                    case "PageIDCard":
                        {
                            page = new PageIDCard();
                            break;
                        }
                    case "PageWait":
                        {
                            page = new PageWait();
                            break;
                        }
                    case "PageAction":
                        {
                            page = new PageAction();
                            break;
                        }
                }
                Page p = page as Page;
                p.DataContext = Model;
                PageCache.Add(pagename, p);
            }
            Page r = PageCache[pagename];
            // Set on every fetch, so a cached page picks up the Model that init most recently
            // stored.
            r.DataContext = Model;
            return r;
        }
        public static MainForm MainForm = null;
    }

    /// <summary>
    /// ErrorCode 0 means the comparison passed. This file also sets 100 (no face or no card), 101
    /// (no ID number), 103 (empty reply), 106 (rejected or business error), 88 and 99 (exceptions).
    /// </summary>
    public class ValidationMessage
    {
        public int ErrorCode;
        public string ErrorMessage;
        private static ILog logger = LogManager.GetLogger(typeof(ValidationMessage));
        public ValidationMessage(int code, string message)
        {
            this.ErrorCode = code;
            this.ErrorMessage = message;

        }
    }
    /// <summary>
    /// 验证管理器
    /// </summary>
    public class ValidationManager
    {
        private static ILog logger = LogManager.GetLogger(typeof(ValidationManager));
        public static object Lock = new object();
        public static ticket TicketExchange { get; set; }
        public static ticket_verify TicketVerify { get; set; }
        public static IDCard IDCard { get; set; }
        public static string DefaultPhone { get; set; }
        public static int ErrorCount { get; set; }
        public static int MaxCompareTimes { get; set; }
        public static bool IsSelectingActions = false;
        /// <summary>
        /// Clears only the validation state. IDCard, DefaultPhone and TicketVerify are kept.
        /// </summary>
        public static void Reset()
        {
            ErrorCount = 0;
            IsValidating = false;
            LastValidationMessage = null;
        }

        /// <summary>
        /// 用户是VIP么
        /// </summary>
        public static Boolean IsVip
        {
            get
            {
                if (TicketVerify == null)
                {
                    return false;
                }
                // Only the exact value "Y" counts as VIP. With no verification record the answer
                // is false.
                return TicketVerify.IsVip == "Y" ? true : false;
            }
        }

        public static void SetIdCard(IDCard card)
        {
            IDCard = card;
        }

        /// <summary>
        /// 上一次的验证值
        /// </summary>
        public static ValidationMessage LastValidationMessage { get; set; }
        public static bool IsValidating = false;

        /// <summary>
        /// Records its outcome in LastValidationMessage instead of returning it. The callback runs
        /// only after the remote comparison has been attempted.
        /// </summary>
        public static void Validate(DetectedFace faces, Action callback = null)
        {
            // A call that arrives while another is running returns at once, without a result or a
            // callback.
            if (IsValidating) { return; }//同步等待上次验证的结果
            IsValidating = true;
            try
            {
                // Once a pass is recorded, later calls do nothing until Reset clears it for the
                // next customer.
                if (LastValidationMessage != null && LastValidationMessage.ErrorCode == 0)
                {
                    return;//本次验证已通过
                }
                // The early returns here and below skip the callback. The finally block still
                // clears IsValidating.
                if (faces == null)
                {
                    LastValidationMessage = new ValidationMessage(100, "没有检测到人脸");
                    return;
                }
                if (IDCard == null)
                {
                    LastValidationMessage = new ValidationMessage(100, "没有身份信息");
                    return;
                }
                IDCard card = ValidationManager.IDCard;
                //下面开始实施报文验证
                SmzRxsfzBdResponse res = new SmzRxsfzBdResponse();
                //身份证件号码与头像是否齐全
                if (SystemControl.Get("REALNAMECHECK_SKIP", "0") == "0" && card.Head != null && faces.BestFace == null)
                {
                    //验证用户是否提供了头像,跳过时忽略人脸
                    LastValidationMessage = new ValidationMessage(100, "没有检测到人脸");
                    // Reached only when REALNAMECHECK_SKIP is "0", the card carries a photo and no
                    // best face was found. With the skip flag set, the request is sent with
                    // whatever BestFace holds.
                    return;
                }


                if (String.IsNullOrEmpty(card.Code))
                {
                    LastValidationMessage = new ValidationMessage(101, "没有输入身份证号码");
                    return;
                }
                // The service address comes from configuration on every call.
                BaishuiModel rn = new BaishuiModel(SystemControl.Get("REALNAME_CHECK_API", null));

                SmzRxsfzBdRequest request = new SmzRxsfzBdRequest();
                request.xm = card.Name;
                request.sfzhm = card.Code;
                // "男" maps to "1". Any other value, including empty, maps to "2".
                request.xb = card.Gender == "男" ? "1" : "2";
                request.mz = card.Nation;
                request.csrq = card.BirthDay;
                request.zz = card.Address;
                request.qfjg = card.Agency;
                request.yxq_q = card.ExpireStart;
                request.yxq_z = card.ExpireEnd;
                request.sfzzmPic = TicketClient.Driver.IDCardHelper.GetPicture(card.Head);
                request.headPic = TicketClient.Driver.IDCardHelper.GetPicture(faces.BestFace);
                request.sjlyDm = "1";
                try
                {
                    //比对
                    logger.InfoFormat("[比对]:{0}", ErrorCount);
                    Console.WriteLine("[比对]:" + ErrorCount);
                    res = rn.SmzRxsfzBd(request);
                    // If the camera was cancelled during the call, the reply is dropped:
                    // LastValidationMessage is left unchanged and no callback runs.
                    if (CameraManager.IsCameraCanceled)
                    {
                        return;
                    }
                    if (res != null)
                    {
                        if (res.result != null)
                        {
                            logger.InfoFormat("[结果]:code={0} bdjg={1} mess={2}", res.result.code, res.result.bdjg, res.result.mess);
                            Console.WriteLine("res.result.code:" + res.result.code);
                            Console.WriteLine("res.result.bdjg:" + res.result.bdjg);
                            Console.WriteLine("res.result.mess:" + res.result.mess);
                            // Only "1" counts as a pass. Otherwise the service's own message is
                            // used when it has one.
                            if (res.result.bdjg == "1")
                            {
                                logger.DebugFormat("[validate]:DefaultPhone={0} res.result.nj={1}" ,DefaultPhone, res.result.nj);
                                //将验证信息放到LastValidation中
                                TicketVerify = new ticket_verify();
                                TicketVerify.CODE = card.Code;
                                TicketVerify.NAME = card.Name;
                                TicketVerify.COMPARECODE = res.result.rxsfzBdxh;
                                TicketVerify.COMPAREVALUE = res.result.xsbl;
                                TicketVerify.IsVip = res.result.isVip;
                                TicketVerify.DATE = DbHelperSQL.GetServerTime(false);
                                TicketVerify.PHONE = DefaultPhone;
                                // A phone number returned by the service replaces DefaultPhone.
                                // This changes the special text MakeTicketDoc prints on the next
                                // ticket.
                                if (!string.IsNullOrWhiteSpace(res.result.nj))
                                {
                                    DefaultPhone = res.result.nj;
                                    TicketVerify.PHONE = res.result.nj;
                                }
                                // The value returned by Add becomes the record's UID.
                                TicketVerify.UID = TicketVerify.Add();
                                logger.DebugFormat("[validate]:DefaultPhone={0} TicketVerify={1}", DefaultPhone, JsonUtils.JsonSerializer(TicketVerify));
                                // Code 0 makes later Validate calls return early until Reset
                                // clears it.
                                LastValidationMessage = new ValidationMessage(0, "比对通过");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(res.result.mess))
                                {
                                    LastValidationMessage = new ValidationMessage(106, res.result.mess);
                                }
                                else
                                {
                                    LastValidationMessage = new ValidationMessage(106, "比对验证未通过");
                                }
                            }
                        }
                        else
                        {
                            // A reply without a result is treated the same as no reply.
                            LastValidationMessage = new ValidationMessage(103, "通信接口无数据返回，请联系管理员");
                        }
                    }
                    else
                    {
                        LastValidationMessage = new ValidationMessage(103, "通信接口无数据返回，请联系管理员");
                    }
                }
                catch (BizException bex)
                {
                    logger.Error(bex);
                    Console.WriteLine("BizException:" + bex.Message);
                    LastValidationMessage = new ValidationMessage(106, String.IsNullOrEmpty(bex.Message) ? "比对验证过程出错，请联系管理员" : bex.Message);
                    // Source "88" only changes the code. The message set above stays.
                    if (bex.Source == "88")
                    {
                        LastValidationMessage.ErrorCode = 88;
                    }
                }
                catch (AggregateException)
                {
                    // AggregateException gets a fixed retry message. Other exceptions below pass
                    // their own message through.
                    LastValidationMessage = new ValidationMessage(99, "系统异常，请重试");
                }
                catch (Exception ex1)
                {
                    logger.Error(ex1);
                    LastValidationMessage = new ValidationMessage(99, ex1.Message);
                }
                // A cancel after the comparison also suppresses the callback.
                if (callback != null)
                {
                    if (CameraManager.IsCameraCanceled)
                    {
                        return;
                    }
                    callback();
                }
            }
            catch (Exception)
            { }
            finally
            {
                // Runs on every path, including early returns and exceptions swallowed by the
                // outer catch, so the next call is never blocked.
                IsValidating = false;
            }
        }//Validation()

        /// <summary>
        /// 回写取号对象
        /// </summary>
        /// <param name="t"></param>
        public static void WriteBack(ticket t)
        {
            // Needs the TicketVerify left by a passing Validate. Without it, the
            // NullReferenceException and any service error are only logged.
            try
            {
                BaishuiModel rn = new BaishuiModel(SystemControl.Get("REALNAME_CHECK_API", null));
                SmzJhxtHzqhhmRequest request = new SmzJhxtHzqhhmRequest();
                request.qhhm = t.TKT_ID;
                request.rxsfzBdxh = TicketVerify.COMPARECODE;
                rn.SmzJhxtHzqhhm(request);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // Cleared whether or not the report succeeded, so IsVip reads false afterwards and
                // one record is written back at most once.
                TicketVerify = null;
            }
        }

    }

}
