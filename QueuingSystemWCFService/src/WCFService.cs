/*
 * Exposes the service contract: speech and LED requests go to two controllers shared by every
 * instance, while push, pull, acknowledge and commit calls pass straight through to the message
 * queue held by QueuingSystemService.
 */
using QueuingSystemSDK;
namespace QueuingSystemWCFService
{
    public class WCFService : IWCFService
    {
        /// <summary>
        /// Static, so every service instance and every call shares the same speech and LED
        /// controller.
        /// </summary>
        private static SpeakControl speak = new SpeakControl();
        private static LedControl led = new LedControl();
        public int Read(string text)
        {
            LogHelper.GetLogHelper().CreateLog(string.Format("接受同步语音通知。内容：{0}", text));
            // Only queues the text; unlike ReadAsync, no read call follows here, and 0 is returned
            // regardless.
            speak.Add(text);
            return 0;
        }
        public int ReadAsync(string text)
        {
            LogHelper.GetLogHelper().CreateLog(string.Format("接受异步语音通知。内容：{0}", text));
            var speakItem = speak.Add(text);
            // Reads the item Add just returned, so Add must come first.
            speak.ReadAsync(speakItem);
            return 0;
        }
        public int Send(System.Collections.Generic.List<LedClient> clients,string text)
        {
            try
            {
                led.Send(clients, text);
            }
            catch (System.Exception ex)
            {
                // Failures are swallowed: logged to the file log and the Windows event log, and
                // the caller still gets 0.
                LogHelper.GetLogHelper().CreateLog(ex.Message);
                LogHelper.GetLogHelper().CreateLog(ex.StackTrace);
                System.Diagnostics.EventLog.WriteEntry("QueuingSystemService", ex.ToString());
            }
            return 0;
        }
        public Notification Push(string topic, string channel, string command, string data)
        {
            return QueuingSystemService.MsgQueueInstance.Push(topic, channel, command, data);
        }
        public Notification Pull(string topic, string channel)
        {
            return QueuingSystemService.MsgQueueInstance.Pull(topic, channel, 0);
        }
        public int Acknowledge(string guid)
        {
            return QueuingSystemService.MsgQueueInstance.Acknowledge(guid);
        }
        public int Commit(string guid)
        {
            return QueuingSystemService.MsgQueueInstance.Commit(guid);
        }
        public int CommitAll(string topic, string channel)
        {
            return QueuingSystemService.MsgQueueInstance.CommitAll(topic, channel);
        }
    }
}
