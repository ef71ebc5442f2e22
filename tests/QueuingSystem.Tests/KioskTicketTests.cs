/*
 * Exercises the kiosk's real-name check and ticket printing against the shared database and the
 * platform at the fixture's URL. The constructor runs before every test. It points
 * REALNAME_CHECK_API at the platform, selects camera 7, names a temporary JPEG for that camera
 * through EMGU_CAMERA_7 and clears ValidationManager's static state. Dispose removes the variable
 * and the file. A camera test gets a face or none by writing the JPEG, or not, before
 * FaceHelper.Detect runs. The printing test calls PrintManager's private MakeTicketDoc and
 * OnPrintPage through reflection and checks both the text lines and the drawn page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using QueuingSystemSDK;
using TicketClient.WPF;
using TorroTro.Common.Exceptions;
using TorroTro.Model;
using TorroTro.Request;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// The kiosk's ticket logic on the database stand-in and the platform stand-in: the real-name comparison with
    /// the camera stand-in's frame, its write-back, and the printed ticket's lines and page.
    /// </summary>
    [Collection("database")]
    public class KioskTicketTests : IClassFixture<PlatformFixture>, IDisposable
    {
        /// <summary>
        /// Both CameraManager.SelectedCamera and the EMGU_CAMERA_ variable name are built from this
        /// one constant, so they always refer to the same camera.
        /// </summary>
        private const int Camera = 7;
        private readonly string url;
        /// <summary>
        /// The GUID makes the frame path unique per test instance. The file exists only after
        /// CameraSeesSomeone writes it.
        /// </summary>
        private readonly string frame = Path.Combine(Path.GetTempPath(), "qs-camera-" + Guid.NewGuid().ToString("N") + ".jpg");

        public KioskTicketTests(PlatformFixture platform)
        {
            url = platform.Url;
            // xUnit builds a new instance for every test method, so this runs once per test.
            DatabaseFixture.Updated();
            SystemControl.Update("REALNAME_CHECK_API", url);
            CameraManager.SelectedCamera = Camera;
            Environment.SetEnvironmentVariable("EMGU_CAMERA_" + Camera, frame);
            // ValidationManager holds static state that would otherwise carry over between tests.
            // The printing test sets DefaultPhone itself afterwards.
            ValidationManager.Reset();
            ValidationManager.TicketVerify = null;
            ValidationManager.DefaultPhone = null;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EMGU_CAMERA_" + Camera, null);
            // File.Delete does not throw when the file was never written, which is the case in the
            // "no face" run.
            File.Delete(frame);
        }

        private void CameraSeesSomeone()
        {
            // Writes a blank 64x64 JPEG to the frame path. The cases that expect a face call this
            // first, and the "no face" case skips it.
            using (Bitmap image = new Bitmap(64, 64))
            {
                image.Save(frame, ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// photo=false leaves Head null, and code lets a case pass an empty ID number.
        /// </summary>
        private static IDCard Card(bool photo = true, string code = "330102198502022345")
        {
            return new IDCard { Name = "李四", Code = code, Gender = "女", Nation = "汉", Head = photo ? new Bitmap(102, 126) : null };
        }

        [Fact]
        public void ComparisonPassesAndIsWrittenBackWithTheTicket()
        {
            CameraSeesSomeone();
            ValidationManager.SetIdCard(Card());
            bool called = false;

            // The callback only sets called. The assertion below requires it to have run by the
            // time Validate returns.
            ValidationManager.Validate(new FaceHelper().Detect(), () => called = true);

            Assert.Equal(0, ValidationManager.LastValidationMessage.ErrorCode);
            Assert.True(called && ValidationManager.IsVip);
            // The comparison code on the verify record keys both the ticket_verify row and the
            // later write-back to the platform.
            string bdxh = ValidationManager.TicketVerify.COMPARECODE;
            Assert.Equal("李四", DatabaseFixture.Rows("", "select NAME from [ticket_verify] where COMPARECODE=@p0", bdxh).Rows[0][0]);

            // WriteBack attaches ticket A001 to this comparison and clears TicketVerify, as the
            // next assertion checks.
            ValidationManager.WriteBack(new ticket { TKT_ID = "A001" });

            Assert.Null(ValidationManager.TicketVerify);
            // A second write-back for the same comparison code with another number is refused with
            // a BizException that names A001. This shows the first write-back reached the
            // platform.
            var ex = Assert.Throws<BizException>(() => new BaishuiModel(url).SmzJhxtHzqhhm(new SmzJhxtHzqhhmRequest { rxsfzBdxh = bdxh, qhhm = "A002" }));
            Assert.Contains("已回置取号号码A001", ex.Message);
        }

        [Theory]
        [InlineData("no face", 100)]
        [InlineData("no ID number", 101)]
        [InlineData("rejected", 106)]
        [InlineData("platform error", 99)]
        public void ComparisonFailsWithItsCode(string failure, int code)
        {
            if (failure != "no face")
            {
                CameraSeesSomeone();
            }
            if (failure == "platform error")
            {
                SystemControl.Update("REALNAME_CHECK_API", "http://127.0.0.1:1/");
            }
            // Without the card's photo the platform has nothing to compare the face with.
            ValidationManager.SetIdCard(Card(failure != "rejected", failure == "no ID number" ? "" : "330102198502022345"));

            ValidationManager.Validate(new FaceHelper().Detect());

            Assert.Equal(code, ValidationManager.LastValidationMessage.ErrorCode);
            // After any failure no verify record is kept.
            Assert.Null(ValidationManager.TicketVerify);
        }

        /// <summary>
        /// Both methods are private and static, so they are looked up once per class and invoked
        /// with a null target.
        /// </summary>
        private static readonly MethodInfo makeTicketDoc = typeof(PrintManager).GetMethod("MakeTicketDoc", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly MethodInfo onPrintPage = typeof(PrintManager).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Static);

        private static void Configure(params string[] keyValues)
        {
            // Takes alternating key and value arguments and expects an even count.
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                SystemControl.Update(keyValues[i], keyValues[i + 1]);
            }
        }

        private static bool SamePixels(Bitmap a, Bitmap b)
        {
            // Pixels are compared only when the sizes match. i walks the image row by row with x =
            // i % Width and y = i / Width; for example, i=70 on a 64-wide image is (6,1).
            return a.Size == b.Size && Enumerable.Range(0, a.Width * a.Height).All(i => a.GetPixel(i % a.Width, i / a.Width) == b.GetPixel(i % a.Width, i / a.Width));
        }

        [Fact]
        public void BookedTicketPrintsItsLinesAndPage()
        {
            // "\\n" puts a literal backslash-n into the setting. The ticket splits the head at it,
            // as the first two expected lines show.
            Configure("PRINT_TICKET_HEAD", "欢迎光临\\n示例办税服务厅", "SHOW_SPECIAL_TAG", "1", "PRINT_TICKET_QR_ON", "1",
                "PRINT_TICKET_QR_URL", "http://127.0.0.1/q?t={TKT_ID}&h={BS_TAX_REGNUM}", "BS_TAX_REGNUM", "10113300000000001",
                "PRINT_TICKET_FOOT", "请留意叫号", "PRINT_TICKET_EXTRA", "咨询电话12366", "PRINT_TICKET_EXTRA2", "谢谢");
            DatabaseFixture.Exec("", "insert into [special_taxers] (taxer_phone,special_text) values ('13900000000','绿色通道')");
            ValidationManager.DefaultPhone = "13900000000";
            // With no ID card set, the tag shown after the number comes from the special_taxers
            // row for DefaultPhone.
            ValidationManager.IDCard = null;
            business biz = DatabaseFixture.AddBusiness("A", "综合业务");
            // A002 and the booked A001 are both waiting for this business, so the expected count
            // line reports 2 waiting.
            DatabaseFixture.AddTicket("A002", 0, "09:00:00", biz.UID, ticket_status.waiting);
            ticket booked = new ticket { TKT_ID = "A001", TKT_DATE = DateTime.Today, TKT_TIME = "09:30:00", BIZ_UID = biz.UID, STATUS = (int)ticket_status.waiting, IS_LINK = 1 };
            booked.Add();

            // MakeTicketDoc returns the lines in print order. The QR line has null text and
            // carries an image.
            var lines = (List<PrintLine>)makeTicketDoc.Invoke(null, new object[] { booked });

            Assert.Equal(new[] { "欢迎光临", "示例办税服务厅", "综合业务", "A001(网)绿色通道", null, "请留意叫号", "本业务有2人正在等候",
                "取号时间 " + DateTime.Today.ToString("yyyy-MM-dd") + " 09:30:00", "咨询电话12366", "谢谢" }, lines.Select(l => l.text));
            // The fifth line's image must match the QR encoding of PRINT_TICKET_QR_URL with
            // {TKT_ID} and {BS_TAX_REGNUM} filled in.
            Assert.True(SamePixels((Bitmap)ResourceHelper.QRCodeEncode("http://127.0.0.1/q?t=A001&h=10113300000000001"), (Bitmap)lines[4].image));

            using (Bitmap page = new Bitmap(280, 800))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                Rectangle bounds = new Rectangle(0, 0, page.Width, page.Height);
                // OnPrintPage takes a sender, the event args and the ticket. The sender is passed
                // as null.
                onPrintPage.Invoke(null, new object[] { null, new PrintPageEventArgs(g, bounds, bounds, new PageSettings()), booked });
                // A pixel counts as ink when its brightness is below half.
                Func<int, int, bool> ink = (x, y) => page.GetPixel(x, y).GetBrightness() < 0.5f;
                // The QR code is drawn 84 px square in the middle of the 280 px page: the longest run of rows inked
                // only between x 98 and 182 is its height less its white border.
                int run = 0, longest = 0;
                for (int y = 0; y < page.Height; y++)
                {
                    // Range(98, 85) covers x 98 through 182. A row qualifies when it has ink there
                    // and none left of 96 or right of 184.
                    bool middleOnly = Enumerable.Range(98, 85).Any(x => ink(x, y)) && !Enumerable.Range(0, 280).Any(x => (x < 96 || x > 184) && ink(x, y));
                    run = middleOnly ? run + 1 : 0;
                    longest = Math.Max(longest, run);
                }
                // The run must lie between 60 and 84 rows: no taller than the 84 px square, and
                // not much shorter than its inked part.
                Assert.InRange(longest, 60, 84);
                // Row 10 must have ink somewhere across the page width.
                Assert.True(Enumerable.Range(0, 280).Any(x => ink(x, 10)), "the head line is drawn at the top");
            }
        }
    }
}
