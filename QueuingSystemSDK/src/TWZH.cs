/*
 * Wraps a native UDP display library and a few gdi32 and user32 calls, with small helpers around
 * them. AddMessage keeps a bounded first-in-first-out text queue in the static fields MessageQueue
 * and QueueSize. CreateImage builds a black bitmap. SendImage draws a caller's bitmap onto a
 * native drawing context made by GDCCreate, then sends it with NetSendPicOnceNew9G. Sends are
 * serialized by locker, and each attempt is timestamped in LastSend.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace QueuingSystemSDK
{
    public class TWZH
    {
        /// <summary>
        /// Stays null until the first AddMessage call with a positive size; QueueSize holds the
        /// size passed to the latest call.
        /// </summary>
        public static Queue<string> MessageQueue;
        public static int QueueSize;

        //   断开连接
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetShut(int LocalPort, String DescIP, int Index);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetPicSendData(int LocalPort, String DescIP, int CommandByte, byte[] buff, int Width, int Height, int PColorSign, int SendMode);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetListSend(int LocalPort, String DescIP, byte[] buff, int buffsize, int bufflen);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetPicSendOnce(int LocalPort, String DescIP, byte[] buff, int Width, int Height, int PColorSign, int SendMode, int showmode, int showspeed, int showtime);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int GetArrayFromPic(IntPtr GDC, byte[] buff, int Width, int Height, int PColorSign);

        //   int NetSendPicOnce(int LocalPort,string DescIP,void * GDC,int Width,int Height,
        //   int PColorSign,int SendMode,int ShowMode,int ShowSpeed,int ShowTime);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetSendPicOnce(int LocalPort, String DescIP, IntPtr GDC, int Width, int Height, int PColorSign, int SendMode, int ShowMode, int ShowSpeed, int ShowTime);

        //   int NetPicSendOnceNew(int LocalPort,string DescIP,void * GDC,int X,int Y,
        //   int Width,int Height,
        //   int PColorSign,int SendMode,int ShowMode,int ShowSpeed,int ShowTime);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetPicSendOnceNew(int LocalPort, String DescIP, IntPtr GDC, int X, int Y,
            int Width, int Height,
            int PColorSign, int SendMode, int ShowMode, int ShowSpeed, int ShowTime);

        //   int NetSendPicOnceNew9G(int LocalPort,string DescIP,void * GDC,
        //   int ScrNo,int X,int Y,int Width,int Height,int PicWidth,int PicHeight,
        //   int PColorSign,int SendMode,int showmode,int showspeed,int showtime,int Pagetime);

        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetSendPicOnceNew9G(int LocalPort, String DescIP, IntPtr GDC,
            int ScrNo, int X, int Y, int Width, int Height, int PicWidth, int PicHeight,
            int PColorSign, int SendMode, int showmode, int showspeed, int showtime, int Pagetime);

        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetSendPicData(int LocalPort, string DescIP, int CommandByte, IntPtr GDC, int Width, int Height, int PColorSign, int SendMode);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetCheckDateTime(int LocalPort, string DescIP, int checkValue);

        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetSetAutoOpen(int LocalPort, string DescIP, int openHour, int openMinute, int closeHour, int closeMinute, int autoRule);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr GDCCreate(int Width, int Height);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int DrawRectString(IntPtr GDC, string UserData, string FontName, int FontSize, int FontColor, int Left, int Top, int Width, int Height);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetSetLightness(int LocalPort, String DescIP, int lightValue);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetIPSet(int LocalPort, string DescIP, int NewPort, string NewIP);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int NetCardParamGet(int LocalPort, string DescIP, byte[] buff);
        [DllImport(@"Lib\TWZH\EV_SocketUdpDll.dll", CharSet = CharSet.Ansi)]
        public static extern int ClearMemory();
        [DllImport("gdi32")]
        public static extern long BitBlt(IntPtr hDestDC, long x, long y, long nWidth, long
        nHeight, IntPtr hSrcDC, long xSrc, long ySrc, long dwRop);
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr HDC);

        public static bool HasNew = false;
        /// <summary>
        /// Held for the whole draw, send and ClearMemory sequence in SendImage, so two pictures are
        /// never drawn or sent at the same time through this class.
        /// </summary>
        public static Object locker = new Object();

        /// <summary>
        /// Each call overwrites QueueSize. Oldest entries are dropped until the queue fits. For
        /// example, a queue holding three texts called with size 2 grows to four and then dequeues
        /// twice, leaving the two newest.
        /// </summary>
        public static void AddMessage(string _Text, int _QueueSize)
        {
            QueueSize = _QueueSize;
            // A zero or negative size stores 0 and returns without enqueueing the text and without
            // trimming what is already queued.
            if (QueueSize <= 0)
            {
                QueueSize = 0;
                return;
            }
            if (MessageQueue == null)
            {
                MessageQueue = new Queue<string>();
            }
            MessageQueue.Enqueue(_Text);
            while (MessageQueue.Count > QueueSize)
            {
                MessageQueue.Dequeue();
            }
        }


        /// <summary>
        /// The caller owns the returned bitmap; only the Graphics used to paint it is disposed
        /// here.
        /// </summary>
        public static Image CreateImage(int wid, int high)
        {
            Bitmap bmp = new Bitmap(wid, high);
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(Brushes.Black, 0, 0, wid, high);
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// Starts at the time the type is first initialized, so it holds a value before any send.
        /// </summary>
        public static DateTime LastSend = DateTime.Now;
        /// <summary>
        /// Returns 0 once the picture is sent; a failure is thrown as LEDException.
        /// </summary>
        public static int SendImage(int LocalPort, string Host, int Width, int Height, Bitmap p, byte screenno = 1, int X = 0, int Y = 0)
        {
            try
            {
                lock (locker)
                {
                    try
                    {
                        // Writes a copy of the outgoing picture to debug.png in the current
                        // working directory, replacing it on each call. Any failure is swallowed
                        // so it cannot stop the send.
                        p.Save("debug.png");
                    }
                    catch (Exception)
                    {
                    }
                    // The handle from GDCCreate is treated as a device context, so
                    // Graphics.FromHdc can paint the bitmap onto it at the top-left corner before
                    // sending.
                    IntPtr GDC1 = GDCCreate(Width, Height);
                    using (Graphics g = Graphics.FromHdc(GDC1))
                    {
                        g.DrawImage(p, 0, 0);
                        g.Save();
                    }
                    // Width and Height serve as both the display area and the picture size. The
                    // native return value is discarded, so a device-side refusal does not change
                    // the result of this method.
                    NetSendPicOnceNew9G(LocalPort, Host, GDC1, screenno, X, Y, Width, Height, Width, Height, 2, 2, 0, 2, 0, 0);
                    // Called after every send while the lock is still held, before another thread
                    // can draw into a new context.
                    ClearMemory();
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the lock, including one from the native calls, reaches the
                // caller as LEDException, keeping the message and the original exception as its
                // inner exception.
                throw new LEDException(ex.Message, ex);
            }
            finally
            {
                // Updated in finally, so LastSend records the last attempt, even one that failed.
                LastSend = DateTime.Now;
                // Forces a collection after every call, whether it succeeded or threw.
                GC.Collect();
            }
            // Reached only when no exception was raised, so a return value of 0 means the send
            // call completed.
            return 0;
        }
    }
}
