/*
 * Starts the updater executable from the entry program's folder and passes everything it needs as
 * one command-line argument: the program's path, name and version, the updater's path and folders,
 * the download folder, the update URL and the service flag.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 启动调用程序旁边的 QueuingSystemUpdater.exe，参数为 UpdateInfo 的 JSON（UTF-8，base64）
    /// </summary>
    public class UpdateHelper
    {
        public const string UpdaterExeName = "QueuingSystemUpdater.exe";

        public static Process RunCheck(string url, string version, bool isService)
        {
            string appPath = Assembly.GetEntryAssembly().Location;
            string appDir = Path.GetDirectoryName(appPath);
            string updaterPath = Path.Combine(appDir, UpdaterExeName);
            string basePath = ConfigHelper.GetPath("");
            var info = new Dictionary<string, object>
            {
                { "AppName", Path.GetFileNameWithoutExtension(appPath) },
                { "AppStartupPath", appPath },
                { "AppCurrentVersion", version },
                { "UpdaterStartupPath", updaterPath },
                { "UpdaterWorkingFolder", appDir },
                { "UpdaterBasePath", basePath },
                { "PackageStorePath", Path.Combine(basePath, "Download") },
                { "UpdateUrl", url },
                { "IsService", isService }
            };
            // The JSON is encoded as UTF-8 and then base64, whose alphabet has no spaces or
            // quotes, so it reaches the updater as a single argument.
            string arg = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtils.JsonSerializer(info)));
            // UseShellExecute false starts the file directly, and the returned Process lets the
            // caller wait on or watch the updater.
            return Process.Start(new ProcessStartInfo(updaterPath, arg) { WorkingDirectory = appDir, UseShellExecute = false });
        }
    }
}
