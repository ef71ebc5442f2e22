/*
 * Checks a web endpoint for a newer client version. If one exists, it downloads an MSI package,
 * ends the running application, installs the package and restarts the application. CheckUpdate
 * runs on ClientUpdater's background worker, parses the JSON into ApiResponse of VersionsPackage,
 * compares versions with NewerVersion and calls DownloadAndRunNewPackage, whose completion
 * callback does the install. Both methods rely on the static UpdateInfo and on the ClientUpdater
 * window, which must be set before CheckUpdate runs. Several outcomes end the whole process
 * through Environment.Exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows;

namespace Updater
{
    /// <summary>
    /// The property names serve as the JSON keys of the response's data object; path holds the
    /// package download URL.
    /// </summary>
    public class VersionsPackage
    {
        public string product_key { get; set; }
        public string version { get; set; }
        public string path { get; set; }
        public string memo { get; set; }
    }

    public class ApiResponse<T>
    {
        /// <summary>
        /// CheckUpdate treats code 0 as success; for any other value it logs the message and shows
        /// it.
        /// </summary>
        public int code { get; set; }
        public string message { get; set; }
        public T data { get; set; }
    }

    public class VersionUpdateManager
    {
        /// <summary>
        /// Stored by CheckUpdate so that the download-completed callback can read AppName and
        /// AppStartupPath later.
        /// </summary>
        private static UpdateInfo _update_info { get; set; }
        public static ClientUpdater WindowControl { set; get; }

        public static Boolean NewerVersion(String oldVer, String newVer)
        {
            if (string.IsNullOrEmpty(oldVer) || string.IsNullOrEmpty(newVer))
                return false;
            try
            {
                var oldver = new Version(oldVer);
                var newver = new Version(newVer);
                // System.Version compares each component numerically, so 1.2.10 is newer than
                // 1.2.9. A string with fewer than two parts or with non-numeric parts throws, and
                // the method returns false.
                return newver.CompareTo(oldver) > 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        public static void CheckUpdate(UpdateInfo info)
        {
            _update_info = info;
            try
            {
                // With no update URL the method returns without exiting the process or showing a
                // status.
                if (string.IsNullOrWhiteSpace(info.UpdateUrl))
                    return;
                Logger.Info("更新地址：{0}", info.UpdateUrl);

                using (WebClient wc = new WebClient())
                {
                    var json = wc.DownloadString(info.UpdateUrl);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        Logger.Info("更新请求返回：{0}", json);
                        JavaScriptSerializer j = new JavaScriptSerializer();
                        var model = j.Deserialize<ApiResponse<VersionsPackage>>(json);
                        if (model.code == 0)//请求成功
                        {
                            if (model.data != null)
                            {
                                if (NewerVersion(info.AppCurrentVersion, model.data.version))
                                {

                                    // Invoke waits until the UI thread has set the status and
                                    // shown the window, and only then does the download begin.
                                    WindowControl.Dispatcher.Invoke(() =>
                                    {
                                        WindowControl.ShowStatus("开始下载更新包");
                                        WindowControl.Show();
                                    });

                                    Logger.Info("需要更新：本地={0},远程={1}", info.AppCurrentVersion, model.data.version);
                                    DownloadAndRunNewPackage(model.data.path);
                                }
                                else
                                {
                                    Logger.Info("无需更新：本地={0},远程={1}", info.AppCurrentVersion, model.data.version);
                                    // Exit ends the whole updater process, including the WPF
                                    // application on the main thread.
                                    Environment.Exit(0);
                                }
                            }

                        }
                        else
                        {
                            Logger.Error(model.message);
                            WindowControl.ShowStatus(model.message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Environment.Exit(0);
            }
        }
        public static void DownloadAndRunNewPackage(string url)
        {
            Logger.Info("下载文件：{0}", url);
            if (string.IsNullOrWhiteSpace(url))
                throw new Exception("url不能为空");
            // The Uri is built first, so a malformed URL throws before the download folder is
            // touched. The exception reaches CheckUpdate's catch, which exits.
            var uri = new Uri(url);

            // The saved file is named after the URL's last segment; for example, a URL ending in
            // /setup.msi is saved as Download\setup.msi.
            var filename = Path.GetFileName(url);
            var savepath = Path.Combine(Logger.RootPath, "Download");
            if (Directory.Exists(savepath))
            {
                try
                {
                    // Clearing the Download folder removes earlier packages. If the delete fails,
                    // the failure is logged and the new file is saved next to whatever remains.
                    Directory.Delete(savepath, true);
                }
                catch (Exception ex)
                {

                    Logger.Error(ex);
                }
            }
            if (!Directory.Exists(savepath))
            {
                Directory.CreateDirectory(savepath);
            }

            savepath = Path.Combine(savepath, filename);
            Logger.Info("保存文件路径：{0}", savepath);
            try
            {
                WebClient client = new WebClient();
                client.DownloadProgressChanged += (sender, e)=>
                {
                    // The percentage is truncated; for example, 300 of 1200 bytes shows 25%.
                    WindowControl.ShowStatus("文件下载中..."+(((int)(e.BytesReceived * 100f / e.TotalBytesToReceive))).ToString()+"%");
                };
                client.DownloadFileCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        Logger.Info("文件下载失败:{0}", e.Error.Message);
                        Logger.Error(e.Error);
                        WindowControl.ShowStatus("文件下载失败，请重试...");
                        System.Threading.Thread.Sleep(2000);
                        Environment.Exit(0);
                        return;
                    }
                    Logger.Info("更新包下载完成");
                    //杀原进程
                    Process[] pp = Process.GetProcessesByName(_update_info.AppName);
                    if (pp.Length > 0)
                    {
                        foreach (Process p in pp)
                        {
                            p.Kill();
                            Logger.Info("关闭进程:{0}-{1}", p.Id, p.ProcessName);
                        }
                    }
                    Logger.Info("开始准备安装新程序...");
                    WindowControl.ShowStatus("正在安装程序...");
                    using (Process p = new Process())
                    {
                        p.StartInfo.FileName = "msiexec.exe";
                        // /i installs the package and /qf shows the full installer UI; WaitForExit
                        // blocks until msiexec ends.
                        p.StartInfo.Arguments = "/i \"" + savepath + "\" /qf";
                        p.Start();
                        p.WaitForExit();
                    }

                    WindowControl.ShowStatus("安装完成!");

                    try
                    {


                        Action action = new Action(() => {
                            System.Threading.Thread.Sleep(2000);
                            Logger.Info("正在启动应用：{0}", _update_info.AppStartupPath);
                            // Starts the application through the shell, with the application's own
                            // folder as the working directory, two seconds after installation.
                            Process.Start(new ProcessStartInfo(_update_info.AppStartupPath)
                            {
                                UseShellExecute = true,
                                WorkingDirectory = Path.GetDirectoryName(_update_info.AppStartupPath)
                            });
                            Logger.Info("已启动应用：{0}", _update_info.AppStartupPath);
                        });
                        WindowControl.Dispatcher.Invoke(action);
                    }
                    catch (Exception es)
                    {
                        Logger.Error(es);
                        System.Threading.Thread.Sleep(2000);
                        Environment.Exit(0);
                    }
                    finally
                    {
                        // Exit sits in finally, so the process ends whether or not the restart
                        // succeeded.
                        Environment.Exit(0);
                    }

                };
                // The download runs asynchronously, so this method and its finally return before
                // the package arrives; installation happens only in the completion callback.
                client.DownloadFileAsync(new Uri(url), savepath);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                Logger.Info("结束执行更新：{0}", _update_info.AppStartupPath);
            }
        }
    }
}
