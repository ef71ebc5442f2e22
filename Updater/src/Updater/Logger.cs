/*
 * Writes timestamped text lines to per-day, per-level log files under the machine-wide application
 * data folder, and lists and reads those files. Every public logging method funnels into Write,
 * which calls CleanUp, builds the file path from LogPath and appends under a byte-range lock so
 * that concurrent writers opening the same file keep their entries apart. RootPath and LogPath
 * create their folders on first use. Write swallows every file error, so a failed write is
 * silently lost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Updater
{
    public class Logger
    {
        /// <summary>
        /// Days of logs kept, counted back from the newest log file's creation time rather than
        /// from today.
        /// </summary>
        public static int StoreDays=7;
        private static string _rootpath;
        public const string EVENT_SOURCE_LOGNAME = "QueuingSystem";

        public static string RootPath
        {
            get
            {
                if (string.IsNullOrEmpty(_rootpath))
                {
                    // Resolves to the machine-wide application data folder plus QueuingSystem and
                    // is cached after the first call.
                    _rootpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), EVENT_SOURCE_LOGNAME);
                    if (!Directory.Exists(_rootpath))
                    {
                        Directory.CreateDirectory(_rootpath);
                    }
                }
                return _rootpath;
            }
        }
        public static string LogPath
        {
            get
            {
                // Recomputed and checked on every access; with an entry assembly named Updater
                // this gives RootPath\Updater\Log.
                string path = Path.GetFullPath(Path.Combine(RootPath, ModuleName + "/Log"));
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        public static string ModuleName
        {
            get
            {
                var moduleName = "unknown";
                if (Assembly.GetEntryAssembly() != null && !string.IsNullOrEmpty(Assembly.GetEntryAssembly().FullName))
                {
                    moduleName = Assembly.GetEntryAssembly().FullName;
                    // The full name has the form "Name, Version=..., Culture=...,
                    // PublicKeyToken=...", so its first comma-separated part is the simple
                    // assembly name.
                    moduleName = moduleName.Split(',')[0];
                }
                return moduleName;
            }
        }
       
        /// <summary>
        /// Maps the start offset of each byte range this process has locked to that range's length,
        /// so Write can skip past ranges already taken.
        /// </summary>
        static Dictionary<long, long> lockDic = new Dictionary<long, long>();
        
        private static void CleanUp()
        {
            // Skips cleanup once a cleanup task has recorded today's date. LastCleanDay starts at
            // DateTime.MinValue, so the first write triggers a cleanup.
            if (LastCleanDay.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                return;

            var task = new Task(() => {
                LastCleanDay = DateTime.Now;
                var dir = new DirectoryInfo(LogPath);
                var files = dir.GetFiles("*.log");
                if (files != null && files.Count() > 0)
                {
                    var maxdate = files.OrderByDescending(o => o.CreationTime).FirstOrDefault().CreationTime;
                    // Example: with StoreDays 7 and the newest log created on day 10, files
                    // created before day 3 are deleted.
                    var timeline = maxdate.AddDays(-StoreDays);
                    var deleteFiles = files.Where(f => f.CreationTime < timeline);
                    lock (cleanlock)
                    {
                        if (deleteFiles.Count() > 0)
                        {
                            foreach (var fi in deleteFiles)
                            {
                                try
                                {
                                    // A delete that fails, for example because another writer has
                                    // the file open, is ignored and the file is tried again at a
                                    // later cleanup.
                                    fi.Delete();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            });
            task.Start();
        }

        static Object cleanlock = new Object();
        static DateTime LastCleanDay = DateTime.MinValue;

        public static List<FileInfo> ListLogFile()
        {
            List<FileInfo> ret = new List<FileInfo>();
            try
            {
                DirectoryInfo folder = new DirectoryInfo(LogPath);
                // Returns every file in the log folder, not only .log files, or an empty list if
                // the folder cannot be read.
                ret = folder.GetFiles().ToList();
            }
            catch (Exception)
            {
            }
            return ret;
        }

        public static string ReadLogFile(string logLevel, string date)
        {
            string result = string.Empty;
            try
            {
                // date is expected as yyyyMMdd and logLevel as a level such as Info, matching the
                // names Write creates. Errors come back as the result text instead of being
                // thrown.
                result = File.ReadAllText(Path.Combine(LogPath, string.Format("{0}-{1}.log", date, logLevel)));
            }
            catch (FileNotFoundException)
            {
                result = string.Format("{0}-{1}.log is not exist.", date, logLevel);
            }
            catch (Exception ex)
            {
                result = ex.ToString();
            }
            return result;
        }
        private static void Write(string content,string logLevel,bool reportToServer=true)
        {
            try
            {
                CleanUp();
                //每天生成单独的文件时，用这个
                string path = Path.Combine(LogPath, string.Format("{0}-{1}.log", DateTime.Now.ToString("yyyyMMdd"), logLevel));

                var time= DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff");
                int threadId = Thread.CurrentThread.ManagedThreadId;
                // FileShare.ReadWrite lets other threads and processes open the same file at the
                // same time; the byte-range locking below keeps their appends apart.
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 8, FileOptions.Asynchronous))
                {
                    string c = string.Format("{0} [Thread-{1}] {2}{3}", time, threadId, content, Environment.NewLine);
                    byte[] value = Encoding.UTF8.GetBytes(c);
                    bool notLocked = true;
                    long length = value.Length;

                    long pos = 0L;
                    while (notLocked)
                    {
                        try
                        {
                            // Moves the candidate start to the current end of the file before
                            // locking, so each entry is appended after the existing content.
                            if (pos < fs.Length)
                            {
                                pos = fs.Length;
                                continue;
                            }
                            // Lock throws if another handle holds an overlapping range. The catch
                            // then moves pos past the ranges recorded in lockDic and the loop
                            // retries; for example, if 40 bytes are locked at offset 100, pos
                            // moves to 140.
                            fs.Lock(pos, length);
                            lock (lockDic)
                            {
                                lockDic[pos] = length;
                            }
                            notLocked = false;
                        }
                        catch (Exception)
                        {
                            lock (lockDic)
                            {
                                while (lockDic.ContainsKey(pos))
                                {
                                    pos += lockDic[pos];
                                }
                            }
                        }

                    }
                    // Writes at the reserved offset; closing the stream releases the lock.
                    fs.Seek(pos, SeekOrigin.Begin);
                    fs.Write(value, 0, value.Length);
                    fs.Close();
                }

            }
            catch (Exception)
            {
            }
        }
        public static void Debug(string content)
        {
            Write(content, "Debug");
        }
        /// <summary>
        /// content is a composite format string, and a FormatException from string.Format is raised
        /// here, before Write's error handling.
        /// </summary>
        public static void Debug(string content, params object[] args)
        {
            Write(string.Format(content, args), "Debug");

        }
        public static void Info(string content)
        {
            Write(content, "Info");
        }
        public static void Info(string content, params object[] args)
        {

            Write(string.Format(content, args), "Info");
        }
        public static void Error(string content)
        {
            Write(content, "Error");
        }
        public static void Error(string content, params object[] args)
        {

            Write(string.Format(content, args), "Error");
        }
        /// <summary>
        /// Writes up to four entries: the message and full text of the exception, then the same for
        /// its direct inner exception. Deeper inner exceptions appear only inside the ToString
        /// text.
        /// </summary>
        public static void Error(Exception exception)
        {
            Write(exception.Message, "Error");
            Write(exception.ToString(), "Error");
            if (exception.InnerException != null)
            {
                Write(exception.InnerException.Message, "Error");
                Write(exception.InnerException.ToString(), "Error");
            }

        }
        public static void Trace(string content)
        {
            Write(content, "Trace");
        }
        public static void Trace(string content, params object[] args)
        {
            Write(string.Format(content, args), "Trace");
        }
        /// <summary>
        /// TraceSql entries go to a separate file of their own level.
        /// </summary>
        public static void TraceSql(string content)
        {
            Write(content, "TraceSql");
        }
        public static void TraceSql(string content, params object[] args)
        {
            Write(string.Format(content, args), "TraceSql");
        }
    }
}
