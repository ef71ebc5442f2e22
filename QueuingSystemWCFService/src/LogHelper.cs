/*
 * Process-wide singleton that writes text at Info level through a log4net logger named after
 * WCFService.
 */
using log4net;

namespace QueuingSystemWCFService
{
    /// <summary>
    /// 服务日志（log4net）
    /// </summary>
    public class LogHelper
    {
        private static readonly LogHelper instance = new LogHelper();
        private readonly ILog logger = LogManager.GetLogger(typeof(WCFService));

        public static LogHelper GetLogHelper()
        {
            return instance;
        }

        public void CreateLog(string text)
        {
            logger.Info(text);
        }
    }
}
