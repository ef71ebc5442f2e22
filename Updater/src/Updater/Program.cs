/*
 * Entry point of the updater. It decodes a Base64, UTF-8 JSON UpdateInfo from the first argument
 * and chooses between two paths. Client updates run a WPF Application around the ClientUpdater
 * window, while service updates take further Base64-encoded positional arguments and pass them to
 * ServiceUpdater. Unhandled exceptions in the app domain and on the dispatcher are logged through
 * Logger.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Updater
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // With no arguments the process ends without logging anything.
            if(args.Length == 0) { return; }
            try
            {
                // args[0] must be Base64 text of a UTF-8 JSON object whose keys match UpdateInfo's
                // property names. Invalid Base64 or JSON falls into the outer catch and is only
                // logged.
                var paramStr = Encoding.UTF8.GetString(Convert.FromBase64String(args[0]));
                Logger.Info("解析参数：{0}", paramStr);
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                var info = ser.Deserialize<UpdateInfo>(paramStr);


                if (!info.IsService)
                {
                    Logger.Info("准备检查客户端更新");
                    try
                    {
                        Application app = new Application();
                        app.DispatcherUnhandledException += App_DispatcherUnhandledException;
                        // Run blocks the main thread until the application shuts down, either by
                        // closing the window or through the Environment.Exit calls in
                        // VersionUpdateManager.
                        app.Run(new ClientUpdater(info));
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    Logger.Info("准备检查服务更新");
                    // Service mode needs at least args[1] to args[7], and fewer arguments throw
                    // IndexOutOfRangeException, which is caught and logged below. args[8], the
                    // description, is optional and defaults to empty.
                    var callExeName = args[1];
                    var updateFileDir = args[2];
                    var appDir = args[3];
                    var appName = args[4];
                    var appVersion = args[5];
                    var url = args[6];
                    var mustUpdate = args[7];
                    var desc = args.Length <= 8 ? "" : args[8];

                    Updater.ServiceUpdater Updater = new ServiceUpdater(
                        callExeName, updateFileDir, appDir,
                        appName, appVersion, url, mustUpdate, desc
                        );
                    Updater.DoUpdate();
                }
               
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }


        }

        private static void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error(e.Exception);
        }

        private static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                Logger.Error(((System.Exception)(e.ExceptionObject)));
            }
        }
    }

    /// <summary>
    /// Carried as the JSON in args[0]. IsService picks the update path, and the client path reads
    /// UpdateUrl, AppCurrentVersion, AppName and AppStartupPath.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// 应用主程序路径
        /// </summary>
        public string AppStartupPath { get; set; }
        /// <summary>
        /// 应用版本号
        /// </summary>
        public string AppCurrentVersion { get; set; }
        /// <summary>
        /// 更新程序路径
        /// </summary>
        public string UpdaterStartupPath { get; set; }
        /// <summary>
        /// 更新工作目录
        /// </summary>
        public string UpdaterWorkingFolder { get; set; }
        /// <summary>
        /// 更新程序本地存储目录
        /// </summary>
        public string UpdaterBasePath { get; set; }
        /// <summary>
        /// 更新包存储目录
        /// </summary>
        public string PackageStorePath { get; set; }
        /// <summary>
        /// 更新包获取地址的url
        /// </summary>
        public string UpdateUrl { set; get; }
        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }
    }
}
