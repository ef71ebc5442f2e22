// Stands in for System.Speech.Synthesis.SpeechSynthesizer (SAPI, not in Mono): Speak and SpeakAsync, as
// SpeakControl calls them. Each utterance is spoken by espeak-ng into its own wav file in the folder that the
// program's config names (appSettings "SpeechFolder").
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace System.Speech.Synthesis
{
    public sealed class SpeechSynthesizer : IDisposable
    {
        private static int count;

        public void Speak(string textToSpeak)
        {
            using (Process process = Start(textToSpeak))
            {
                process.WaitForExit();
            }
        }

        public void SpeakAsync(string textToSpeak)
        {
            Process process = Start(textToSpeak);
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) => process.Dispose();
        }

        private static Process Start(string text)
        {
            string folder = ConfigurationManager.AppSettings["SpeechFolder"];
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref count) + ".wav");
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng", "--stdin -w \"" + file + "\"") { UseShellExecute = false, RedirectStandardInput = true };
            Process process = Process.Start(info);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
            process.StandardInput.Close();
            return process;
        }

        public void Dispose()
        {
        }
    }
}
