/*
 * Gives the kiosk's idle time as the smaller of two ages: the time since the last Windows input
 * and the time since LastCardReadTime. A card read therefore resets idleness just as a touch does.
 */
using System;
using System.Runtime.InteropServices;

namespace TicketClient.WPF
{
    public static class WinAPI
    {
        /// <summary>
        /// 最近一次读到身份证的时间；读卡也算一次操作
        /// </summary>
        public static DateTime LastCardReadTime = DateTime.MinValue;

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// 距最近一次键盘、鼠标、触摸输入或读卡的毫秒数
        /// </summary>
        public static long GetLastInputTime()
        {
            LASTINPUTINFO info = new LASTINPUTINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);
            // The arithmetic stays in uint, so it wraps with the tick counter: TickCount 5000
            // minus dwTime 4294967000 gives 5296. If the call fails, idle is 0, which counts as
            // just used.
            long idle = GetLastInputInfo(ref info) ? (uint)Environment.TickCount - info.dwTime : 0L;
            // While LastCardReadTime is still MinValue, this term is huge, so the input age wins.
            return Math.Min(idle, (long)(DateTime.Now - LastCardReadTime).TotalMilliseconds);
        }
    }
}
