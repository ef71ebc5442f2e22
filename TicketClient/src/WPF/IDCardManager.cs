/*
 * Polls a card reader once a second on a System.Timers.Timer and passes each card with a non-empty
 * Name to whoever set OnProcessCompleted. Each tick stops the timer before reading, so reads never
 * overlap. Empty reads, nameless cards and errors restart the timer. A successful read leaves it
 * stopped until Start is called again. The timer, the last card and the callback are static, so
 * all callers share one scanner.
 */
using log4net;
using QueuingSystemSDK;
using System;
using System.Timers;

namespace TicketClient.WPF
{
    public class IDCardManager
    {
        static ILog logger = log4net.LogManager.GetLogger(typeof(IDCardManager));
        public static Timer IDCardWatcher = null;
        public static IDCard card = null;
        /// <summary>
        /// Raised on the timer's thread pool thread, not the UI thread, with the card as sender;
        /// handlers that touch WPF controls must dispatch the work themselves.
        /// </summary>
        public static EventHandler OnProcessCompleted;

        /// <summary>
        /// 开始身份证扫描
        /// </summary>
        public  static void Start()
        {
            if (IDCardWatcher == null)
            {
                IDCardWatcher = new Timer();
            }
            IDCardWatcher.Interval = 1000;
            // Removing the handler before adding it keeps a single subscription when Start is
            // called again on the same timer.
            IDCardWatcher.Elapsed -= new ElapsedEventHandler(IDCardWatcher_Tick);
            IDCardWatcher.Elapsed += new ElapsedEventHandler(IDCardWatcher_Tick);
            IDCardWatcher.Start();
            GC.Collect();
        }

        public static void Stop()
        {
            if(IDCardWatcher != null)
                IDCardWatcher.Stop();
        }

        /// <summary>
        /// 身份证扫描触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void IDCardWatcher_Tick(object sender, ElapsedEventArgs e)
        {
            //1 停止身份证扫描
            IDCardWatcher.Stop();
            try
            {
                //针对身份证
                card = TicketClient.Driver.IDCardHelper.Read();
                if (card != null)
                {
                    if (string.IsNullOrEmpty(card.Name))
                    {
                        IDCardWatcher.Start();
                        return;
                    }
                    WinAPI.LastCardReadTime = DateTime.Now;
                    //触发成功扫描的消息
                    TriggerProcessCompleted(card);
                }
                else
                {                    
                    //1 重启身份证扫描
                    IDCardWatcher.Start();
                }
            }
            catch (IdCardException ex)
            {
                logger.Error(ex);
                // Elapsed runs off the UI thread, so the message is shown through the application
                // dispatcher. Invoke waits for that call to finish before the timer restarts.
                System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show("提示", ex.Message, true));
                IDCardWatcher.Start();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show("异常", ex.Message, true));
                IDCardWatcher.Start();
            }
        }
        
         public static void TriggerProcessCompleted(IDCard card)
        {
            IDCardWatcher.Stop();
            if (OnProcessCompleted != null)
            {
                OnProcessCompleted(card, new EventArgs());
            }
        }
    }
}
