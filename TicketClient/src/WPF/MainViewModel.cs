/*
 * Drives the ticket kiosk as a step machine kept in StepManager: commands switch steps, each step
 * change shows its page on the UI thread, and the current visitor's card, phone and comparison
 * result live in ValidationManager. A normal visit runs from start through action choice, ID card
 * reading, face comparison on a worker task, optional phone entry and business choice to printing.
 * An exchange turns a booking code into its stored ticket. In ZhaJi mode, chosen when a local IPv4
 * address is listed in ZHAJI_IP, a passed comparison leads to a temperature check that can call
 * SwitchHelper.Tick.
 */
using log4net;
using QueuingSystemSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using TicketClient.Switch;
using TicketClient.Temperature;

namespace TicketClient.WPF
{
    /// <summary>
    /// 取号端的流程：等候 → 选择动作 → 读身份证 → 实名比对 → 手机号 → 选择业务 → 出票；
    /// 换领：预约码 → 预约票；闸机模式：读身份证 → 实名比对 → 测体温 → 开闸
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private static ILog logger = LogManager.GetLogger(typeof(MainViewModel));
        /// <summary>
        /// Main window. It must be set before dialogs, ShowPage or UpdateIsLandscape run, because
        /// they dereference it.
        /// </summary>
        public MainForm parent;
        public System.Timers.Timer StatusWatcher;
        public WorkModes WorkMode { get; set; }
        private FaceHelper faceHelper = new FaceHelper();
        /// <summary>
        /// One page instance is reused for every ZhaJi waiting step, and its DataContext is set to
        /// this view model each time it is shown.
        /// </summary>
        private PageWaitForZhaji zhajiPage = new PageWaitForZhaji();
        /// <summary>
        /// The TempHelper event writes these two fields and CheckTemperature reads them. MinValue
        /// means no reading yet, so any check start time is later than it.
        /// </summary>
        private float? temperature;
        private DateTime temperatureTime = DateTime.MinValue;

        public bool IsLandscape
        {
            get { return GetValue(() => IsLandscape); }
            set { SetValue(() => IsLandscape, value); }
        }

        public bool IsExchanging
        {
            get { return GetValue(() => IsExchanging); }
            set { SetValue(() => IsExchanging, value); }
        }

        public string Message
        {
            get { return GetValue(() => Message); }
            set { SetValue(() => Message, value); }
        }

        public string FootText
        {
            get { return GetValue(() => FootText); }
            set { SetValue(() => FootText, value); }
        }

        public List<ActionInfo> ActionList
        {
            get { return GetValue(() => ActionList); }
            set { SetValue(() => ActionList, value); }
        }

        public List<business> BizList
        {
            get { return GetValue(() => BizList); }
            set { SetValue(() => BizList, value); }
        }

