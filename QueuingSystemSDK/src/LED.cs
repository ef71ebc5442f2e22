/*
 * Drives LED signs through a native serial-port library: each public call opens a port with fixed
 * settings of 9600 baud, the byte held in par, 8 data bits and 1 stop bit, then sends one text and
 * closes the port again. CK16A and CK16B are identical wrappers bound to separate copies of the
 * library under different folders, so each can load its own native build. SendText runs its
 * open-send-close sequence under its class's public locker, while Open does not take the lock.
 * Both methods log any exception, rethrow it wrapped in LEDException, and otherwise return 0
 * without looking at the native return values.
 */
using System.Runtime.InteropServices;

namespace QueuingSystemSDK
{
    /// <summary>
    /// CK16系列LED屏
    /// </summary>
    public class CK16A
    {
        /// <summary>
        /// These declarations map entry points of the native library; a library file that cannot be
        /// found or an entry point that is missing shows up as an exception at the first call,
        /// which Open and SendText catch and wrap.
        /// </summary>
        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern long SendDatafun(int comport, int bps, int address,
            string senddata, int color, int showMode, int showSpeed, int showTime);

        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern long picSend(long mm_handle, long address,
            long commandbyte, string senddata, long color);

        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern long plainSend(long mm_handle, long address,
            long plainnum, byte plainData, long sendplainDatenum);

        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern int portOpen(int com, int bps, byte par, byte dbit, byte sbit);

        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern int portClose(long mm_handle, long bps, long plainnum,
            byte par, byte dbit, byte sbit);

        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern int SendDataZHLine(int comport, int bps, int address,
            string sendData, int color);

        [DllImport(@"Lib\CK16A\dlltpzp.dll")]
        private static extern int dataSendgen(int mm_handle, int address, int
            commandbyte, string sendData, int color, int showMode, int showSpeed, int showTime);

        /// <summary>
        /// One logger per class, so messages from CK16A and CK16B can be told apart by logger name.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(CK16A));

        /// <summary>
        /// 打开COM口
        /// </summary>
        /// <param name="com">COM口:1,2,3,...,16</param>
        /// <param name="address">LED地址:1-255,255为广播地址,无论STA拨码是多少都可以接收此地址信息</param>
        /// <param name="text">文本内容,控制字:[Q]表示汉字内码;[X] 高速模式;[H]慢速;[Bn]调节屏体中部的音响频率;[Cn]调节媒体音量,n:00-FF;[E]传显示结束信息</param>
        /// <returns></returns>
        public static int Open(int com, int address, string text)
        {
            try
            {
                // The port is closed again once the text is sent, as SendText does.
                int mm_handle = portOpen(com, bps, par, dbit, sbit);
                // Sends through the handle from portOpen with command byte 1 and fixed color,
                // mode, speed and time values; return values are ignored, so only a thrown
                // exception interrupts the open-send-close sequence.
                dataSendgen(mm_handle, address, 1, text, 19, 7, 16, 255);
                portClose(mm_handle, bps, 0, par, dbit, sbit);
            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
                // Callers see LEDException carrying the original message, with the original
                // exception kept as the inner exception; the full details have already gone to the
                // log.
                throw new LEDException(ex.Message, ex);
            }

            return 0;
        }

        /// <summary>
        /// Static initializers run before any static member of the class is used, so these settings
        /// are ready for Open even though they are declared after it; every call shares them.
        /// </summary>
        private static int bps = 9600;//2400, 4800, 9600, 19200
        private static byte par = 0x6E;
        private static byte dbit = 8;
        private static byte sbit = 1;
        /// <summary>
        /// Public so other code can serialize its own port work with SendText; CK16A and CK16B each
        /// own a separate lock, so calls to the two classes can still run at the same time.
        /// </summary>
        public static object locker = new object();
        /// <summary>
        /// 发送文本
        /// </summary>
        /// <param name="com">COM口:1,2,3,...,16</param>
        /// <param name="address">LED地址:1-255,255为广播地址,无论STA拨码是多少都可以接收此地址信息</param>
        /// <param name="text">文本内容,控制字:[Q]表示汉字内码;[X] 高速模式;[H]慢速;[Bn]调节屏体中部的音响频率;[Cn]调节媒体音量,n:00-FF;[E]传显示结束信息</param>
        /// <returns></returns>
        public static int SendText(int com, int address, string text)
        {
            try
            {
                // Holds the lock across open, send and close so two threads cannot interleave
                // these steps on the port.
                lock (locker)
                {
                    logger.Debug("portOpen");
                    long mm_handle = portOpen(com, bps, par, dbit, sbit);
                    logger.DebugFormat("mm_handle：{0}", mm_handle);
                    logger.DebugFormat("com：{0},bps:{1},address:{2},text:{3}", com, bps, address, text);
                    // Unlike Open, this passes the COM number and baud rate rather than the handle
                    // from portOpen, along with the address and a fixed color value.
                    SendDataZHLine(com, bps, address, text, 19);
                    logger.Debug("SendDataZHLine complete.");
                    // Closing inside the lock means the next caller reopens the port only after
                    // this one has released it.
                    portClose(mm_handle, bps, 0, par, dbit, sbit);
                    logger.Debug("portClose complete.");
                }

            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
                throw new LEDException(ex.Message, ex);
            }

            return 0;
        }
    }


