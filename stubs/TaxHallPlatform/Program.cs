// Stands in for the remote tax-hall platform (REALNAME_CHECK_API).
// Usage: mono TaxHallPlatform.exe [port, default 8850] [data file, default platform.json beside the exe]
// Serves http://127.0.0.1:<port>/ until Enter (or until killed when there is no console input).
using System;
using System.Threading;

namespace TaxHallPlatform
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8850;
            using (Platform platform = new Platform(port, args.Length > 1 ? args[1] : null))
            {
                platform.Start();
                Console.WriteLine("Tax-hall platform stand-in on http://127.0.0.1:{0}/ (REALNAME_CHECK_API)", port);
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