        public ICommand BackCommand { get; private set; }
        public ICommand PageWaitLoaded { get; private set; }
        public ICommand PageRealNameLoaded { get; private set; }
        public ICommand StartCommand { get; private set; }
        public ICommand ActionCommand { get; private set; }
        public ICommand InputIdCardCommand { get; private set; }
        public ICommand BizCommand { get; private set; }
        public ICommand ExchangeCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }

        public MainViewModel()
        {
            // The mode is fixed at construction, and IsZhaJi resolves the host's addresses through
            // DNS only here.
            WorkMode = IsZhaJi() ? WorkModes.ZhaJi : WorkModes.Normal;
            FootText = SystemControl.Get("TICKET_UI_FOOT_TEXT", "");
            // REALNAME_CHECK_ERRS caps the attempts in CheckRealName, and defaults to 5.
            ValidationManager.MaxCompareTimes = SystemControl.Get("REALNAME_CHECK_ERRS", 5);

            List<ActionInfo> actions = new List<ActionInfo>();
            // The Default action is always offered. Normal appears only when REALNAME_NORMAL_BTN
            // is 1, which is off by default. Exchange appears unless REALNAME_EXCHG_BTN is set to
            // something other than 1, so it is on by default.
            actions.Add(new ActionInfo() { Mode = ActionMode.Default, Name = SystemControl.Get("TICKET_UI_BTN_DEF", "立即取号") });
            if (SystemControl.Get("REALNAME_NORMAL_BTN", "0") == "1")
            {
                actions.Add(new ActionInfo() { Mode = ActionMode.Normal, Name = SystemControl.Get("TICKET_UI_BTN_NOR", "普通取号") });
            }
            if (SystemControl.Get("REALNAME_EXCHG_BTN", "1") == "1")
            {
                actions.Add(new ActionInfo() { Mode = ActionMode.Exchange, Name = SystemControl.Get("TICKET_UI_BTN_EXG", "在线取号换领") });
            }
            ActionList = actions;
            // Exchangeing shares PageAction with SelectAction. IsExchanging, set in ShowPage, is
            // what tells the two apart.
            List<StepsInfo> steps = new List<StepsInfo>();
            steps.Add(new StepsInfo() { Mode = StepsMode.Waiting, PageName = "PageWait" });
            steps.Add(new StepsInfo() { Mode = StepsMode.SelectAction, PageName = "PageAction" });
            steps.Add(new StepsInfo() { Mode = StepsMode.CardReading, PageName = "PageIDCard" });
            steps.Add(new StepsInfo() { Mode = StepsMode.Checking, PageName = "PageRealName" });
            steps.Add(new StepsInfo() { Mode = StepsMode.TicketMaking, PageName = "PageBiz" });
            steps.Add(new StepsInfo() { Mode = StepsMode.Exchangeing, PageName = "PageAction" });
            StepManager.init(actions, steps, this);
            // OnUI runs ShowPage on the dispatcher, so the page switch works whichever thread
            // changes the step.
            StepManager.OnStepChanged += (s, e) => OnUI(ShowPage);
            // A completed card read, or a typed number passed through TriggerProcessCompleted,
            // stores the card and moves to Checking.
            IDCardManager.OnProcessCompleted += IDCardManager_OnProcessCompleted;

            BackCommand = new RelayCommand(o => Back());
            PageWaitLoaded = new RelayCommand(o => StepManager.SwitchStep(StepsMode.Waiting));
            PageRealNameLoaded = new RelayCommand(o => RealNameLoaded());
            StartCommand = new RelayCommand(o => Start());
            ActionCommand = new RelayCommand(o => SelectAction(o as ActionInfo));
            InputIdCardCommand = new RelayCommand(o => InputIdCard());
            BizCommand = new RelayCommand(o => MakeTicket(o as business));
            ExchangeCommand = new RelayCommand(o => Exchange(o as string));
            ExitCommand = new RelayCommand(o => Exit());

            if (WorkMode == WorkModes.ZhaJi)
            {
                // The handler only records the latest reading and its time; CheckTemperature polls
                // these fields.
                TempHelper.OnTemperatureUpdated += (val) =>
                {
                    temperature = val;
                    temperatureTime = DateTime.Now;
                };
                TempHelper.Start();
            }
        }

        /// <summary>
        /// 本机 IPv4 地址在 ZHAJI_IP（竖线分隔）中时工作为闸机模式
        /// </summary>
        private static bool IsZhaJi()
        {
            // Only IPv4 addresses are compared, as their dotted text, against the entries. The
            // default empty setting splits into one empty entry that no address matches, so the
            // mode stays Normal.
            string[] ips = SystemControl.Get("ZHAJI_IP", "").Split('|');
            return Dns.GetHostAddresses(Dns.GetHostName())
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                .Any(a => ips.Contains(a.ToString()));
        }

        private static void OnUI(Action action)
        {
            // Dispatcher.Invoke is synchronous. A worker thread calling OnUI therefore waits until
            // the action returns, including any modal MessageBox it shows.
            System.Windows.Application.Current.Dispatcher.Invoke(action);
        }

        public void UpdateIsLandscape()
        {
            // The window counts as landscape only when it is wider than it is tall; a square
            // window counts as portrait.
            IsLandscape = parent.ActualWidth > parent.ActualHeight;
        }

        /// <summary>
        /// 显示当前步骤的页；闸机模式的等候页为 PageWaitForZhaji
        /// </summary>
        private void ShowPage()
        {
            Page page;
            if (WorkMode == WorkModes.ZhaJi && StepManager.CurrentSteps.Mode == StepsMode.Waiting)
            {
                zhajiPage.DataContext = this;
                page = zhajiPage;
            }
            else
            {
                page = StepManager.GetCurrentPage();
            }
            IsExchanging = StepManager.CurrentSteps.Mode == StepsMode.Exchangeing;
            // The page goes into the element named Frame inside the template of
            // parent.WindowContent, which is looked up on every call.
            var frame = parent.WindowContent.Template.FindName("Frame", parent.WindowContent) as Frame;
            frame.Content = page;
        }

        /// <summary>
        /// 回到等候页，丢弃本次取号
        /// </summary>
        private void Back()
        {
            // Back does nothing before any step exists or while already waiting, so a second call
            // changes nothing.
            if (StepManager.CurrentSteps == null || StepManager.CurrentSteps.Mode == StepsMode.Waiting)
            {
                return;
            }
            // Setting the cancel flag first makes a running CheckRealName drop its result and
            // return instead of acting for a visitor who has left.
            CameraManager.IsCameraCanceled = true;
            IDCardManager.Stop();
            ValidationManager.SetIdCard(null);
            Message = string.Empty;
            StepManager.SwitchStep(StepsMode.Waiting);
        }

        /// <summary>
        /// 新的办税人：清空上一位的证件、手机号与比对结果
        /// </summary>
        private void NewCustomer()
        {
            // IsCameraCanceled is cleared here because Back leaves it set, and CheckRealName would
            // otherwise stop at once.
            ValidationManager.Reset();
            ValidationManager.SetIdCard(null);
            ValidationManager.DefaultPhone = null;
            ValidationManager.TicketVerify = null;
            CameraManager.IsCameraCanceled = false;
            Message = string.Empty;
        }

        private void Start()
        {
            // When CheckAvailable is false, the visitor sees TICKET_ENABLED_MSG and stays on the
            // waiting page.
            if (!StepManager.CheckAvailable())
            {
                MessageBox.Show("提示", SystemControl.Get("TICKET_ENABLED_MSG", "未到取号时间或已过取号时间"), true);
                return;
            }
            NewCustomer();
            StepManager.SwitchStep(StepsMode.SelectAction);
        }

        private void SelectAction(ActionInfo action)
        {
            // The choice is recorded first, because RealNamePassed later reads CurrentAction to
            // send exchange visitors to the exchange step.
            StepManager.SwitchAction(action.Mode);
            switch (action.Mode)
            {
                case ActionMode.Default:
                    // Default starts card reading; the move to Checking happens when the read
                    // completes.
                    IDCardManager.Start();
                    break;
                case ActionMode.Normal:
                    // Normal skips the ID card and the comparison entirely.
                    if (AskPhone())
                    {
                        ShowBizList();
                    }
                    break;
                case ActionMode.Exchange:
                    // With REALNAME_CHECK_EXCHG set to 1, exchanges pass through card reading and
                    // comparison first; otherwise the exchange step opens directly.
                    if (SystemControl.Get("REALNAME_CHECK_EXCHG", "0") == "1")
                    {
                        StepManager.SwitchStep(StepsMode.CardReading);
                        IDCardManager.Start();
                    }
                    else
                    {
                        StepManager.SwitchStep(StepsMode.Exchangeing);
                    }
                    break;
            }
        }

        /// <summary>
        /// 手工输入身份证号（带校验位检查）
        /// </summary>
        private void InputIdCard()
        {
            // Reading is stopped while the keyboard is open and restarts on cancel. A confirmed
            // number takes the same path as a card read, with only Code filled in.
            IDCardManager.Stop();
            keyboardForIdCard keyboard = new keyboardForIdCard();
            keyboard.Owner = parent;
            if (keyboard.ShowDialog() == true)
            {
                IDCardManager.TriggerProcessCompleted(new IDCard() { Code = keyboard.Value });
            }
            else
            {
                IDCardManager.Start();
            }
        }

        private void IDCardManager_OnProcessCompleted(object sender, EventArgs e)
        {
            // sender carries the card, and a sender of any other type stores null.
            ValidationManager.SetIdCard(sender as IDCard);
            StepManager.SwitchStep(StepsMode.Checking);
        }

        /// <summary>
        /// 比对页（或闸机等候页）载入：已有证件时开始比对，否则开始读卡
        /// </summary>
        private void RealNameLoaded()
        {
            // An empty card slot means a fresh visitor, so state is reset before reading.
            // Otherwise comparison runs on a worker task so the UI thread stays free.
            if (ValidationManager.IDCard == null)
            {
                NewCustomer();
                IDCardManager.Start();
                return;
            }
            Task.Factory.StartNew(CheckRealName);
        }

        /// <summary>
        /// 反复取人像比对，至多 REALNAME_CHECK_ERRS 次
        /// </summary>
        private void CheckRealName()
        {
            // ErrorCount is reset for each run. For example, with MaxCompareTimes 5, failures 1 to
            // 4 each update Message and wait 1 s, and the fifth shows the message and calls Back,
            // so at most five frames are compared.
            ValidationManager.ErrorCount = 0;
            while (!CameraManager.IsCameraCanceled)
            {
                // Detect may return null when no frame is available. Validate receives it as is,
                // and the outcome is read back from LastValidationMessage.
                ValidationManager.Validate(faceHelper.Detect());
                ValidationMessage result = ValidationManager.LastValidationMessage;
                // The cancel flag is checked again after the slow validation, so a visitor who
                // pressed Back meanwhile is not advanced.
                if (CameraManager.IsCameraCanceled)
                {
                    return;
                }
                if (result != null && result.ErrorCode == 0)
                {
                    OnUI(RealNamePassed);
                    return;
                }
                // Message is set from the worker thread. A null result counts as a failure with an
                // empty message.
                Message = result == null ? string.Empty : result.ErrorMessage;
                ValidationManager.ErrorCount++;
                if (ValidationManager.ErrorCount >= ValidationManager.MaxCompareTimes)
                {
                    OnUI(() =>
                    {
                        MessageBox.Show("提示", Message, true);
                        Back();
                    });
                    return;
                }
                Thread.Sleep(1000);
            }
        }

        private void RealNamePassed()
        {
            // ZhaJi mode takes precedence over the chosen action. The temperature wait runs on a
            // task because it sleeps.
            if (WorkMode == WorkModes.ZhaJi)
            {
                Message = "比对通过，请测量体温";
                Task.Factory.StartNew(CheckTemperature);
            }
            else if (StepManager.CurrentAction != null && StepManager.CurrentAction.Mode == ActionMode.Exchange)
            {
                StepManager.SwitchStep(StepsMode.Exchangeing);
            }
            else if (AskPhone())
            {
                ShowBizList();
            }
        }

        /// <summary>
        /// BS_T_PHONE_INPUT 为 Y 时录入手机号；取消则回到首页
        /// </summary>
        private bool AskPhone()
        {
            // Any value but Y skips phone entry and counts as accepted. A cancelled keyboard calls
            // Back and returns false, so callers skip the business list.
            if (SystemControl.Get("BS_T_PHONE_INPUT", "N") != "Y")
            {
                return true;
            }
            keyboardForPhone keyboard = new keyboardForPhone();
            keyboard.Owner = parent;
            keyboard.Value = ValidationManager.DefaultPhone;
            if (keyboard.ShowDialog() == true)
            {
                ValidationManager.DefaultPhone = keyboard.Value;
                return true;
            }
            Back();
            return false;
        }

        private void ShowBizList()
        {
            BizList = business.GetList("", true);
            StepManager.SwitchStep(StepsMode.TicketMaking);
        }

        private void MakeTicket(business biz)
        {
            ticket t = TicketControl.CreateNewTicket(biz, ValidationManager.IsVip, false);
            Issue(t);
        }

        /// <summary>
        /// 打印并回写比对结果，然后回到首页
        /// </summary>
        private void Issue(ticket t)
        {
            // TicketVerify is null after a Normal visit or an unchecked exchange, because
            // NewCustomer clears it. In that case both the link to the ticket UID and the
            // write-back after printing are skipped.
            ticket_verify verify = ValidationManager.TicketVerify;
            if (verify != null)
            {
                verify.SetTicket(t.UID);
            }
            PrintManager.Print(t);
            if (verify != null)
            {
                ValidationManager.WriteBack(t);
            }
            Back();
        }

        /// <summary>
        /// 换领：当天的预约码 → ticket_book → 同步时生成的预约票（未换领）转为等候
        /// </summary>
        private void Exchange(string code)
        {
            // Either a booking without TKT_UID or a ticket whose TKT_ID stays empty after loading
            // is reported as not found.
            ticket_book tb = new ticket_book(code);
            ticket t = new ticket();
            if (tb.TKT_UID.HasValue)
            {
                t.GetModel(tb.TKT_UID.Value.ToString());
            }
            if (string.IsNullOrEmpty(t.TKT_ID))
            {
                MessageBox.Show("提示", "没有找到该预约码的预约", true);
                return;
            }
            // Only unchange tickets can be exchanged. For other statuses the text is read from
            // TICKET_EXG_ERROR_ plus the number, so status 3 reads TICKET_EXG_ERROR_3.
            if (t.STATUS != (int)ticket_status.unchange)
            {
                MessageBox.Show("提示", SystemControl.Get("TICKET_EXG_ERROR_" + t.STATUS, "该票据不能换领"), true);
                return;
            }
            // The status becomes waiting before Issue, so the ticket is already waiting when it
            // prints.
            t.UpdateStatus(ticket_status.waiting);
            Issue(t);
        }

        /// <summary>
        /// 闸机：比对通过后 10 秒内测得的体温低于 ZHAJI_WENDU 时开闸
        /// </summary>
        private void CheckTemperature()
        {
            // Only a reading newer than the start of the check counts, so an earlier visitor's
            // temperature is ignored. The loop polls every 100 ms for up to 10 s.
            DateTime since = DateTime.Now;
            while (temperatureTime < since && (DateTime.Now - since).TotalSeconds < 10)
            {
                Thread.Sleep(100);
            }
            double limit = Convert.ToDouble(SystemControl.Get("ZHAJI_WENDU", "37.6"));
            if (temperatureTime < since)
            {
                Message = "未测得体温，请重试";
            }
            else if (temperature >= limit)
            {
                Message = "体温异常：" + temperature;
            }
            else
            {
                // Only a fresh reading below the limit reaches here; a reading equal to the limit
                // takes the abnormal branch.
                SwitchHelper.Tick();
                Message = "请通行，体温：" + temperature;
            }
            // The result stays on screen for 3 s. Back then runs on the UI thread because it
            // changes steps and pages.
            Thread.Sleep(3000);
            OnUI(Back);
        }

        /// <summary>
        /// 凭 SPECIAL_PASSWD 退出
        /// </summary>
        private void Exit()
        {
            // SPECIAL_PASSWD is given to the dialog as the key to confirm, and the main window
            // closes only when the dialog returns true.
            ExitDialog dialog = new ExitDialog(true);
            dialog.Owner = parent;
            dialog.ConfirmKey = SystemControl.Get("SPECIAL_PASSWD", "");
            if (dialog.ShowDialog() == true)
            {
                parent.Close();
            }
        }
    }
}
