/*
 * Text-to-speech queue. Add enqueues an item for a background thread that speaks items one at a
 * time in order, while ReadAsync starts speaking a given item at once without waiting. Both paths
 * atomically swap the taken flag, so each item is spoken at most once, and an item read early is
 * skipped when the worker reaches it.
 */
using System.Collections.Concurrent;
using System.Speech.Synthesis;
using System.Threading;

namespace QueuingSystemWCFService
{
    /// <summary>
    /// 语音播报：Add 排队，后台线程按顺序播报；ReadAsync 立即播报该项，不等待
    /// </summary>
    public class SpeakControl
    {
        public class SpeakItem
        {
            public string Text { get; set; }
            internal int taken;
        }

        private readonly BlockingCollection<SpeakItem> queue = new BlockingCollection<SpeakItem>();
        private readonly SpeechSynthesizer synthesizer = new SpeechSynthesizer();

        public SpeakControl()
        {
            new Thread(Work) { IsBackground = true }.Start();
        }

        public SpeakItem Add(string text)
        {
            var item = new SpeakItem { Text = text };
            queue.Add(item);
            return item;
        }

        public void ReadAsync(SpeakItem item)
        {
            if (Interlocked.Exchange(ref item.taken, 1) == 0)
            {
                synthesizer.SpeakAsync(item.Text);
            }
        }

        private void Work()
        {
            foreach (var item in queue.GetConsumingEnumerable())
            {
                if (Interlocked.Exchange(ref item.taken, 1) == 0)
                {
                    synthesizer.Speak(item.Text);
                }
            }
        }
    }
}
