/*
 * Updates a Windows service in place. It stops the service, downloads a zip package into memory,
 * saves and extracts it to a temp folder, copies the extracted tree over the application folder
 * and starts the service again. The constructor Base64-decodes every argument, DoUpdate wraps the
 * stop and restart around UpdateProcess, and UpdateProcess calls SaveZipFile, UnZipFile and
 * CopyDirectory in that order.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.ServiceProcess;

namespace Updater
{
    public class ServiceUpdater
    {
        private String updateFileDir;
        private String callExeName;
        private String appDir;
        private String appName;
        private String appVersion;
        private String downloadUrl;
        private String mustUpdate;
        private String desc;
        public ServiceUpdater(String callExeName, String updateFileDir, String appDir, String appName, String appVersion, String url, String MustUpdate, String desc)
        {
            // Each argument is Base64 of UTF-8 text. A malformed argument throws FormatException
            // from the constructor, before the service is touched.
            this.callExeName = Encoding.UTF8.GetString(Convert.FromBase64String(callExeName));
            this.updateFileDir = Encoding.UTF8.GetString(Convert.FromBase64String(updateFileDir));
            this.appDir = Encoding.UTF8.GetString(Convert.FromBase64String(appDir));
            this.appName = Encoding.UTF8.GetString(Convert.FromBase64String(appName));
            this.appVersion = Encoding.UTF8.GetString(Convert.FromBase64String(appVersion));
            this.downloadUrl = Encoding.UTF8.GetString(Convert.FromBase64String(url));
            this.mustUpdate = Encoding.UTF8.GetString(Convert.FromBase64String(MustUpdate));
            string desTemp = Encoding.UTF8.GetString(Convert.FromBase64String(desc));
            // The description "null", in any letter case, is treated as no description.
            if (desTemp.ToLower().Equals("null"))
            {
                this.desc = "";
            }
            else
            {
                this.desc = desTemp;
            }


            Logger.Info("开始更新：{0},应用目录:{1},目标版本：{2},下载地址：{3}", this.callExeName, this.appDir, this.appVersion, this.downloadUrl);
            Logger.Info("更新内容:{0}", this.desc);
        }
        public void DoUpdate()
        {
            Logger.Info("启动更新：{0},目标版本：{1}", callExeName, appVersion);

            ServiceController sc = null;
            try
            {
                // callExeName is used as the name ServiceController looks the service up by.
                sc = new ServiceController(callExeName);
                if (sc.Status != ServiceControllerStatus.Stopped)
                {
                    Logger.Info("正在停止服务：{0}", callExeName);
                    sc.Stop();
                    // WaitForStatus has no timeout and blocks until the service reports Stopped,
                    // so files are not replaced while it is running.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    Logger.Info("已停止服务：{0}", callExeName);
                }
                UpdateProcess();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // This runs whenever the controller was created, so the service is started again
                // after a failed update, and also when it was already stopped before the update
                // began.
                if (sc != null)
                {
                    Logger.Info("正在启动服务：{0}", callExeName);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running);
                    Logger.Info("已启动服务：{0}", callExeName);
                }

                Logger.Info("结束执行更新：{0}", callExeName);
            }
        }

        public void UpdateProcess()
        {
            Logger.Info("将从以下地址下载更新包：{0}", downloadUrl);
            // Example: appVersion 2.1.0 gives update.2.1.0.zip inside updateFileDir.
            var filename = string.Format("update.{0}.zip", this.appVersion);
            var filepath = Path.Combine(updateFileDir, filename);
            Logger.Info("将保存到以下目录：{0}", filepath);

            WebClient client = new WebClient();
            client.DownloadProgressChanged +=(sender, e) => {
                UpdateProgress(e.BytesReceived, e.TotalBytesToReceive);
            };
            // DownloadData holds the whole package in memory before anything is written to disk.
            var fileBuffer = client.DownloadData(new Uri(this.downloadUrl));
            Logger.Info("更新包下载完成");
            SaveZipFile(fileBuffer, filepath);
            Logger.Info("开始更新程序...");
            var filetemp = Path.Combine(updateFileDir, "temp");
            // The temp folder is not emptied first, so files left from an earlier run are copied
            // along with the new package contents.
            if (!Directory.Exists(filetemp))
            {
                Directory.CreateDirectory(filetemp);
            }
            Logger.Info("创建临时目录：{0}", filetemp);
            Logger.Info("解压：{0}到临时目录{1}", filepath, filetemp);
            UnZipFile(filepath, filetemp);
            Logger.Info("开始移动文件/目录：从{0}到{1}", filetemp, this.appDir);
            CopyDirectory(filetemp, this.appDir);
            Logger.Info("移动文件/目录完成");


            Logger.Info("清空缓存文件夹");
            //清空目录
            var directories = Directory.EnumerateDirectories(Path.GetDirectoryName(Path.GetFullPath(updateFileDir)));
            foreach (var directory in directories)
            {
                if (!directory.ToLower().Equals(Path.GetFullPath(updateFileDir).ToLower()))
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        private static void SaveZipFile(byte[] data, String filepath)
        {
            Logger.Info("保存文件流到磁盘：{0}", filepath);
            if (System.IO.File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            // Any existing file was deleted just above, so writing starts from an empty file.
            BinaryWriter bw = new BinaryWriter(new FileStream(filepath, FileMode.OpenOrCreate));
            bw.Write(data);
            bw.Flush();
            bw.Close();
        }

        private static void UnZipFile(String zipFilePath, String targetDir)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    var path = Path.Combine(targetDir, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Directory entries have an empty Name, so for them only the folder is
                    // created; other entries overwrite any existing file at the target path.
                    if (entry.Name != "")
                    {
                        entry.ExtractToFile(path, true);
                    }
                }
            }
        }
        public void UpdateProgress(long current, long total)
        {
            // The percentage is truncated to an integer; for example, 512 of 2048 bytes gives 25%.
            string s = (((int)(current * 100f / total))).ToString()+"%";
            Logger.Info("更新包已下载：{0}", s);
        }
        public void CopyDirectory(string sourceDirName, string destDirName)
        {
            try
            {
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                    File.SetAttributes(destDirName, File.GetAttributes(sourceDirName));
                }

                if (destDirName[destDirName.Length - 1] != Path.DirectorySeparatorChar)
                    destDirName = destDirName + Path.DirectorySeparatorChar;

                string[] files = Directory.GetFiles(sourceDirName);
                foreach (string file in files)
                {
                    File.Copy(file, destDirName + Path.GetFileName(file), true);
                    // Copied files are reset to Normal attributes, which clears read-only or
                    // hidden flags carried over from the package.
                    File.SetAttributes(destDirName + Path.GetFileName(file), FileAttributes.Normal);
                }

                string[] dirs = Directory.GetDirectories(sourceDirName);
                foreach (string dir in dirs)
                {
                    // The recursion mirrors the source tree; for example, temp\bin\x.dll lands in
                    // appDir\bin\x.dll.
                    CopyDirectory(dir, destDirName + Path.GetFileName(dir));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Each recursion level logs the exception before rethrowing it, so one failure can
                // appear several times in the log before DoUpdate logs it again.
                throw;
            }
        }
    }

}