    /// <summary>
    /// CK16系列LED屏
    /// </summary>
    public class CK16B
    {
        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern long SendDatafun(int comport, int bps, int address,
            string senddata, int color, int showMode, int showSpeed, int showTime);

        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern long picSend(long mm_handle, long address,
            long commandbyte, string senddata, long color);

        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern long plainSend(long mm_handle, long address,
            long plainnum, byte plainData, long sendplainDatenum);

        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern int portOpen(int com, int bps, byte par, byte dbit, byte sbit);

        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern int portClose(long mm_handle, long bps, long plainnum,
            byte par, byte dbit, byte sbit);

        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern int SendDataZHLine(int comport, int bps, int address,
            string sendData, int color);

        [DllImport(@"Lib\CK16B\dlltpzp.dll")]
        private static extern int dataSendgen(int mm_handle, int address, int
            commandbyte, string sendData, int color, int showMode, int showSpeed, int showTime);
        /// <summary>
        /// Same open-send-close contract as CK16A; only the library folder and the logger name
        /// differ.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(CK16B));

        /// <summary>
        /// 打开COM口
        /// </summary>
        /// <param name="com">COM口:1,2,3,...,16</param>
        /// <param name="address">LED地址:1-255,255为广播地址,无论STA拨码是多少都可以接收此地址信息</param>
        /// <param name="text">文本内容,控制字:[Q]表示汉字内码;[X] 高速模式;[H]慢速;[Bn]调节屏体中部的音响频率;[Cn]调节媒体音量,n:00-FF;[E]传显示结束信息</param>
        /// <returns></returns>
        public static int Open(int com, int address, string text)
        {
            try
            {
                // The port is closed again once the text is sent, as SendText does.
                int mm_handle = portOpen(com, bps, par, dbit, sbit);
                dataSendgen(mm_handle, address, 1, text, 19, 7, 16, 255);
                portClose(mm_handle, bps, 0, par, dbit, sbit);
            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
                throw new LEDException(ex.Message, ex);
            }

            return 0;
        }
        private static int bps = 9600;//2400, 4800, 9600, 19200
        private static byte par = 0x6E;
        private static byte dbit = 8;
        private static byte sbit = 1;
        public static object locker = new object();
        /// <summary>
        /// 发送文本
        /// </summary>
        /// <param name="com">COM口:1,2,3,...,16</param>
        /// <param name="address">LED地址:1-255,255为广播地址,无论STA拨码是多少都可以接收此地址信息</param>
        /// <param name="text">文本内容,控制字:[Q]表示汉字内码;[X] 高速模式;[H]慢速;[Bn]调节屏体中部的音响频率;[Cn]调节媒体音量,n:00-FF;[E]传显示结束信息</param>
        /// <returns></returns>
        public static int SendText(int com, int address, string text)
        {
            try
            {
                lock (locker)
                {
                    logger.Debug("portOpen");
                    long mm_handle = portOpen(com, bps, par, dbit, sbit);
                    logger.DebugFormat("mm_handle：{0}", mm_handle);
                    logger.DebugFormat("com：{0},bps:{1},address:{2},text:{3}", com, bps, address, text);
                    SendDataZHLine(com, bps, address, text, 19);
                    logger.Debug("SendDataZHLine complete.");
                    portClose(mm_handle, bps, 0, par, dbit, sbit);
                    logger.Debug("portClose complete.");
                }
            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
                throw new LEDException(ex.Message, ex);
            }

            return 0;
        }
    }
}
