// Stands in for the counter's rating tablet (the tablet app listening on TCP 9500).
// Usage: mono RatingTablet.exe [port, default 9500] [rating given to each evaluate, default 5]
// Listens on 127.0.0.1:<port> until Enter (or until killed when there is no console input).
using System;
using System.Threading;

namespace RatingTablet
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9500;
            using (Tablet tablet = new Tablet(port))
            {
                tablet.Grade = args.Length > 1 ? int.Parse(args[1]) : 5;
                tablet.Received += f =>
                {
                    string text = f.Message == null ? "" : f.Message.ToString(Newtonsoft.Json.Formatting.None);
                    Console.WriteLine("cmd {0} msgId {1}: {2}{3}", f.Cmd, f.MsgId, f.Screen != null ? "screen " + f.Screen.Length + " bytes " : "",
                        text.Length > 300 ? text.Substring(0, 300) : text);
                };
                tablet.Start();
                Console.WriteLine("Rating tablet stand-in on 127.0.0.1:{0}", port);
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
