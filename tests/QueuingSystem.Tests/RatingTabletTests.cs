using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AndroidRankSDK;
using Newtonsoft.Json.Linq;
using QueuingSystemSDK;
using QueuingSystemSDK.AndroidRankSDK;
using RatingTablet;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>The rating-tablet stand-in on 127.0.0.1:9500, the port EvaluateClient dials (ScreenPort).</summary>
    public class TabletFixture : IDisposable
    {
        /// <summary>
        /// Grade 4 is the rating the evaluation test expects back in its callback.
        /// </summary>
        public readonly Tablet Tablet = new Tablet(9500) { Grade = 4, RatingDelay = 300 };

        public TabletFixture()
        {
            // Started once for the class, so every test shares this listener and its recorded
            // frames.
            Tablet.Start();
        }

        public void Dispose()
        {
            Tablet.Dispose();
        }
    }

    /// <summary>EvaluateClient as a counter program calls it; the window's RANK_ADDRESS points at the stand-in.</summary>
    [Collection("database")]
    public class RatingTabletTests : IClassFixture<TabletFixture>
    {
        private readonly Tablet tablet;

        public RatingTabletTests(TabletFixture fixture)
        {
            DatabaseFixture.Updated();
            // The window row is inserted after the database is prepared. Its RANK_ADDRESS sends
            // EvaluateClient to the local tablet.
            DatabaseFixture.Exec("", "insert into [window] (UID,NAME,ENABLED,RANK_ADDRESS) values (3,@p0,1,@p1)", "3号窗口", "127.0.0.1");
            EvaluateClient.CurrentWindow = new window(3);
            tablet = fixture.Tablet;
            // Frames left by an earlier test would otherwise satisfy WaitFor.
            tablet.Clear();
        }

        /// <summary>An employee whose picture is a local file, read through ResourceHelper's download cache.</summary>
        private static employee Clerk()
        {
            // The file name carries the process id. Deleting EMPLOYEE_HEAD_31.png from the cache
            // makes the picture be read from this file again.
            string picture = Path.Combine(Path.GetTempPath(), "qs-clerk-" + Process.GetCurrentProcess().Id + ".png");
            using (Bitmap b = new Bitmap(60, 80)) b.Save(picture, ImageFormat.Png);
            File.Delete(ConfigHelper.GetPath(Path.Combine("Cache", "EMPLOYEE_HEAD_31.png")));
            return new employee { UID = 31, ID = "E031", NAME = "王芳", IMAGE = new Uri(picture).AbsoluteUri };
        }

        private static Image Picture(byte[] bytes)
        {
            // The stream is left open because GDI+ needs it for as long as the Image lives.
            return Image.FromStream(new MemoryStream(bytes));
        }

        [Fact]
        public void InitializeShowsTheEmployeeThenTextAndWelcome()
        {
            // The four-argument callback is not needed here and does nothing.
            EvaluateClient.initialize("纳税服务厅", Clerk(), 30, false, (s, r, m, d) => { });
            EvaluateClient.ShowString("A001 请到3号窗口", "3号窗口", Brushes.Red);
            EvaluateClient.welcome("欢迎光临", "3号窗口", new Person { name = "王芳" });

            JObject init = tablet.WaitFor(SocketMsg.init).Message;
            Assert.Equal("纳税服务厅", (string)init["title"]);
            Assert.Equal("王芳", (string)init.SelectToken("msg.person.name"));
            string avatar = (string)init.SelectToken("msg.person.avatar");
            // The avatar arrives as a PNG data URI. Its base64 part must decode to 150x220, not
            // the 60x80 source, so the client resizes the photo.
            using (Image head = Picture(Convert.FromBase64String(avatar.Substring("data:image/png;base64,".Length))))
                Assert.Equal(new Size(150, 220), head.Size);
            Assert.Equal("A001 请到3号窗口", (string)tablet.WaitFor(SocketMsg.showString).Message.SelectToken("msg.topPartText"));
            Assert.Equal("欢迎光临", (string)tablet.WaitFor(SocketMsg.welcome).Message.SelectToken("msg.topPartText"));
        }

        [Fact]
        public void EvaluateHandsTheTabletsRatingToTheCallback()
        {
            ticket t = DatabaseFixture.AddTicket("A002", 0, "09:30:00", null, ticket_status.dealing);
            // The ticket_verify row for ticket t supplies the contact name and phone that the
            // rating carries back.
            DatabaseFixture.Exec("", "insert into [ticket_verify] (NAME,CODE,TKT_UID,DATE,PHONE) values (@p0,@p1,@p2,@p3,@p4)",
                "李四", "330102198502022345", t.UID, DateTime.Now, "13800000000");
            BlockingCollection<string> replies = new BlockingCollection<string>();

            EvaluateClient.evaluate(t, Clerk(), replies.Add);

            string rating;
            // Replies are taken, waiting up to 10 s each, until one contains cmdId 2, the rating.
            // If none comes, TryTake leaves rating null and JObject.Parse throws.
            while (replies.TryTake(out rating, 10000) && !rating.Contains("\"cmdId\":2")) { }
            JObject result = JObject.Parse(rating);
            Assert.Equal(4, (int)result.SelectToken("msg.ticketinfo.grade"));
            Assert.Equal("李四", (string)result.SelectToken("msg.ticketinfo.contactname"));
            Assert.Equal("13800000000", (string)result.SelectToken("msg.ticketinfo.contactphone"));
        }

        [Fact]
        public void MirroredScreenAndCaptureArriveAsJpegs()
        {
            EvaluateClient.initialize("纳税服务厅", Clerk(), 30, false, (s, r, m, d) => { });
            EvaluateClient.printScreen();
            // Starts mirroring; WaitFor's null result is explained by the message below.
            Frame mirrored = tablet.WaitFor(SocketMsg.printScreen);
            // Mirroring is stopped before the assertions, so it ends even if they fail.
            EvaluateClient.cancelPrintScreen();
            Assert.True(mirrored != null, "no screen frame: the capture needs an X display (DISPLAY; .ci/run starts Xvfb)");
            using (Image screen = Picture(mirrored.Screen))
                Assert.Equal(ImageFormat.Jpeg, screen.RawFormat);

            // The tablet must get the captured bitmap at its own 64x48 size.
            EvaluateClient.CaptureScreen(new Bitmap(64, 48));
            using (Image captured = Picture(tablet.WaitFor(SocketMsg.captureScreen).Screen))
                Assert.Equal(new Size(64, 48), captured.Size);
        }

        [Fact]
        public void UpdateAndExitReachTheTablet()
        {
            // an employee with no photo gets the SDK's Resources/face_unknown.png
            EvaluateClient.initialize("纳税服务厅", new employee { UID = 33, ID = "E033", NAME = "张三" }, 30, false, (s, r, m, d) => { });
            // An employee without IMAGE still gets a data URI avatar.
            Assert.StartsWith("data:image", (string)tablet.WaitFor(SocketMsg.init).Message.SelectToken("msg.person.avatar"));
            // the tablet's answer reaches the callback of the message it answers, on the client's one connection
            BlockingCollection<string> answers = new BlockingCollection<string>();
            // The tablet's answer is delivered to answers.Add, matched to this message by its
            // MsgId.
            EvaluateClient.updateversion("http://127.0.0.1:8851/rank.apk", "13301", answers.Add);
            JObject update = tablet.WaitFor(SocketMsg.updateApk).Message;
            string answer;
            Assert.True(answers.TryTake(out answer, 5000), "no answer to the update");
            // The answer's MsgId must equal the updateApk frame's id, taken as a short and widened
            // to int.
            Assert.Equal((int)(short)tablet.WaitFor(SocketMsg.updateApk).MsgId, (int)JObject.Parse(answer)["MsgId"]);
            Assert.Equal("http://127.0.0.1:8851/rank.apk", (string)update.SelectToken("msg.updateConfig.updateUrl"));
            Assert.Equal("13301", (string)update.SelectToken("msg.updateConfig.unitCode"));

            EvaluateClient.Exit();
            // Exit must reach the tablet as an exit frame.
            Assert.NotNull(tablet.WaitFor(SocketMsg.exit));
        }

        [Fact]
        public void AnEmployeeWhosePictureCannotBeLoadedDoesNotGetThePreviousOnes()
        {
            EvaluateClient.initialize("纳税服务厅", Clerk(), 30, false, (s, r, m, d) => { });
            string first = (string)tablet.WaitFor(SocketMsg.init).Message.SelectToken("msg.person.avatar");
            tablet.Clear();
            // A picture that cannot be loaded must not leave the first employee's avatar in place.
            EvaluateClient.initialize("纳税服务厅", new employee { UID = 34, ID = "E034", NAME = "李明", IMAGE = "file:///nonexistent/e034.png" }, 30, false, (s, r, m, d) => { });
            Assert.NotEqual(first, (string)tablet.WaitFor(SocketMsg.init).Message.SelectToken("msg.person.avatar"));
        }

        [Fact]
        public void ANewRatingClosesTheEarlierRatingsConnection()
        {
            ticket t = DatabaseFixture.AddTicket("A003", 0, "09:40:00", null, ticket_status.dealing);
            // Counts established TCP connections to port 9500 across the whole machine.
            Func<int> open = () => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == 9500 && c.State == TcpState.Established);
            EvaluateClient.evaluate(t, Clerk(), s => { });
            tablet.WaitFor(SocketMsg.evaluate);
            int afterFirst = open();
            tablet.Clear();
            EvaluateClient.evaluate(t, Clerk(), s => { });
            tablet.WaitFor(SocketMsg.evaluate);
            // The pause gives the earlier connection time to close before counting.
            Thread.Sleep(200);
            // Equal counts mean the second evaluation did not add a connection on top of the
            // first.
            Assert.Equal(afterFirst, open());
        }

        // The tablet closing the connection between two messages: the client connects again.
        [Fact]
        public async Task AConnectionThePeerClosedIsOpenedAgain()
        {
            // Port 0 lets the system pick a free port.
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                var client = new SocketHelper.AsynchronousClient("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port);
                // Each round closes the accepted connection after replying, so the second message
                // must arrive on a new connection.
                for (int i = 0; i < 2; i++)
                {
                    // The returned event is awaited below, after the reply has been written.
                    ManualResetEvent replied = client.AsyncSend(new byte[] { 1 });
                    Task<TcpClient> accepted = peer.AcceptTcpClientAsync();
                    Assert.True(accepted == await Task.WhenAny(accepted, Task.Delay(5000)), "message " + i + " came on no new connection");
                    using (TcpClient connection = await accepted)
                    {
                        connection.GetStream().ReadByte();
                        connection.GetStream().Write(new byte[] { (byte)'o', (byte)'k', 0 }, 0, 3);
                        Assert.True(replied.WaitOne(5000));
                    }
                    // Gives the client time to see the close before the next send.
                    Thread.Sleep(200);
                }
            }
            finally
            {
                peer.Stop();
            }
        }

        // A tablet that cannot be reached: a one-way message gives up after the connect wait.
        [Fact]
        public async Task AOneWayMessageToNoTabletReturns()
        {
            // A port is bound and released at once, so the test has a port where nothing listens.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Task beat = Task.Run(() => new SocketService("127.0.0.1", port).DoBeat());
            // DoBeat must return within 15 s instead of waiting on the connection.
            Assert.Same(beat, await Task.WhenAny(beat, Task.Delay(15000)));
        }

        [Fact]
        public void InitializeWithoutAnEmployeeNameIsRefused()
        {
            // An employee without NAME is refused with CustomException.
            Assert.Throws<CustomException>(() => EvaluateClient.initialize("纳税服务厅", new employee { UID = 32, ID = "E032" }, 30, false, (s, r, m, d) => { }));
        }
    }
}
