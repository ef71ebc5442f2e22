// Stands in for the remote update server (CLIENT_UPDATE).
// Usage: mono UpdateServer.exe <port> <package folder>
// Serves http://127.0.0.1:<port>/ until Enter (or until killed when there is no console input).
using System;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            using (Server server = new Server(port, args[1]))
            {
                server.Start();
                Console.WriteLine("Update server stand-in on http://127.0.0.1:{0}/ serving {1}", port, args[1]);
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
