/*
 * Drives a USB serial relay by writing fixed four-byte frames at 9600 baud. On sends one frame,
 * Off sends another, and Tick runs On then Off on a worker task, switching the relay on and
 * straight back off. Each On or Off call re-runs Load to pick the relay's device, opens the shared
 * static port, writes, and closes the port again in a finally block. Load skips any CH340 device
 * whose name is in TempHelper.AvailableDevices, so the temperature probe must be loaded first for
 * the two devices to be told apart.
 */
using log4net;
using QueuingSystemSDK.Utils;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using TicketClient.Temperature;

namespace TicketClient.Switch
{
    public class SwitchHelper
    {
        static ILog logger = LogManager.GetLogger(typeof(SwitchHelper));

        private static DevicesEntry device;
        private static SerialPort serialPort;
        public const int BaudRate = 9600;

        private static void Load()
        {
            var devices = DevicesHelper.GetDevice("USB-SERIAL CH340", "wch.cn");
            if (devices == null)
            {
                logger.Info("未匹配到USB开关设备");
                return;
            }

            foreach (var entry in devices)
            {
                // Counts temperature devices with this name; with none, this entry becomes the
                // relay, so among several candidates the last one wins. If no entry qualifies,
                // device keeps whatever it held before.
                var length = TempHelper.AvailableDevices.Where(e=> e.Name == entry.Name).ToList().Count;
                if(length==0)
                device = entry;
            }
        }
        public static string DevicePort
        {
            get
            {
                string port = string.Empty;
                if (device == null || string.IsNullOrEmpty(device.Name)) return port;
                // Pulls the port out of the parentheses in the device name: "USB-SERIAL CH340
                // (COM5)" gives "COM5", and a name without that pattern yields an empty string.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(".*\\((COM[\\d]+)\\).*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                var matcher = r.Match(device.Name);
                if (matcher.Success && matcher.Groups.Count > 1)
                {
                    port = matcher.Groups[1].Value;
                }
                return port;
            }
        }
        private static readonly object pulseLocker = new object();
        private static bool OpenPort()
        {
            try
            {
                // The port object is built once, from the first non-empty DevicePort, and then
                // reused, so a later change of device does not change the port it opens. With no
                // port object and no device, the IsOpen access throws and the catch returns false.
                if (serialPort == null && !string.IsNullOrEmpty(DevicePort))
                {
                    serialPort = new SerialPort(DevicePort, BaudRate);
                }
                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                }
                logger.Info("成功打开端口：" + serialPort.PortName);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
        private static bool ClosePort()
        {
            try
            {
                if (serialPort == null && !string.IsNullOrEmpty(DevicePort))
                {
                    serialPort = new SerialPort(DevicePort, BaudRate);
                }
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                logger.Info("成功关闭端口：" + serialPort.PortName);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        private static byte[] ToBytesFromHexString(string hexString)
        {
            // Each space-separated token is parsed as base 16, so "A0 01 01 A2" becomes the bytes
            // 0xA0, 0x01, 0x01, 0xA2. A token that is not hex throws FormatException.
            string[] sArray = hexString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] bytes = new byte[sArray.Length];
            for (int i = 0; i < sArray.Length; i++)
                bytes[i] = Convert.ToByte(sArray[i], 16);
            return bytes;
        }
        public static void On() {
            Load();
            // OpenPort's result is not checked; the IsOpen test below skips the write when opening
            // failed.
            OpenPort();
            var buffer = ToBytesFromHexString("A0 01 01 A2");
            try
            {
                if (serialPort != null && serialPort.IsOpen) {
                    serialPort.Write(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                // Closing in finally releases the port even if Write throws, so the following Off
                // can reopen it.
                ClosePort();
            }
        }
        public static void Off()
        {
            Load();
            OpenPort();
            var buffer = ToBytesFromHexString("A0 01 00 A1");
            try
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.Write(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                ClosePort();
            }
        }
        /// <summary>
        /// Runs on a worker task so the caller is not blocked by port opening. "door open" is
        /// logged when the pulse is queued, not when it has finished. Pulses share the port, so
        /// one runs at a time.
        /// </summary>
        public static void Tick() {
            Task.Factory.StartNew(() =>
            {
                // Holding the lock across both calls keeps another pulse's On from landing between
                // this On and Off.
                lock (pulseLocker)
                {
                    On();
                    Off();
                }
            });
            logger.Info("door open");
        }
    }
}
