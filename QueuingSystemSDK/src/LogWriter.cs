/*
 * Logging helpers. SysAppEventWriter writes to the Windows Application event log and creates the
 * source on first use. SysConstFileName builds daily log paths in the Log folder of the program
 * directory. FileLogWriter appends lines to text files through one shared instance.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 写 Windows 事件日志
    /// </summary>
    public static class SysAppEventWriter
    {
        public static void WriteEvent(string source, int eventId, string message, EventLogEntryType type)
        {
            try
            {
                // Checking for or creating a source usually needs administrator rights. Any
                // failure here is swallowed, so logging never throws to the caller.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, "Application");
                }
                EventLog.WriteEntry(source, message, type, eventId);
            }
            catch (Exception)
            { }
        }
    }

    /// <summary>
    /// 系统日志文件名：Log 目录下按日期（可加前缀）
    /// </summary>
    public static class SysConstFileName
    {
        public static string SysLogFileName(string prefix)
        {
            // The name is the prefix followed by today's date as yyyyMMdd, so each day starts a
            // new file.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", prefix + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }
    }

    /// <summary>
    /// 文本日志
    /// </summary>
    public class FileLogWriter
    {
        public static readonly FileLogWriter Instance = new FileLogWriter();

        public void WriteLogFile(string fileName, string message, bool withTime)
        {
            // Locking the shared instance keeps lines written from different threads of this
            // process from interleaving.
            lock (this)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.AppendAllText(fileName, (withTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") : "") + message + Environment.NewLine);
            }
        }
    }
}
