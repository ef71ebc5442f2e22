/*
 * Main window of the ticket client. The constructor goes through four startup checks in order: a
 * database connection string exists, the database answers, the schema update runs, and the client
 * update check runs. It shuts the application down if any check fails. After that it creates the
 * view model, three background workers and two timers. One timer fires every 60 seconds to start
 * the backup and the once-a-day syncs; the other polls idle input and runs the view model's
 * BackCommand. Window_Loaded shows the wait page and builds the tray menu, whose camera, printer,
 * thermometer and full-screen choices are kept in ini files through ConfigHelper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Emgu.CV;
using log4net;
using System.ComponentModel;
using System.Windows.Threading;
using QueuingSystemSDK;
using System.Drawing.Imaging;
using TicketClient.Temperature;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Media;
using QueuingSystemSDK.Utils;
using Updater;

namespace TicketClient.WPF
{
    public partial class MainForm : Window
    {
        /// <summary>
        /// Taken from DataContext in the constructor; stays null if the constructor returned early
        /// during a startup check.
        /// </summary>
        public MainViewModel ViewModel;
        /// <summary>
        /// Idle-input timer; its interval is 60 seconds in ZhaJi mode and 1 second otherwise.
        /// </summary>
        public System.Timers.Timer StatusWatcher;
        /// <summary>
        /// 60-second timer whose tick starts BackupWorker and, when due, ThingsWorker and
        /// BookSyncWorker.
        /// </summary>
        public System.Timers.Timer BackgroundWorkerWatcher;
        /// <summary>
        /// Pulls the item list from the remote service; started by BackgroundWorkerWatcher_Tick at
        /// most once per calendar day while it succeeds.
        /// </summary>
        public BackgroundWorker ThingsWorker;
        public BackgroundWorker BackupWorker;
        /// <summary>
        /// Pulls today's appointments and inserts new ones together with booked tickets.
        /// </summary>
        public BackgroundWorker BookSyncWorker;
        /// <summary>
        /// Created in InitNotifyIcon from Window_Loaded, so it is null until the window has loaded.
        /// </summary>
        public NotifyIcon NotifyIcon;

        public MainForm()
        {
            InitializeComponent();

            // With no connection string the settings dialog is shown and the application then
            // shuts down whatever was entered, so new settings apply only on a later start.
            if (string.IsNullOrEmpty(DbHelperSQL.GetConnectionString()))
            {
                logger.Info("未配置");
                DBConfig db = new DBConfig();
                db.ShowDialog();
                System.Windows.Application.Current.Shutdown();
                return;
            }
            try
            {
                // Used as a connectivity probe: any exception here is treated as an unreachable
                // database.
                DbHelperSQL.GetServerTime(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Yes opens the settings dialog; either answer ends in shutdown.
                if (System.Windows.Forms.MessageBox.Show("数据库连接失败，是否需要重新设置？","ERROR", MessageBoxButtons.YesNo)== System.Windows.Forms.DialogResult.Yes)
                {
                    DBConfig db = new DBConfig();
                    db.ShowDialog();
                }
                System.Windows.Application.Current.Shutdown();
                return;
            }
            try
            {
                // The schema update runs before the view model and workers are created.
                DBUpdateManager.CheckUpdate();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                MessageBox.Show("数据库更新错误", ex.Message, true);
                System.Windows.Application.Current.Shutdown();
                return;
            }
            try
            {
                // The update URL is a template; for example "{PRODUCT_KEY}/{BS_TAX_REGNUM}"
                // becomes the module name, a slash, and the registration number read with the
                // extra "common" argument.
                string url = SystemControl.Get("CLIENT_UPDATE");
                string BS_TAX_REGNUM = SystemControl.Get("BS_TAX_REGNUM", "common");
                // An empty or whitespace setting skips the client update check entirely.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    url = url.Replace("{PRODUCT_KEY}", Logger.ModuleName);
                    url = url.Replace("{BS_TAX_REGNUM}", BS_TAX_REGNUM);
                    QueuingSystemSDK.UpdateHelper.RunCheck(url, VersionHelper.EntryAssemblyVersion, false);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                MessageBox.Show("ERROR", "客户端更新错误:"+ ex.Message, true);
                // Unlike the shutdowns above, Environment.Exit ends the process at once instead of
                // going through the WPF application shutdown.
                Environment.Exit(0);
                return;
            }
            // ViewModel must exist before StartTimer runs, because StartTimer writes into
            // ViewModel.StatusWatcher.
            this.DataContext = new MainViewModel();
            ViewModel = this.DataContext as MainViewModel;
            // Back-reference so the view model can reach this window; StepManager gets the same
            // reference through a static field.
            ViewModel.parent = this;
            StepManager.MainForm = this;

            // Workers are only created here; none runs until the first BackgroundWorkerWatcher
            // tick, 60 seconds after startup.
            ThingsWorker = new BackgroundWorker();
            ThingsWorker.DoWork += ThingsWorker_DoWork;

            BackupWorker = new BackgroundWorker();
            BackupWorker.DoWork += BackupWorker_DoWork;
            BookSyncWorker = new BackgroundWorker();
            BookSyncWorker.DoWork += BookSyncWorker_DoWork;
            BackgroundWorkerWatcher = StartTimer(BackgroundWorkerWatcher, 60, new System.Timers.ElapsedEventHandler(BackgroundWorkerWatcher_Tick));
            // StatusWatcher is started after BackgroundWorkerWatcher, so it is the timer left in
            // ViewModel.StatusWatcher.
            if (ViewModel.WorkMode == WorkModes.ZhaJi)
            {
                StatusWatcher = StartTimer(StatusWatcher, 60, new System.Timers.ElapsedEventHandler(StatusWatcher_Tick));
            }
            else
            {
                StatusWatcher = StartTimer(StatusWatcher, 1, new System.Timers.ElapsedEventHandler(StatusWatcher_Tick));
            }
            // Hooked after the timers so minimizing hides the taskbar button and leaves only the
            // tray icon.
            this.StateChanged += MainForm_StateChanged;
            // Paired with the OffLine report made in Window_Closing when a close is confirmed.
            SystemControl.ReportWindowStatus(0, 0, (int)WindowStatus.OnLine);
        }

        private void MainForm_StateChanged(object sender, EventArgs e)
        {
            // Restoring the window, including through ShowWindow's Minimized-then-Normal toggle,
            // brings the taskbar button back.
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                this.ShowInTaskbar = false;
            }
            else
            {
                this.ShowInTaskbar = true;
            }
        }

        /// <summary>
        /// Full screen means borderless, non-resizable and topmost, covering the primary screen
        /// from the top-left corner; the other mode is a bordered 400×640 window. WindowState is
        /// set to Normal first so that Left, Top, Width and Height act on the visible window rather
        /// than on maximized bounds.
        /// </summary>
        public void SetAsFullScreenMode(bool isFull)
        {
            if (isFull)
            {
                //窗体模型设置
                this.WindowStyle = System.Windows.WindowStyle.None;
                this.WindowState = System.Windows.WindowState.Normal;
                this.ResizeMode = System.Windows.ResizeMode.NoResize;

                //把长宽设置成本显示器宽高
                this.Left = 0;
                this.Top = 0;
                // The primary screen's size is used whichever monitor the window was on.
                this.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
                this.Height = System.Windows.SystemParameters.PrimaryScreenHeight;
                this.Topmost = true;
            }
            else
            {
                this.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
                this.WindowState = System.Windows.WindowState.Normal;
                this.ResizeMode = System.Windows.ResizeMode.CanResize;
                this.Left = 0;
                this.Top = 0;
                this.Width = 400;
                this.Height = 640;
                this.Topmost = false;
            }
        }

        /// <summary>
        /// Builds the tray icon and its menu. The saved camera and printer choices are applied to
        /// CameraManager and PrintManager here, so the first selection after startup depends on
        /// this running.
        /// </summary>
        private void InitNotifyIcon()
        {
            this.NotifyIcon = new NotifyIcon();
            this.NotifyIcon.BalloonTipText = "取号客户端正在运行...";
            this.NotifyIcon.Text = "取号客户端";
            // Relative file name, resolved against the process's current directory.
            this.NotifyIcon.Icon = new System.Drawing.Icon("TicketClient.ico");

            MenuItem ShowMenu = new MenuItem("显示主界面");
            ShowMenu.Click += this.ShowWindow;

            MenuItem fullScreen = new MenuItem("始终全屏");
            fullScreen.Click += fullScreenChange;
            // Full-screen mode persisted by fullScreenChange is re-applied at load.
            bool full = ConfigHelper.Read<bool>("fullscreen.ini");
            if (full)
            {
                fullScreen.Checked = true;
                SetAsFullScreenMode(true);
            }

            //摄像头选择
            List<CameraDevice> Cameras = CameraManager.LoadCameras();
            // The saved camera must match on both Index and Name. If the device order changes, for
            // example the saved name now sits at index 1 instead of 0, nothing is checked and
            // SelectedCamera is left unchanged.
            var currentCamera = ConfigHelper.Read<CameraDevice>("camera.ini");
            MenuItem CameraMenu = new MenuItem("摄像头");
            foreach (var item in Cameras)
            {
                var m = new MenuItem(item.Name);
                m.Click += CameraItem_Click;
                m.Tag = item;
                CameraMenu.MenuItems.Add(m);
                if(currentCamera!=null && item.Index==currentCamera.Index && item.Name==currentCamera.Name)
                {
                    m.Checked = true;
                    CameraManager.SelectedCamera = item.Index;
                }
            }

            //打印机选择
            List<string> Printers = PrintManager.LoadPrinters();
            string currentPrinter = ConfigHelper.Read<string>("printer.ini");
            MenuItem PrinterMenu = new MenuItem("打印机");
            foreach (var item in Printers)
            {
                var m = new MenuItem(item);
                m.Click += PrinterItem_Click;
                PrinterMenu.MenuItems.Add(m);
                if(!string.IsNullOrEmpty(currentPrinter) && item==currentPrinter)
                {
                    m.Checked = true;
                    PrintManager.SelectedPrinter = item;
                }
            }

            //体温感知设备
            // In gate mode MainViewModel has already probed the ports and opened the thermometer.
            if (!TempHelper.initialized) TempHelper.LoadPorts();
            List<DevicesEntry> tempDevices = TempHelper.AvailableDevices;
            string tempDev = ConfigHelper.Read<string>("temperature.ini");
            MenuItem tempDevMenu = new MenuItem("体温感知");
            foreach(var item in tempDevices)
            {
                var m = new MenuItem(item.Name);
                m.Click += TempDeviceItem_Click;
                tempDevMenu.MenuItems.Add(m);
                // With nothing saved, the item equal to TempHelper.Device gets the check;
                // otherwise the item whose name equals the saved one does. Here the saved name
                // only decides the check mark.
                if((string.IsNullOrEmpty(tempDev) && TempHelper.Device==item) || item.Name == tempDev)
                {
                    m.Checked = true;
                }
            }


            //连接配置
            MenuItem ConfigMenu = new MenuItem("连接");
            ConfigMenu.Click += this.ConfigWindow;

            //业务配置
            MenuItem BizSettingMenu = new MenuItem("业务配置");
            BizSettingMenu.Click += this.BizSettingWindow;

            MenuItem ExitMenu = new MenuItem("退出");
            ExitMenu.Click += this.CloseWindow;

            // Order in this array is the order of the tray menu entries.
            MenuItem[] mi = { ShowMenu, CameraMenu, PrinterMenu, tempDevMenu,ConfigMenu, BizSettingMenu,fullScreen, ExitMenu };
            this.NotifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(mi);

            this.NotifyIcon.MouseDoubleClick += OnNotifyIconDoubleClick;
            this.NotifyIcon.Visible = true;
        }

        private void fullScreenChange(object sender, EventArgs e)
        {
            var menuItem = sender as System.Windows.Forms.MenuItem;
            if (menuItem != null)
            {
                // Toggles the check, applies the mode, then persists it so InitNotifyIcon restores
                // it on the next start.
                menuItem.Checked = !menuItem.Checked;
                SetAsFullScreenMode(menuItem.Checked);
                ConfigHelper.Save<bool>("fullscreen.ini", menuItem.Checked);
            }
        }

        private void ConfigWindow(object sender, EventArgs e)
        {
            logger.Info("打开连接配置");
            DBConfig db = new DBConfig();
            db.ShowDialog();
        }

        private void BizSettingWindow(object sender, EventArgs e)
        {
            logger.Info("打开业务配置");
            // Shares this window's view model and width; owned by this window so it stays above it
            // while modal.
            BizAndStatus bizWindow = new BizAndStatus();
            bizWindow.Width = this.Width;
            bizWindow.Owner = this;
            bizWindow.DataContext = this.ViewModel;
            bizWindow.ShowDialog();
        }

        private void ShowWindow(object sender, EventArgs e)
        {
            this.Show();
            // Going through Minimized before Normal restores and brings forward a window that is
            // hidden, minimized or already Normal, and fires StateChanged so the taskbar button
            // returns.
            this.WindowState = System.Windows.WindowState.Minimized;
            this.WindowState = System.Windows.WindowState.Normal;
            this.Activate();
        }

        private void CloseWindow(object sender, EventArgs e)
        {
            logger.Info("退出");
            this.Close();

        }

        private void OnNotifyIconDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Same restore sequence as ShowWindow, triggered by double-clicking the tray icon.
            this.Show();
            this.WindowState = System.Windows.WindowState.Minimized;
            this.WindowState = System.Windows.WindowState.Normal;
            this.Activate();

        }

        /// <summary>
        /// The Tag holds the CameraDevice attached in InitNotifyIcon. It is saved whole so the next
        /// start can match it on Index and Name.
        /// </summary>
        private void CameraItem_Click(object sender, EventArgs e)
        {
            try
            {
                logger.Info("切换摄像头");
                CheckableItem_Click(sender, e);

                var menuItem = sender as System.Windows.Forms.MenuItem;
                if (menuItem != null)
                {
                    var selectedCamera = menuItem.Tag as CameraDevice;
                    if (selectedCamera != null)
                    {
                        CameraManager.SelectedCamera = selectedCamera.Index;
                        ConfigHelper.Save<CameraDevice>("camera.ini", selectedCamera);
                        CameraManager.SelectedCamera = selectedCamera.Index;
                        logger.InfoFormat("选择了{0}", selectedCamera.Name);
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("异常", ex.Message,true);
                logger.Error(ex);
            }
        }

        private void TempDeviceItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The menu text is the device name, which is what InitNotifyIcon compares against
                // temperature.ini.
                CheckableItem_Click(sender, e);
                var menuItem = sender as System.Windows.Forms.MenuItem;
                if (menuItem != null)
                {
                    ConfigHelper.Save<string>("temperature.ini", menuItem.Text);
                }
            }catch(Exception ex)
            {
                MessageBox.Show("异常", ex.Message,true);
                logger.Error(ex);
            }
        }

        private void PrinterItem_Click(object sender, EventArgs e)
        {
            try
            {
                CheckableItem_Click(sender, e);
                var menuItem = sender as System.Windows.Forms.MenuItem;
                if (menuItem != null)
                {
                    // The printer is identified only by the menu item's text, the same name
                    // PrintManager.LoadPrinters supplied.
                    PrintManager.SelectedPrinter = menuItem.Text;
                    ConfigHelper.Save<string>("printer.ini", menuItem.Text);
                    PrintManager.SelectedPrinter = menuItem.Text;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("异常", ex.Message,true);
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Gives a submenu radio-button behaviour: every sibling under the same parent is
        /// unchecked, then the clicked item is checked, so exactly one stays checked.
        /// </summary>
        private void CheckableItem_Click(object sender, EventArgs e)
        {
            var menuItem = sender as System.Windows.Forms.MenuItem;
            if (menuItem != null)
            {
                if(menuItem.Parent!=null)
                {
                    foreach (var item in menuItem.Parent.MenuItems)
                    {
                        if (item != null) ((System.Windows.Forms.MenuItem)item).Checked = false;
                    }
                }
                menuItem.Checked = true;
            }
        }

        /// <summary>
        /// Started on every watcher tick unless still busy; failures are only logged, so the next
        /// tick simply tries again.
        /// </summary>
        private void BackupWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                TicketControl.BackupTickets();
            }
            catch(Exception ex1)
            {
                logger.Error(ex1);
                Console.WriteLine(ex1.Message);
            }
        }

        /// <summary>
        /// Fetches appointments for today only and inserts those whose UUID is not stored yet.
        /// BS_LAST_BOOKSYNC is written only when the response and its result are non-null, so a
        /// missing response leaves the stamp old and the watcher retries a minute later.
        /// </summary>
        private void BookSyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                logger.Info("同步预约数据");
                TorroTro.Model.BaishuiModel mbxt = new TorroTro.Model.BaishuiModel(SystemControl.Get("REALNAME_CHECK_API"));
                TorroTro.Request.SmzJhxtGetYyxxRequest queryYyxxRequest = new TorroTro.Request.SmzJhxtGetYyxxRequest();
                queryYyxxRequest.bsdt_djxh = SystemControl.Get("BS_TAX_REGNUM");
                // Start and end are both today's local date, a one-day range.
                queryYyxxRequest.rq_q = DateTime.Now.ToString("yyyy-MM-dd");
                queryYyxxRequest.rq_z = DateTime.Now.ToString("yyyy-MM-dd");
                var dataObject = mbxt.SmzJhxtGetYyxx(queryYyxxRequest);
                if(dataObject!=null && dataObject.result!=null)
                {
                    if (dataObject.result.dataList != null)
                    {
                        foreach (TorroTro.Response.JhxtGetYyxx dataItem in dataObject.result.dataList)
                        {
                            ticket_book tb = new ticket_book();
                            logger.InfoFormat("UUID={0}", dataItem.sjqh_xh);
                            // The remote sjqh_xh serves as the UUID, so repeated runs on one day
                            // do not insert an appointment twice.
                            if (!tb.ExistsByUUID(dataItem.sjqh_xh))
                            {
                                tb.UUID = dataItem.sjqh_xh;
                                // Convert.ToInt32 returns 0 for a null string but throws on
                                // non-numeric text. That exception ends the whole loop in the
                                // outer catch, and the sync stamp is then not written.
                                tb.BIZ_UID = Convert.ToInt32(dataItem.ywflbm);
                                tb.DATE = DateTime.Now;
                                tb.TIME_START = Convert.ToDateTime(dataItem.yysjq);
                                tb.TIME_END = Convert.ToDateTime(dataItem.yysjz);
                                tb.TYPE = Convert.ToInt32(dataItem.lbdm);
                                tb.NAME = dataItem.xm;
                                tb.ID_CODE = dataItem.sfzhm;
                                tb.PHONE = dataItem.sjhm;
                                tb.TAX_CODE = dataItem.nsrsbh;
                                if (string.IsNullOrEmpty(dataItem.hqyzm))
                                {
                                    tb.VERIFY_CODE = null;
                                }
                                else
                                {
                                    // Only the last six characters are kept, so "12345678" becomes
                                    // "345678"; shorter codes are kept whole and empty ones become
                                    // null.
                                    tb.VERIFY_CODE = dataItem.hqyzm.Length > 6 ? dataItem.hqyzm.Substring(dataItem.hqyzm.Length - 6) : dataItem.hqyzm;
                                }
                                tb.EXPIRE_TIME = Convert.ToDateTime(dataItem.hqjzsj);
                                tb.NJ = null;
                                if (tb.BIZ_UID.HasValue)
                                {
                                    // The ticket is created before the insert so that TKT_UID goes
                                    // into the same ticket_book row.
                                    ticket bookTicket = TicketControl.CreateBookTicket(new business(tb.BIZ_UID.Value), "Y");
                                    tb.TKT_UID = bookTicket.UID;
                                }
                                // Add returns the new row's UID, which is stored back on the
                                // object.
                                tb.UID = tb.Add();
                            }
                        }
                    }
                    logger.Info("更新BS_LAST_BOOKSYNC");
                    // The stamp uses database server time, while the watcher compares its date
                    // part with the local date.
                    SystemControl.Update("BS_LAST_BOOKSYNC", DbHelperSQL.GetServerTime().ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            catch(Exception ex1)
            {
                logger.Error(ex1);
            }
        }

        /// <summary>
        /// Replaces the item list in one TransUpdate call. Each item's id is its position in the
        /// response, starting at 0 (the third item gets 2), so ids are not stable across syncs.
        /// </summary>
        private void ThingsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                TorroTro.Model.BaishuiModel mbxt = new TorroTro.Model.BaishuiModel(SystemControl.Get("REALNAME_CHECK_API"));
                TorroTro.Request.SmzJhxtGetSssxdmRequest querySsJhxm = new TorroTro.Request.SmzJhxtGetSssxdmRequest();
                querySsJhxm.bsdt_djxh = SystemControl.Get("BS_TAX_REGNUM");

                var dataObject = mbxt.SmzJhxtGetSssxdm(querySsJhxm);
                if (dataObject != null && dataObject.result != null)
                {

                    if (dataObject.result.dataList != null)
                    {
                        List<things> targetList = new List<things>();
                        int i = 0;
                        foreach (TorroTro.Response.JhxtGetSssxdm dataItem in dataObject.result.dataList)
                        {
                            things t = new things()
                            {
                                id = i++,
                                sssx_dl_dm = dataItem.sssx_dl_dm,
                                sssx_dl_mc = dataItem.sssx_dl_mc,
                                sssx_dm = dataItem.sssx_dm,
                                sssx_mc = dataItem.sssx_mc,
                                gdslb = dataItem.gdslb
                            };
                            targetList.Add(t);
                        }
                        things.TransUpdate(targetList);
                    }
                    // The stamp is written even when dataList is null, so an empty answer still
                    // counts as today's sync.
                    logger.Info("更新BS_LAST_THINGSSYNC");
                    SystemControl.Update("BS_LAST_THINGSSYNC", DbHelperSQL.GetServerTime().ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            catch(Exception ex1)
            {
                logger.Error(ex1);
            }
        }
        

        /// <summary>
        /// 启动一个定时器，返回定时器
        /// </summary>
        /// <param name="t">定时器</param>
        /// <param name="seconds">触发间隔的秒数</param>
        /// <param name="handler">触发后执行的方法</param>
        /// <returns></returns>
        private System.Timers.Timer StartTimer(System.Timers.Timer t, double seconds, System.Timers.ElapsedEventHandler handler)
        {
            // Reuses the given timer or creates one. The interval is seconds times 1000, so 60
            // gives 60000 ms. Removing the handler before adding it keeps it attached only once if
            // the same timer is started again.
            if (t == null)
            {
                t = new System.Timers.Timer();
            }
            t.Interval = 1000D * seconds;
            t.Elapsed -= handler;
            t.Elapsed += handler;
            t.Start();
            // Every timer started here overwrites ViewModel.StatusWatcher. The last call in the
            // constructor decides which timer it holds.
            ViewModel.StatusWatcher = t;
            return t;
        }

        /// <summary>
        /// The timer is stopped while the tick runs and restarted in finally, so ticks never
        /// overlap even with the 1-second interval.
        /// </summary>
        private void StatusWatcher_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            StatusWatcher.Stop();
            try
            {
                // When GetLastInputTime returns more than 30000, BackCommand runs on every tick
                // until input resumes, which is once a second outside ZhaJi mode.
                if (WinAPI.GetLastInputTime() > 30000L)
                {
                    // System.Timers ticks arrive on a pool thread, so the command is marshalled to
                    // the UI thread.
                    App.Current.Dispatcher.Invoke(new Action(() => 
                    {
                        if (ViewModel.BackCommand != null)
                        {
                            ViewModel.BackCommand.Execute(null);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Invoke waits for the dialog call to return, so the timer restarts only after
                // that.
                App.Current.Dispatcher.Invoke(new Action(() => 
                {
                    MessageBox.Show("异常", ex.Message,true);
                }));
            }
            finally
            {
                StatusWatcher.Start();
            }
        }

        /// <summary>
        /// Runs every 60 seconds. Backup starts on each tick unless still running. Each sync starts
        /// when its stamp is empty or its date differs from today's: a stamp from late yesterday
        /// triggers a sync, while one from earlier today does not.
        /// </summary>
        private void BackgroundWorkerWatcher_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            BackgroundWorkerWatcher.Stop();
            try
            {
                //备份票务信息
                if (!BackupWorker.IsBusy)
                {
                    BackupWorker.RunWorkerAsync();
                }

                //检查同步时间
                string synctime = SystemControl.GetFromDB("BS_LAST_THINGSSYNC");
                var needUpdate = false;
                if (string.IsNullOrEmpty(synctime))
                {
                    needUpdate = true;
                }
                else if (Convert.ToDateTime(synctime).ToString("yyyyMMdd") != DateTime.Now.ToString("yyyyMMdd"))
                {
                    needUpdate = true;
                }
                if (needUpdate && !ThingsWorker.IsBusy)
                {
                    ThingsWorker.RunWorkerAsync();
                }

                //预约数据
                synctime = SystemControl.GetFromDB("BS_LAST_BOOKSYNC");
                needUpdate = false;
                if (string.IsNullOrEmpty(synctime))
                {
                    needUpdate = true;
                }
                else if (Convert.ToDateTime(synctime).ToString("yyyyMMdd") != DateTime.Now.ToString("yyyyMMdd"))
                {
                    needUpdate = true;
                }

                if (needUpdate && !BookSyncWorker.IsBusy)
                {
                    BookSyncWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                App.Current.Dispatcher.Invoke(new Action(() => 
                {
                    MessageBox.Show("异常", ex.Message,true);
                }));
            }
            finally
            {
                BackgroundWorkerWatcher.Start();
            }
        }

        /// <summary>
        /// Logger named after the declaring class, shared by all instances.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The frame named "Frame" is looked up in WindowContent's template, which is applied by
        /// the time Loaded fires. The tray icon is also built here, after the constructor has set
        /// the static selections' sources.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PageWait wait = new PageWait();
            wait.DataContext = this.DataContext;
            var Frame = WindowContent.Template.FindName("Frame", WindowContent) as System.Windows.Controls.Frame;
            Frame.Content = wait;
            ViewModel.UpdateIsLandscape();

            InitNotifyIcon();
            
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ViewModel.UpdateIsLandscape();
            // Maximizing, for example by double-clicking the title bar, is turned into full-screen
            // mode, which sets the state back to Normal.
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                SetAsFullScreenMode(true);
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close request, including the tray "退出" item, must be confirmed. Declining
            // cancels the close; the closed status is reported only for a confirmed close.
            if(!MessageBox.Confirm("确认", "确定要退出程序吗?",true))
            {
                e.Cancel = true;
            }
            else
            {
                SystemControl.ReportWindowStatus(0, 0, (int)WindowStatus.OffLine);
            }
        }
    }
}
