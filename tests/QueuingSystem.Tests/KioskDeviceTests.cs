using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using QueuingSystemSDK;
using TicketClient.Driver;
using TicketClient.Temperature;
using TicketClient.WPF;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// The kiosk's card readers (stubs/IdCardReaders through TicketClient.exe.config's dllmaps) and the thermometer's
    /// frame decoding. Serial ports cannot be fed here, so a received packet goes straight to TempHelper's decoding.
    /// </summary>
    public class KioskDeviceTests : IDisposable
    {
        private static readonly string[] readers = { "CVR100", "IDR210", "IDRA16D" };
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qs-kiosk-" + Guid.NewGuid().ToString("N"));

        public KioskDeviceTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            foreach (string reader in readers)
            {
                Environment.SetEnvironmentVariable("IDCARD_" + reader, null);
            }
            Directory.Delete(folder, true);
        }

        /// <summary>A card data file as the reader stand-ins read it (GB2312), with a 102x126 photo.</summary>
        private string CardFile()
        {
            string photo = Path.Combine(folder, "head.bmp");
            using (Bitmap head = new Bitmap(102, 126, PixelFormat.Format24bppRgb))
            {
                head.Save(photo, ImageFormat.Bmp);
            }
            string card = Path.Combine(folder, "card.txt");
            File.WriteAllText(card, "name=张三\nsex=男\nnation=汉\nbirthday=19900101\nidcode=330102199001011234\naddress=浙江省杭州市示例路1号\n" +
                "department=杭州市公安局\nstartdate=20200101\nenddate=20400101\nphoto=" + photo + "\n", Encoding.GetEncoding("GB2312"));
            return card;
        }

        [Theory]
        [InlineData("CVR100")]
        [InlineData("IDR210")]
        [InlineData("IDRA16D")]
        [InlineData(null)]
        public void CardIsReadByTheAttachedReaderAndHandedOn(string attached)
        {
            string card = CardFile();
            foreach (string reader in readers)
            {
                Environment.SetEnvironmentVariable("IDCARD_" + reader, reader == attached ? card : null);
            }
            // The CVR100 sits on a later USB port than the first one its driver probes.
            Environment.SetEnvironmentVariable("IDCARD_CVR100_PORT", "1003");

            // After a reader swap the first read fails on the old reader and probes the drivers again, as the
            // kiosk's 1 s polling does.
            IDCard read = IDCardHelper.Read() ?? IDCardHelper.Read();

            if (attached == null)
            {
                Assert.Null(read);
                return;
            }
            Assert.Equal("张三 330102199001011234 男 汉 浙江省杭州市示例路1号", string.Join(" ", read.Name, read.Code, read.Gender, read.Nation, read.Address));
            Assert.Equal(new Size(102, 126), read.Head.Size);

            object handed = null;
            EventHandler handler = (sender, e) => handed = sender;
            IDCardManager.OnProcessCompleted += handler;
            IDCardManager.Start();
            IDCardManager.TriggerProcessCompleted(read);
            IDCardManager.OnProcessCompleted -= handler;
            Assert.Same(read, handed);
        }

        // A read with no card on the IDRA16D reader leaves its port closed, so the card laid on it next is read.
        [Fact]
        public void CardLaidAfterAReadWithNoneIsRead()
        {
            string card = Path.Combine(folder, "later.txt");
            foreach (string reader in readers)
            {
                Environment.SetEnvironmentVariable("IDCARD_" + reader, reader == "IDRA16D" ? card : null);
            }
            Assert.True(string.IsNullOrEmpty(IDCardHelper.Read()?.Name) && string.IsNullOrEmpty(IDCardHelper.Read()?.Name));
            File.Copy(CardFile(), card);
            Assert.Equal("330102199001011234", IDCardHelper.Read()?.Code);
        }

        private static readonly MethodInfo unpack = typeof(TempHelper).GetMethod("Unpack", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly FieldInfo version = typeof(TempHelper).GetField("m_version", BindingFlags.NonPublic | BindingFlags.Static);

        [Fact]
        public void TemperatureFrameGivesDegreesAndHundredths()
        {
            byte[] frame = new byte[2060];
            frame[0] = (byte)'C';
            frame[1] = (byte)'A';
            frame[2052] = 36;
            frame[2053] = 52;
            float? reading = null;
            TemperatureUpdated handler = value => reading = value;
            // The decoder's own subscriber asks for the next reading on this (closed) port.
            TempHelper.serialPort = new SerialPort();
            TempHelper.OnTemperatureUpdated += handler;
            unpack.Invoke(null, new object[] { frame });
            Assert.Equal(36.52f, reading);

            // a 3121 module's short CA packet passes the length gate but is no picture frame
            Sensor sensor = (Sensor)typeof(TempHelper).GetField("sensor", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            sensor.type = 3121;
            reading = null;
            try
            {
                unpack.Invoke(null, new object[] { frame.Take(44).ToArray() });
            }
            finally
            {
                sensor.type = 0;
                TempHelper.OnTemperatureUpdated -= handler;
            }
            Assert.Null(reading);
        }

        /// <summary>
        /// A5 | seq | len | request (high bit set) | type 1 | cmd 03 (version) | data | CRC16-Modbus hi, lo | 1 byte.
        /// </summary>
        private static byte[] VersionFrame(int seq, byte major, byte minor, bool goodCrc)
        {
            byte[] body = { 0, 0, 0, (byte)seq, 0, 0, 0, 18, 0x80, 0x01, 1, 0x03, 0, 0, major, minor, 0, 0 };
            ushort crc = Utils.CRC16_MODBus(body, body.Length - 2);
            body[16] = (byte)(crc >> 8);
            body[17] = (byte)(goodCrc ? crc : crc + 1);
            return new byte[] { 0xA5 }.Concat(body).Concat(new byte[] { 0 }).ToArray();
        }

        [Theory]
        [InlineData(true, false, 0x0102)]
        [InlineData(false, false, 0)]
        [InlineData(true, true, 0x0304)]
        public void VersionFrameIsTakenOnlyWithItsCrc(bool goodCrc, bool second, int expected)
        {
            byte[] packet = VersionFrame(1, 1, 2, goodCrc);
            if (second)
            {
                packet = packet.Concat(VersionFrame(2, 3, 4, true)).ToArray();
            }
            version.SetValue(null, 0);
            unpack.Invoke(null, new object[] { packet });
            Assert.Equal(expected, version.GetValue(null));
        }
    }
}
