/*
 * Starts the queuing service under the Windows service control manager or as a console process. In
 * console mode it runs until a line is read from standard input or, under Mono, SIGTERM arrives,
 * and then it stops the same service instance.
 */
using Mono.Unix;
using Mono.Unix.Native;
using System;
using System.ServiceProcess;
using System.Threading;

namespace QueuingSystemService
{
    static class Program
    {
        /// <summary>
        /// Windows 服务控制管理器启动时作为服务运行；否则在控制台运行，回车或 SIGTERM 停止
        /// </summary>
        static void Main(string[] args)
        {
            var service = new QueuingService();
            if (!Environment.UserInteractive && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                ServiceBase.Run(service);
                return;
            }

            service.StartConsole();
            Console.WriteLine("QueuingSystemService started, press Enter to stop");
            var enter = new ManualResetEvent(false);
            // ReadLine returns null at end of input, so a closed stdin never sets the event. The
            // background flag keeps this reader thread from holding the process open.
            new Thread(() => { if (Console.ReadLine() != null) enter.Set(); }) { IsBackground = true }.Start();
            WaitForStop(enter);
            service.StopConsole();
        }

        static void WaitForStop(WaitHandle enter)
        {
            if (Type.GetType("Mono.Runtime") == null)
                enter.WaitOne();
            else
                WaitForStopOnMono(enter);
        }

        static void WaitForStopOnMono(WaitHandle enter)
        {
            var sigterm = new UnixSignal(Signum.SIGTERM);
            while (!enter.WaitOne(200) && !sigterm.IsSet)
            {
            }
        }
    }
}
