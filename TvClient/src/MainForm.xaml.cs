/*
 * Each second, a timer on the UI thread asks the poller to refresh the view model from the queuing
 * service, then loads the logo, head and foot pictures named in the returned config. A failure
 * anywhere in a tick is logged, and the screen keeps its last values until the next tick.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;

namespace TvClient.WPF
{
    /// <summary>
    /// 综合屏：每秒从 QueuingSystemService 的 json/TVStatus 刷新 MainFormVM，图片在这里加载
    /// </summary>
    public partial class MainForm : Window
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(MainForm));
        private readonly MainFormVM vm = new MainFormVM();
        private readonly TvStatusPoller poller = new TvStatusPoller(ConfigurationManager.AppSettings["QueuingSystemService"]);
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public MainForm()
        {
            InitializeComponent();
            DataContext = vm;
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Refresh fills the view model first, so the show flags read below come from this
                // same tick's config.
                TvConfig config = poller.Refresh(vm).CONFIG;
                vm.HeadLogoImage = Load(vm.IsShowLogo, config.TV_CLIENT_LOGO, vm.HeadLogoImage);
                vm.HeadADImage = Load(vm.HasHeadADImage, config.TV_CLIENT_HEAD_AD, vm.HeadADImage);
                vm.FootADImage = Load(vm.HasFootADImage, config.TICKET_UI_FOOT_AD, vm.FootADImage);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// The picture at source (a file path or URL), loaded once and kept while source stays the same.
        /// </summary>
        private static BitmapImage Load(bool show, string source, BitmapImage current)
        {
            if (!show)
            {
                // Dropping the image means that when it is shown again, it is loaded afresh.
                return null;
            }
            // A matching source string keeps the existing image, so a file replaced at the same
            // path is not reloaded.
            if (current != null && current.UriSource.OriginalString == source)
            {
                return current;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(source);
            // OnLoad reads the whole picture into memory during EndInit.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }
    }
}
