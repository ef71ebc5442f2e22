/*
 * Polls a thermal sensor over a CH340 serial port at 115200 baud and raises OnTemperatureUpdated
 * for each reading. LoadPorts probes every candidate with Test, OpenPort builds the chosen
 * Device's port through Init on first use, and Start sends the first request and arms a
 * five-second watchdog. Replies arrive on the DataReceived thread, where dataCachedHandler gathers
 * bytes into a shared buffer. Unpack then decodes checksummed A5 frames and passes other packets
 * to CmdUnpack. The static constructor's handler sends the next request after each reading, so
 * polling keeps itself going, and the watchdog restarts it when no packet has been handled for
 * over ten seconds.
 */
using log4net;
using QueuingSystemSDK.Utils;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace TicketClient.Temperature
{
    public class TempHelper
    {
        private static ILog logger = LogManager.GetLogger(typeof(TempHelper));
        /// <summary>
        /// Shared receive buffer used by every packet; dataCachedHandler always fills it from index
        /// 0 and copies the packet out before Unpack runs.
        /// </summary>
        private static byte[] buffer = new byte[1024 * 512];
        /// <summary>
        /// Assigned only here, so dataCachedHandler always takes its type-2 paths, for example the
        /// limit of 40 polls.
        /// </summary>
        private static int m_device_type = 2;
        private static int m_version;
        private static int updateRet;
        private static bool exit_flag = false;
        private static Sensor sensor = new Sensor();
        public static SerialPort serialPort;
        /// <summary>
        /// Set while a DataReceived event is being handled. An event arriving meanwhile returns
        /// without reading, leaving its bytes for the running handler's polls. The watchdog also
        /// reads it as a sign that a packet is in progress.
        /// </summary>
        public static bool SerialPortRunning = false;
        public static DevicesEntry Device;
        public const int BaudRate = 115200;
        public static List<DevicesEntry> AvailableDevices = new List<DevicesEntry>();
        public static bool initialized = false;

        static TempHelper()
        {
            // Each reading sends the next request after 50 ms, so one command from Start or the
            // watchdog keeps the sensor reporting until a reply is lost.
            OnTemperatureUpdated += (val) =>
            {
                Thread.Sleep(50);
                SendCommand(Commands.QCALC_TEMP_CMD);
            };
        }

        #region event
        public static event TemperatureUpdated OnTemperatureUpdated;
        #endregion

        #region DevicePort
        public static string getDevicePort(DevicesEntry entry)
        {
            string port = string.Empty;
            if (entry == null || string.IsNullOrEmpty(entry.Name)) return port;
            // Same COM-number extraction as SwitchHelper.DevicePort: "(COM3)" anywhere in the name
            // gives "COM3", otherwise the result is empty.
            Regex r = new Regex(".*\\((COM[\\d]+)\\).*", RegexOptions.IgnoreCase);
            var matcher = r.Match(entry.Name);
            if (matcher.Success && matcher.Groups.Count > 1)
            {
                port = matcher.Groups[1].Value;
            }
            return port;
        }
        #endregion

        #region 加载、匹配端口
        /// <summary>
        /// Probes every CH340 serial device. Each one that answers is added to AvailableDevices,
        /// and the one named in temperature.ini (the tray's choice), else the last one that answers,
        /// becomes Device. The return value counts devices probed, not devices that answered.
        /// </summary>
        public static int LoadPorts()
        {
            // Cleared first because SwitchHelper.Load treats every device named in this list as a
            // temperature sensor and skips it.
            AvailableDevices.Clear();
            IEnumerable<DevicesEntry> entries = DevicesHelper.GetDevice("USB-SERIAL CH340");
            if (entries == null || entries.Count() <= 0)
            {
                logger.Info("未匹配到温感设备");
                return 0;
            }
            foreach (var entry in entries)
            {
                // Each probe can block for up to five seconds, so several silent CH340 devices
                // make this call slow. Device is not reset beforehand, so when none answer it
                // keeps its previous value.
                if (Test(entry))
                {
                    Device = entry;
                    logger.InfoFormat("匹配到温感设备：{0}", entry.Name);
                    AvailableDevices.Add(entry);
                }
            }
            string chosen = QueuingSystemSDK.ConfigHelper.Read<string>("temperature.ini");
            Device = AvailableDevices.FirstOrDefault(o => o.Name == chosen) ?? Device;
            return entries.Count();
        }
        #endregion

        #region 启动、停止
        public static void Start()
        {
            try
            {
                if (!OpenPort()) return;
                // This first request starts the polling chain driven by replies.
                SendCommand(Commands.QCALC_TEMP_CMD);
                // The timer is created once and kept across Stop and Start. Removing the handler
                // before adding it keeps repeated Start calls from running the tick twice.
                if (StatusWatcher == null) StatusWatcher = new System.Timers.Timer();
                StatusWatcher.Interval = 5000;
                StatusWatcher.Elapsed -= StatusWatcher_Tick;
                StatusWatcher.Elapsed += StatusWatcher_Tick;
                StatusWatcher.Start();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        static SerialPort testPort;
        public static bool Test(DevicesEntry entry)
        {
            logger.InfoFormat("测试温感设备：{0}", entry.Name);
            // Released by the reply handler or by the five-second one-shot timer, whichever comes
            // first; WaitOne below blocks the caller until then.
            EventWaitHandle _waitHandle = new AutoResetEvent(false);
            bool bFind = false;
            var testTimer = new System.Timers.Timer(5000)
            {
                AutoReset = false,
                Enabled = true
            };
            testTimer.Elapsed += (s, e) =>
            {
                try
                {
                    _waitHandle.Set();
                }
                catch { }
            };
            try
            {
                // Each probe's port is closed when its wait ends; the one kept from an earlier
                // probe is disposed here before a new one opens the next device.
                if (testPort != null)
                {
                    try
                    {
                        testPort.Close();
                        testPort.Dispose();
                    }
                    finally
                    {
                        testPort = null;
                    }
                }
                testPort = new System.IO.Ports.SerialPort(getDevicePort(entry), TempHelper.BaudRate);
                testPort.ReceivedBytesThreshold = 1;
                testPort.Encoding = Encoding.UTF8;
                // Any incoming byte counts as a match; the reply's content is not checked.
                testPort.DataReceived += (s, e) =>
                {
                    try
                    {
                        bFind = true;
                        testPort.Close();
                    }
                    finally
                    {
                        _waitHandle.Set();
                    }
                };
                testPort.Open();
                testPort.Write(Commands.QCALC_TEMP_CMD, 0, Commands.QCALC_TEMP_CMD.Length);
            }
            catch (Exception ex)
            {
                // If opening or writing fails, nothing answers, so the call waits out the full
                // five seconds and returns false.
                logger.Error(ex);
            }
            _waitHandle.WaitOne();
            if (testPort != null && testPort.IsOpen)
            {
                testPort.Close();
            }
            logger.InfoFormat("温感设备判断：{0}", bFind);

            return bFind;
        }
        public static void Stop()
        {
            // If Start never created the timer, the port is left as it is.
            if (StatusWatcher != null)
            {
                StatusWatcher.Stop();
                ClosePort();
            }
        }
        private static DateTime latestDate = DateTime.Now;
        private static System.Timers.Timer StatusWatcher = null;
        private static void StatusWatcher_Tick(object sender, EventArgs e)
        {
            try
            {
                var span = DateTime.Now - latestDate;
                // Restarts polling only when no handler is running and the last handled packet is
                // more than ten seconds old. latestDate starts at class load, so the first restart
                // comes no sooner than ten seconds after that. If the port is already open, Open
                // throws and OpenPort logs the error, yet the command is still sent because
                // SendCommand checks only IsOpen.
                if (!SerialPortRunning && span.TotalSeconds > 10)
                {
                    OpenPort();
                    SendCommand(Commands.QCALC_TEMP_CMD);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        public static void Init()
        {
            // Device selection happens once. After initialized is set, OpenPort never calls Init
            // again, so a later LoadPorts that changes Device leaves serialPort on the old port.
            LoadPorts();
            // This throw escapes OpenPort, which calls Init outside its try block; Start and the
            // watchdog catch it.
            if (Device == null) throw new Exception("未匹配到温感设备");
            serialPort = new SerialPort(getDevicePort(Device), TempHelper.BaudRate);
            serialPort.ReceivedBytesThreshold = 1;
            serialPort.Encoding = Encoding.UTF8;
            serialPort.DataReceived += serialPort_DataReceived;
            initialized = true;
        }
        public static bool OpenPort()
        {

            if (!initialized) Init();
            if (Device == null || string.IsNullOrEmpty(getDevicePort(Device))) return false;
            try
            {
                serialPort.Open();
                logger.Info("成功打开端口：" + serialPort.PortName);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
        public static bool ClosePort()
        {
            try
            {
                // If Init never ran, serialPort is null; the resulting exception is logged and
                // false is returned.
                serialPort.Close();
                logger.Info("成功关闭端口：" + serialPort.PortName);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return false;
            }
        }
        #endregion

        #region Send
        public static void SendCommand(byte[] command)
        {

            // Commands are dropped without notice while the port is closed.
            if (serialPort.IsOpen)
            {
                try
                {
                    serialPort.Write(command, 0, command.Length);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }
        #endregion

        #region  收发事件
        private static void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = sender as SerialPort;
            if (sp == null) return;
            try
            {
                if (SerialPortRunning) return;
                SerialPortRunning = true;
                {
                    try
                    {
                        dataCachedHandler(sp);
                        // latestDate moves only after a packet is handled without throwing, and
                        // that is what the watchdog's ten-second check measures.
                        latestDate = DateTime.Now;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                    finally
                    {
                        SerialPortRunning = false;
                    }

                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }
        private static void dataCachedHandler(SerialPort sp)
        {
            int pos = 0;
            int limit = 0;
            int bytes = 0;
            if (sp.IsOpen)
            {
                bytes = sp.BytesToRead;
            }

            if (bytes <= 0)
            {
                return;
            }

            // pos counts the bytes gathered so far and is also the write offset for the next
            // chunk.
            pos = bytes;
            sp.Read(buffer, 0, bytes);

            // Maximum number of 5 ms polls for further bytes; 40 polls give about 200 ms of
            // waiting on top of read time.
            limit = (m_device_type == 2) ? 40 : 15;

            if (m_device_type == 2 && sensor.type == 3122 && pos >= 8)
            {
                // A 3122 packet that starts with "CN" and has fewer than 36 bytes gets up to 15
                // more polls, which stop once more than 36 bytes are in. Other 3122 packets of 8
                // or more bytes go on as first read.
                if (buffer[0] == 'C' && buffer[1] == 'N' && pos < 36)
                {
                    for (int i = 0; i < 15; i++)
                    {
                        Thread.Sleep(5);
                        if (sp.IsOpen)
                        {
                            bytes = sp.BytesToRead;
                        }

                        if (bytes > 0)
                        {
                            byte[] buffer2 = new byte[bytes];
                            sp.Read(buffer2, 0, bytes);
                            Buffer.BlockCopy(buffer2, 0, buffer, pos, bytes);
                            pos += bytes;
                        }
                        if (pos > 36)
                        {
                            break;
                        }

                    }
                }
            }
            else
            {
                for (int i = 0; i < limit; i++)
                {
                    Thread.Sleep(5);
                    if (sp.IsOpen)
                    {
                        bytes = sp.BytesToRead;
                    }
                    if (bytes > 0)
                    {
                        byte[] buffer2 = new byte[bytes];
                        sp.Read(buffer2, 0, bytes);
                        Buffer.BlockCopy(buffer2, 0, buffer, pos, bytes);
                        pos += bytes;
                    }

                    // Completion checks run only after a poll brought no bytes, so a packet that
                    // is still streaming keeps the loop going. A 3121 needs 38 bytes, or 46 when
                    // it supports distance; a 3123 needs 24 and a 3142 needs 90.
                    if (bytes == 0 && m_device_type == 2)
                    {
                        if ((sensor.type == 3121 && ((!sensor.supportDistance && pos >= 36 + 2) || pos >= 44 + 2)) || (sensor.type == 3123 && pos >= 24) || (sensor.type == 3142 && pos >= 90))        //received Completed!
                        {
                            break;
                        }
                    }

                    if (m_device_type == 2 && sensor.type == 3122 && pos >= 8)
                    {
                        Console.WriteLine(buffer.Length.ToString() + "|" + Utils.ByteToString(buffer));
                        if (buffer[0] != 'C' || buffer[1] != 'N')
                        {
                            break;
                        }
                        if (pos > 36)
                        {
                            break;
                        }
                    }
                    else if (bytes == 0)
                    {
                        // For large image packets, a type-1 device ends at 2055 bytes and other
                        // non-3121 sensors end at 2054. A 3221 packet starting with "CA" or "CF"
                        // instead waits for 10084 bytes.
                        if (((m_device_type == 1 && pos >= 2055) || (sensor.type != 3121 && m_device_type != 1 && pos >= 2054)) && (sensor.type != 3221 || m_device_type != 2 || ((buffer[0] != 'C' || buffer[1] != 'A') && (buffer[0] != 'C' || buffer[1] != 'F')) || pos >= 10084))        //received Completed!
                        {
                            break;
                        }
                    }

                    // Returning here discards everything gathered, since Unpack is not called.
                    if (exit_flag)
                    {
                        return;
                    }
                }
            }
            // Copying exactly pos bytes lets Unpack and CmdUnpack treat the array length as the
            // packet length.
            byte[] bufferOthers = new byte[pos];
            Buffer.BlockCopy(buffer, 0, bufferOthers, 0, pos);
            Unpack(bufferOthers);
        }

        /// <summary>
        /// Decodes one received packet: A5 frames, else the older letter-prefixed format.
        /// </summary>
        static void Unpack(byte[] bufferOthers)
        {
            bool isNewVer = false;
            // Frame layout read below: 0xA5, a big-endian sequence id in bytes 1-4, then a
            // big-endian length in bytes 5-8. The length counts from index 1 through the two
            // checksum bytes, and one more byte follows the frame.
            if (bufferOthers[0] == 0xA5 && bufferOthers.Length >= 14)
            {
                uint seqId = 0;
                seqId |= (uint)bufferOthers[1] << 24;
                seqId |= (uint)bufferOthers[2] << 16;
                seqId |= (uint)bufferOthers[3] << 8;
                seqId |= (uint)bufferOthers[4];
                int cmdLen = 0;
                cmdLen |= bufferOthers[5] << 24;
                cmdLen |= bufferOthers[6] << 16;
                cmdLen |= bufferOthers[7] << 8;
                cmdLen |= bufferOthers[8];
                // For example, a 20-byte packet with length 18 passes (18 ≤ 20 - 2). cmdBuf then
                // holds bytes 1-18, the checksum covers its first 16 bytes, data is cmdBuf bytes
                // 12-15, and remainLen is 0, so no second frame is read.
                if (cmdLen < 14 || cmdLen > bufferOthers.Length - 2)
                {
                    Console.WriteLine("Len Error " + cmdLen + ", " + bufferOthers.Length);
                    logger.Error("长度错误" + cmdLen + ":" + bufferOthers.Length);
                    return;
                }
                byte[] cmdBuf = new byte[cmdLen];
                int remainLen = bufferOthers.Length - 2 - cmdLen;
                int nextpos = 1 + 1 + cmdLen;
                Console.WriteLine("Len " + cmdLen + ", " + bufferOthers.Length + ", " + remainLen);
                Buffer.BlockCopy(bufferOthers, 1, cmdBuf, 0, cmdLen);

                ushort crc = Utils.CRC16_MODBus(cmdBuf, cmdBuf.Length - 2);
                if (cmdBuf[cmdBuf.Length - 2] == ((crc >> 8) & 0xFF) && cmdBuf[cmdBuf.Length - 1] == (crc & 0xFF))        //crc ok
                {
                    // Only replies with the flag bit set in cmdBuf[8] are handled, and the other
                    // 15 bits form reqCode. A frame that fails this test or the checksum leaves
                    // isNewVer false, so the whole packet also goes to CmdUnpack.
                    if ((cmdBuf[8] & 0x80) == 0x80)
                    {
                        ushort reqCode = 0;
                        reqCode |= (ushort)((cmdBuf[8] & 0x7F) << 8);
                        reqCode |= cmdBuf[9];
                        byte cmdType = cmdBuf[10];
                        byte cmdIndex = cmdBuf[11];
                        cmdLen -= 14;
                        byte[] data = new byte[cmdLen];
                        Buffer.BlockCopy(cmdBuf, 12, data, 0, cmdLen);

                        isNewVer = true;
                        CmdNew2Handler(seqId, reqCode, cmdType, cmdIndex, data, cmdLen);
                    }
                }
                else
                {
                    Console.WriteLine("Crc Error");
                    logger.Error("校验错误" + (crc) + ":" + cmdBuf[cmdBuf.Length - 2] + ":" + cmdBuf[cmdBuf.Length - 1]);
                }

                // At most one further frame is decoded. It is taken to start at nextpos, and its
                // marker byte is not checked. bufNext leaves out that marker and the packet's
                // final byte. Its checksum covers bufNext's own length, while the frame's length
                // field only sizes the data.
                if (remainLen >= 14)
                {
                    Console.WriteLine("Next " + remainLen + ", " + bufferOthers.Length);
                    byte[] bufNext = new byte[remainLen - 2];
                    Buffer.BlockCopy(bufferOthers, nextpos + 1, bufNext, 0, remainLen - 2);

                    remainLen = 0;
                    remainLen |= bufferOthers[(nextpos) + 5] << 24;
                    remainLen |= bufferOthers[(nextpos) + 6] << 16;
                    remainLen |= bufferOthers[(nextpos) + 7] << 8;
                    remainLen |= bufferOthers[(nextpos) + 8];

                    seqId = 0;
                    seqId |= (uint)bufferOthers[(nextpos) + 1] << 24;
                    seqId |= (uint)bufferOthers[(nextpos) + 2] << 16;
                    seqId |= (uint)bufferOthers[(nextpos) + 3] << 8;
                    seqId |= bufferOthers[(nextpos) + 4];

                    crc = Utils.CRC16_MODBus(bufNext, bufNext.Length - 2);
                    if (bufNext[bufNext.Length - 2] == ((crc >> 8) & 0xFF) && bufNext[bufNext.Length - 1] == (crc & 0xFF))        //crc ok
                    {
                        if ((bufNext[8] & 0x80) == 0x80 && remainLen >= 14 && remainLen - 14 <= bufNext.Length - 12)
                        {
                            ushort reqCode = 0;
                            reqCode |= (ushort)((bufNext[8] & 0x7F) << 8);
                            reqCode |= bufNext[9];
                            byte cmdType = bufNext[10];
                            byte cmdIndex = bufNext[11];
                            remainLen -= 14;
                            byte[] data = new byte[remainLen];
                            Buffer.BlockCopy(bufNext, 12, data, 0, remainLen);

                            isNewVer = true;
                            CmdNew2Handler(seqId, reqCode, cmdType, cmdIndex, data, remainLen);
                        }
                    }
                    else
                    {
                        Console.WriteLine("Crc Error");
                        logger.Error("-校验错误" + (crc) + ":" + bufNext[bufNext.Length - 2] + ":" + bufNext[bufNext.Length - 1] + "," + cmdBuf.Length);
                    }

                }
            }
            if (!isNewVer)
            {
                CmdUnpack(bufferOthers);
            }
        }

        static void CmdUnpack(byte[] buffer)
        {
            ushort[] irData = new ushort[50 * 1024];
            // Event reports and the listed two-letter packets are recognised and dropped without
            // further processing.
            if (buffer[0] == 0xE1)        //event report
            {
                return;
            }
            if (buffer.Length >= 2087 && buffer[0] == 'C' && buffer[1] == 'G')
            {
                return;
            }
            if (buffer.Length >= 2087 && buffer[0] == 'C' && buffer[1] == 'E')
            {
                return;
            }
            if (buffer.Length >= 37 && buffer[0] == 'C' && buffer[1] == 'N')
            {
                return;
            }
            if (buffer.Length >= 37 && buffer[0] == 'C' && buffer[1] == '3')
            {
                return;
            }
            if (buffer.Length >= 2054 && buffer[0] == 'C' && buffer[1] == 'C')     //human sensor
            {
                return;
            }
            if (buffer.Length >= 10 && buffer[0] == 'C' && buffer[1] == 'T')      //distance
            {
                return;
            }
            if (buffer.Length >= 10 && buffer[0] == 'C' && buffer[1] == 'L')
            {
                return;
            }

            // Length gate for each sensor type; the image branch below reads up to index 2053, so
            // shorter packets (a 3121's, 3122's or 3123's) must not reach it.
            if ((sensor.type == 3221 && buffer.Length >= 10090) || (sensor.type != 3221 && buffer.Length >= 2060) || (sensor.type == 3121 && buffer.Length >= 44) || (sensor.type == 3123 && buffer.Length >= 28) || (sensor.type == 3122 && buffer.Length >= 8))
            {
                if (buffer.Length >= 2054 && buffer[0] == 'C' && (buffer[1] == 'A' || buffer[1] == 'R'))
                {
                    int pos = 2;
                    for (int i = 0; i < 1024; i++)
                    {
                        // Reads 1024 little-endian 16-bit values from bytes 2-2049, then the
                        // reading from bytes 2052-2053 as an integer part plus hundredths: 36 and
                        // 57 give 36.57.
                        irData[i] = (ushort)((buffer[pos + i * 2 + 1] * 256 + buffer[pos + i * 2]));
                    }
                    float temperature = (float)(buffer[2052] + buffer[2053] / 100.0);
                    // Subscribers, including the static constructor's re-poll, run on the serial
                    // event thread while SerialPortRunning is still set.
                    OnTemperatureUpdated?.Invoke(temperature);
                    return;
                }
            }

            // The remaining checks recognise "IV=" replies of exactly 31 bytes and "IK=", "ID="
            // and "CN-Update" packets, and take no action for them; anything else is only printed
            // to the console.
            if (buffer.Length != 31 || buffer[0] != 'I' || buffer[1] != 'V' || buffer[2] != '=')
            {
                if (buffer.Length >= 31 && buffer[0] == 'I' && buffer[1] == 'K' && buffer[2] == '=')     //get imei
                {
                }
                else
                {
                    if (buffer.Length == 7 && buffer[0] == 'I' && buffer[1] == 'D' && buffer[2] == '=')
                    {

                    }
                    else
                    {
                        if (buffer.Length >= 8 && buffer[0] == 'I' && buffer[1] == 'D' && buffer[2] == '=')
                        {

                        }
                        else if (buffer.Length >= 9 && buffer[0] == 'C' && buffer[1] == 'N' && buffer[2] == '-' && buffer[3] == 'U' && buffer[4] == 'p' && buffer[5] == 'd' && buffer[6] == 'a' && buffer[7] == 't' && buffer[8] == 'e')
                        {
                        }
                        else
                        {
                            Console.WriteLine(" ERROR => Len=" + buffer.Length + ", " + buffer[0] + ", " + buffer[1]);
                        }
                    }
                }
            }
        }
        static void CmdNew2Handler(uint sid, ushort reqCode, byte type, byte cmd, byte[] data, int length)
        {
            logger.Debug("Cmd[" + sid + "][" + reqCode + "]：type = " + type + ", cmd = " + cmd + ", data[" + length + "] = " + Utils.ByteToString(data));

            if (type == 1)
            {
                switch (cmd)
                {
                    case 0x03:              //version
                        {
                            if (length < 4 || data.Length < 4)
                            {
                                break;
                            }
                            // The version is bytes 2-3 of data, big-endian: 01 02 gives 258.
                            ushort version = (ushort)((data[2] << 8) + data[3]);
                            m_version = version;
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }
            else if (type == 2)
            {
                switch (cmd)
                {
                    // Replies b0, b1 and b2 each store data[0] in updateRet. b2 logs updateRet
                    // even when data is empty, so the log then shows the previous result.
                    case 0xb0:
                        {
                            logger.Debug("擦除旧固件存储区域,准备写入升级固件!");
                            if (length < 1)
                            {
                                break;
                            }
                            updateRet = data[0];
                            break;
                        }
                    case 0xb1:
                        {
                            if (length < 1)
                            {
                                break;
                            }
                            updateRet = data[0];
                            break;
                        }
                    case 0xb2:
                        {
                            if (length >= 1)
                            {
                                updateRet = data[0];
                            }
                            logger.Debug("签名校验结果: " + updateRet);
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Every value is held as a string, so any number formatting or parsing is done by the code
    /// that fills or reads it.
    /// </summary>
    public class TempRecord
    {
        public int index { get; set; }
        public string Time { get; set; }
        public string Avg { get; set; }
        public string Ta { get; set; }
        public string To { get; set; }
        public string Max { get; set; }
        public string Min { get; set; }
        public string Cen { get; set; }
        public string Avg10 { get; set; }
        public string Ta10 { get; set; }
        public string TaDiff { get; set; }
    }
}
