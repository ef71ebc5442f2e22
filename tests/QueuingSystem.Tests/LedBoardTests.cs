/*
 * Drives each LED board wrapper and compares the calls the board library logged with the expected
 * ones. Each test gets its own temporary folder, exported as LEDBOARDS_OUT before any call, so the
 * boards write ledboards.txt there; TWZH also writes twzh.png. Dispose deletes the folder. Texts
 * are compared as the hex of their Encoding.Default bytes, the form the log lines use, so Chinese
 * text needs no escaping in the expectations.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using QueuingSystemSDK;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// The LED board wrappers against the stand-in boards of stubs/LedBoards (QueuingSystemSDK.dll.config maps the
    /// vendor DLLs to them); each board appends what it was sent to LEDBOARDS_OUT/ledboards.txt.
    /// </summary>
    public class LedBoardTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per test instance keeps each test's log separate.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qs-led-" + Guid.NewGuid().ToString("N"));

        public LedBoardTests()
        {
            Directory.CreateDirectory(folder);
            // The variable is process-wide, so each new test instance overwrites it with its own
            // folder.
            Environment.SetEnvironmentVariable("LEDBOARDS_OUT", folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string[] Sent()
        {
            // File.ReadAllLines throws FileNotFoundException if no board wrote anything.
            return File.ReadAllLines(Path.Combine(folder, "ledboards.txt"));
        }

        private static string Hex(string text)
        {
            // Gives two lower-case hex digits per byte; for example, "A" gives 41.
            // Encoding.Default decides the bytes of Chinese text, so the expectation follows the
            // runtime's default encoding.
            return string.Concat(Encoding.Default.GetBytes(text).Select(b => b.ToString("x2")));
        }

        [Fact]
        public void Ck16SendTextOpensTheGivenPortAndOpenSendsOnItsHandle()
        {
            // The expected log shows SendText opening, sending and closing in one call. Open
            // passes the port number on as the handle for dataSendgen and portClose.
            CK16A.SendText(3, 5, "A001请到1号窗口");
            CK16B.Open(2, 255, "[Q]欢迎光临");

            Assert.Equal(new[]
            {
                "CK16A portOpen com=3 bps=9600 par=n dbit=8 sbit=1",
                "CK16A SendDataZHLine com=3 bps=9600 address=5 color=19 text=" + Hex("A001请到1号窗口"),
                "CK16A portClose handle=3",
                "CK16B portOpen com=2 bps=9600 par=n dbit=8 sbit=1",
                "CK16B dataSendgen handle=2 address=255 command=1 color=19 mode=7 speed=16 time=255 text=" + Hex("[Q]欢迎光临"),
                "CK16B portClose handle=2",
            }, Sent());
        }

        [Fact]
        public void QsledFamilySendsTheWholeTextToItsArea()
        {
            // The port becomes port=comN and the second argument becomes screen. The area differs
            // by class: 2 for QSLED, 1 for QSLED_S and 0 for QSLED_ZH.
            QSLED.SendText(4, 1, "A002请到2号窗口");
            QSLED_S.SendText(5, 2, "12345678");
            QSLED_ZH.SendText(12, 0, "B0031234");

            Assert.Equal(new[]
            {
                "QSLED SendCharcodeDataCom area=2 color=0 move=0 port=com4 baud=9600 screen=1 text=" + Hex("A002请到2号窗口"),
                "QSLED SendCharcodeDataCom area=1 color=0 move=0 port=com5 baud=9600 screen=2 text=" + Hex("12345678"),
                "QSLED SendCharcodeDataCom area=0 color=0 move=0 port=com12 baud=9600 screen=0 text=" + Hex("B0031234"),
            }, Sent());

            // A port the board library cannot send on is a failure, not a 0 (sent).
            Assert.ThrowsAny<Exception>(() => QSLED.SendText(0, 1, "A004"));
            // Each class is checked separately because each must fail on its own.
            Assert.ThrowsAny<Exception>(() => QSLED_S.SendText(0, 2, "A004"));
            Assert.ThrowsAny<Exception>(() => QSLED_ZH.SendText(0, 0, "A004"));
        }

        [Fact]
        public void SmartLedScrollsTheNewestEntriesWithTheStylesOfItsConfigFile()
        {
            // The SmartLED style config is written only for these sends and deleted in finally,
            // whether or not a send throws.
            string file = ConfigHelper.GetPath("config.smartled.json");
            SmartLEDStyle scroll = new SmartLEDStyle(0, 0) { dwWidth = 64, dwHeight = 32, dwSpeed = 3 };
            // ZongHeNums=2 keeps two entries on the scrolling screen. The default WindowStyle
            // shows up as 0,0,8,16,1,... in the window send.
            ConfigHelper.SaveConfig(file, JsonUtils.JsonSerializer(new SmartLEDConfig { ZongHeNums = 2, ZongHeStyle = scroll, WindowStyle = new SmartLEDStyle(0, 0) }), true);
            try
            {
                SmartLED.SendText(3, 1, "A001请到1号窗口", true);
                SmartLED.SendText(3, 1, "A002请到2号窗口", true);
                SmartLED.SendText(3, 1, "A003请到3号窗口", true);
                // The newest entry leads. After A001, A002, A003 and A001 again, the two kept are
                // A001 then A003, as the scroll text below shows.
                SmartLED.SendText(3, 1, "A001请到1号窗口", true, 1);
                // Without the scroll flag the text goes out with where=0 and the window style.
                SmartLED.SendText(6, 2, "暂停服务");
            }
            finally
            {
                File.Delete(file);
            }

            // Each send logs four lines (SetConfig, disable, SendStrToLed, enable), so Skip(12)
            // drops the first three scroll sends.
            Assert.Equal(new[]
            {
                "SmartLED SetConfig type=1 port=3",
                "SmartLED SendEnAbleToLed led=1 enable=0",
                "SmartLED SendStrToLed port=3 led=1 screen=1 where=1 style=0,0,64,32,3,99,0,1,0 text=" + Hex("\u0002A001请到1号窗口\nA003请到3号窗口"),
                "SmartLED SendEnAbleToLed led=1 enable=1",
                "SmartLED SetConfig type=1 port=6",
                "SmartLED SendEnAbleToLed led=2 enable=0",
                "SmartLED SendStrToLed port=6 led=2 screen=1 where=0 style=0,0,8,16,1,99,0,1,0 text=" + Hex("\u0002暂停服务"),
                "SmartLED SendEnAbleToLed led=2 enable=1",
            }, Sent().Skip(12));
        }

        [Fact]
        public void TwzhKeepsTheLatestMessagesAndSendsTheRenderedPicture()
        {
            // With a limit of 3 the oldest message is dropped, so four messages leave A002 to
            // A004.
            foreach (string text in new[] { "A001", "A002", "A003", "A004" })
            {
                TWZH.AddMessage(text, 3);
            }
            Assert.Equal(new[] { "A002", "A003", "A004" }, TWZH.MessageQueue);

            using (Bitmap picture = (Bitmap)TWZH.CreateImage(64, 32))
            {
                using (Graphics g = Graphics.FromImage(picture))
                {
                    // A red square over x and y 8..23 on the black picture lets twzh.png be
                    // checked by pixel: (10,10) lies inside it and (40,20) outside.
                    g.FillRectangle(Brushes.Red, 8, 8, 16, 16);
                }
                TWZH.SendImage(5005, "127.0.0.1", 64, 32, picture, 2, 16, 0);
            }

            // The picture send must log exactly one line.
            Assert.Equal("TWZH NetSendPicOnceNew9G localport=5005 ip=127.0.0.1 screen=2 x=16 y=0 width=64 height=32 picture=64x32 color=2 send=2 show=0 speed=2 time=0 page=0", Assert.Single(Sent()));
            using (Bitmap sent = new Bitmap(Path.Combine(folder, "twzh.png")))
            {
                Assert.Equal(new Size(64, 32), sent.Size);
                Assert.Equal(Color.Red.ToArgb(), sent.GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), sent.GetPixel(40, 20).ToArgb());
            }
        }

        [Fact]
        public void Pdc2SendsTheTextInItsColour()
        {
            // LedColor.Yellow is logged as color=2.
            PDC2.SendText(3, 2, "A003 -> 3", LedColor.Yellow);

            Assert.Equal(new[]
            {
                "PDC2 OpenEx com=3 baud=9600",
                "PDC2 SendSingleColorText com=3 card=2 color=2 text=" + Hex("A003 -> 3"),
                "PDC2 Close",
            }, Sent());
        }

        [Fact]
        public void Pdc2SendsNothingWhenThePortDoesNotOpen()
        {
            // Port 0 does not open: no text is sent, yet Close is still logged after OpenEx.
            PDC2.SendText(0, 2, "A004");

            Assert.Equal(new[] { "PDC2 OpenEx com=0 baud=9600", "PDC2 Close" }, Sent());
        }
    }
}
