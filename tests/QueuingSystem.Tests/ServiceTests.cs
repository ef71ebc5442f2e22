/*
 * Runs QueuingSystemService.exe under mono as a separate process and checks its speech, LED,
 * message-queue, database and TV routes over JSON, SOAP and WebSocket. ServiceProcess copies the
 * test build output to a temporary folder. It rewrites the copied config for this run's databases,
 * a speech subfolder and ports 47331/47332, then starts the process and waits for its first output
 * line. The class fixture keeps that process running for all ServiceTests. WsClient connects to
 * the WebSocket port with a serial cookie and queues the texts it receives for Next. Each test
 * calls DatabaseFixture.Updated first, and the queue tests clear their topics through the Reset
 * route.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using QueuingSystemSDK;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// QueuingSystemService.exe started as the README says (mono, its App.config), from a copy of the build output
    /// whose config points at this run's databases, a speech folder and ports of its own on 127.0.0.1.
    /// </summary>
    public class ServiceProcess : IDisposable
    {
        /// <summary>
        /// The port must match the one the default constructor passes. JSON routes live under Url +
        /// "/json/", while SOAP calls use Url itself.
        /// </summary>
        public const string Url = "http://127.0.0.1:47331/QueuingSystemService";
        public const string WebSocketUrl = "ws://127.0.0.1:47332/";
        public readonly string Folder;
        public string SpeechFolder => Path.Combine(Folder, "speech");
        private Process process;

        public ServiceProcess() : this(47331, 47332)
        {
        }

        protected ServiceProcess(int port, int webSocketPort)
        {
            // The folder is named by process id and port, so a fixture with other ports gets its
            // own copy.
            Folder = Path.Combine(Path.GetTempPath(), "qs-service-" + Process.GetCurrentProcess().Id + "-" + port);
            Directory.CreateDirectory(Folder);
            // Only the top-level files of the base directory are copied.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)), true);
            }
            string data = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
            string config = Path.Combine(Folder, "QueuingSystemService.exe.config");
            XDocument xml = XDocument.Load(config);
            Set(xml, "appSettings", "key", "WebSocketPort", "value", webSocketPort.ToString());
            Set(xml, "appSettings", "key", "SpeechFolder", "value", SpeechFolder);
            Set(xml, "connectionStrings", "name", "default", "connectionString", "Data Source=" + Path.Combine(data, "default.db"));
            Set(xml, "connectionStrings", "name", "center", "connectionString", "Data Source=" + Path.Combine(data, "center.db"));
            foreach (XElement address in xml.Descendants("baseAddresses").Elements())
            {
                // Every base address on port 8733 is moved to the chosen port. Addresses on any
                // other port are left as they are.
                address.SetAttributeValue("baseAddress", address.Attribute("baseAddress").Value.Replace(":8733/", ":" + port + "/"));
            }
            xml.Save(config);
            Start();
        }

        private static void Set(XDocument xml, string section, string keyName, string key, string name, string value)
        {
            // Single throws when the section has no add element with that key, or more than one.
            xml.Root.Element(section).Elements("add").Single(e => (string)e.Attribute(keyName) == key).SetAttributeValue(name, value);
        }

        public void Start()
        {
            // The copied folder is the working directory. stdin and stdout are redirected so Stop
            // can send Enter and Start can read the startup line.
            process = Process.Start(new ProcessStartInfo("mono", "QueuingSystemService.exe")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // ReadLine blocks until the service prints its first line, so Start returns only once
            // the service is up. A null or different first line fails the fixture.
            Assert.StartsWith("QueuingSystemService started", process.StandardOutput.ReadLine());
        }

        /// <summary>
        /// Enter stops the service.
        /// </summary>
        public void Stop()
        {
            process.StandardInput.WriteLine();
            // Waits up to 10 s for the process to exit.
            Assert.True(process.WaitForExit(10000));
        }

        public void Dispose()
        {
            // The process is killed only if Stop has not ended it, and then the copied folder is
            // removed.
            if (!process.HasExited)
            {
                process.Kill();
            }
            Directory.Delete(Folder, true);
        }

        public static JObject Get(string route)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The response body must parse as a JSON object.
                return JObject.Parse(client.DownloadString(Url + "/json/" + route));
            }
        }

        public static JObject Post(string route, object body)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The body is serialised with JsonUtils and posted as application/json.
                return JObject.Parse(client.UploadString(Url + "/json/" + route, JsonUtils.JsonSerializer(body)));
            }
        }

        public static object Soap(string method, params object[] args)
        {
            // The call goes through WcfHelper with the IWCFService contract and returns the
            // method's result as an object.
            return WcfHelper.ExecuteMethod<IWCFService>(Url, method, args);
        }
    }

    /// <summary>
    /// A WebSocket client of the service, with a serial cookie; keeps what it receives.
    /// </summary>
    public sealed class WsClient : IDisposable
    {
        /// <summary>
        /// One socket per client, connected by the constructor.
        /// </summary>
        private readonly WebSocketSharp.WebSocket socket = new WebSocketSharp.WebSocket(ServiceProcess.WebSocketUrl);
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

        public WsClient(int serial)
        {
            socket.SetCookie(new WebSocketSharp.Net.Cookie("serial", serial.ToString()));
            // The cookie and handler are set before Connect, so the cookie goes with the handshake
            // and no message is missed.
            socket.OnMessage += (sender, e) => Received.Add(e.Data);
            socket.Connect();
        }

        public void Send(object message)
        {
            // Messages go out as URL-encoded JSON.
            socket.Send(HttpUtility.UrlEncode(JsonUtils.JsonSerializer(message)));
        }

        public string Next(int milliseconds = 5000)
        {
            string text;
            // Returns null when nothing arrives within the wait. A wait of 0 checks without
            // waiting.
            return Received.TryTake(out text, milliseconds) ? text : null;
        }

        public void Dispose()
        {
            socket.Close();
        }
    }

    [Collection("database")]
    public class ServiceTests : IClassFixture<ServiceProcess>
    {
        private readonly ServiceProcess service;

        public ServiceTests(ServiceProcess service)
        {
            this.service = service;
            DatabaseFixture.Updated();
        }

        private string[] Wavs(int count)
        {
            // Polls up to 100 times at 100 ms, about 10 s, until the folder holds at least count
            // files. It then returns whatever .wav files exist, so callers assert the count.
            for (int i = 0; i < 100 && (!Directory.Exists(service.SpeechFolder) || Directory.GetFiles(service.SpeechFolder).Length < count); i++)
            {
                Thread.Sleep(100);
            }
            return Directory.GetFiles(service.SpeechFolder, "*.wav");
        }

        [Fact]
        public void SpeechBySoapAndJsonWritesAWavPerText()
        {
            SystemControl.Update("LEDAUDIOSERVICE_TYPE", "SOAP");
            // The same Read is made once with the setting SOAP and once with JSON, and each call
            // must add one .wav.
            LedAudioServiceInvoker.Read(ServiceProcess.Url, "请A001号到1号窗口");
            Assert.Single(Wavs(1));

            SystemControl.Update("LEDAUDIOSERVICE_TYPE", "JSON");
            LedAudioServiceInvoker.Read(ServiceProcess.Url, "请A002号到2号窗口");
            Assert.Equal(2, Wavs(2).Length);
            Assert.Equal(0, (int)ServiceProcess.Post("ReadAsync", new { name = "请A003号到3号窗口" })["code"]);
            // A .wav longer than 44 bytes has data beyond a canonical RIFF header.
            Assert.All(Wavs(3), f => Assert.True(new FileInfo(f).Length > 44, f));

            Assert.Equal(0, (int)ServiceProcess.Soap("ReadAsync", "请A004号到4号窗口"));
            Assert.Equal(4, Wavs(4).Length);
            // a call the service cannot take fails instead of answering null
            Assert.ThrowsAny<Exception>(() => ServiceProcess.Soap("Speak", "请A005号到5号窗口"));
        }

        [Fact]
        public void LedTextReachesOnlyTheSessionsWithThatSerial()
        {
            using (WsClient led7 = new WsClient(7))
            using (WsClient led8 = new WsClient(8))
            {
                SystemControl.Update("LEDAUDIOSERVICE_TYPE", "SOAP");
                // Only the session whose serial cookie is 7 should get this text.
                LedAudioServiceInvoker.Send(ServiceProcess.Url, new List<LedClient> { new LedClient { serial = 7 } }, "A001 1号窗口");
                Assert.Equal("A001 1号窗口", led7.Next());

                SystemControl.Update("LEDAUDIOSERVICE_TYPE", "JSON");
                LedAudioServiceInvoker.Send(ServiceProcess.Url, new List<LedClient> { new LedClient { serial = 8 } }, "A002 2号窗口");
                Assert.Equal("A002 2号窗口", led8.Next());
                // led7 must not get the serial-8 text within 500 ms, and led8 must have nothing
                // left over.
                Assert.Null(led7.Next(500));
                Assert.Null(led8.Next(0));
            }
        }

        [Fact]
        public void MessageQueueKeepsItsStateAcrossARestart()
        {
            // JSON Push returns the new message's guid in data, and SOAP Push returns a
            // Notification.
            string first = (string)ServiceProcess.Post("Push", new { topic = "mq", channel = "c1", command = "call", data = "A001" })["data"];
            Notification second = (Notification)ServiceProcess.Soap("Push", "mq", "c1", "call", "A002");
            // Pull hands out the first pushed message.
            Assert.Equal(first, ((Notification)ServiceProcess.Soap("Pull", "mq", "c1")).guid);

            Assert.Equal(1, (int)ServiceProcess.Post("Ackownledge", new { guid = first })["effects"]);
            // A second Ackownledge of the same guid is answered with a message instead of an
            // effect count.
            Assert.Equal("已经确认过的消息", (string)ServiceProcess.Post("Ackownledge", new { guid = first })["message"]);
            // Once the first is acknowledged, Pull moves on to the second. JSON Pull returns the
            // message as a JSON string in data.
            Assert.Equal(second.guid, JObject.Parse((string)ServiceProcess.Post("Pull", new { topic = "mq", channel = "c1" })["data"])["guid"]);
            // Commit removes the first message, so committing it again reports success false.
            Assert.Equal(1, (int)ServiceProcess.Soap("Commit", first));
            JObject unknown = ServiceProcess.Post("Commit", new { guid = first });
            Assert.Equal("消息不存在或者已经完成提交", (string)unknown["message"]);
            Assert.False((bool)unknown["success"]);

            // Across the restart the queue state is kept: Healthy reports lag 1 for mq/c1, the
            // second message still uncommitted.
            service.Stop();
            service.Start();
            Assert.Equal("[{\"topic\":\"mq\",\"channel\":\"c1\",\"lag\":1}]", (string)ServiceProcess.Get("Healthy")["data"]);
            // CommitAll commits the one left, so a second CommitAll finds nothing to commit.
            Assert.Equal(1, (int)ServiceProcess.Post("CommitAll", new { topic = "mq", channel = "c1" })["effects"]);
            Assert.Equal(0, (int)ServiceProcess.Soap("CommitAll", "mq", "c1"));

            ServiceProcess.Soap("Push", "mq", "c2", "call", "A003");
            // Reset removes the A003 message as its one effect, and Healthy is empty afterwards.
            Assert.Equal(1, (int)ServiceProcess.Get("Reset")["effects"]);
            Assert.Equal("[]", (string)ServiceProcess.Get("Healthy")["data"]);
        }

        [Fact]
        public void WebSocketSubscriberGetsTheNextMessageOnlyAfterItsCommit()
        {
            string first = (string)ServiceProcess.Post("Push", new { topic = "tv", channel = "1", command = "call", data = "A001" })["data"];
            string second = (string)ServiceProcess.Post("Push", new { topic = "tv", channel = "1", command = "call", data = "A002" })["data"];
            // Both messages are pushed before the subscriber connects, so the first arrives on
            // subscribe.
            using (WsClient tv = new WsClient(1))
            {
                tv.Send(new { command = "subscribe", data = "tv", channel = "1" });
                Assert.Equal(first, (string)JObject.Parse(tv.Next())["guid"]);

                tv.Send(new { command = "commit", guid = "no-such-guid", data = "tv", channel = "1" });
                // An unknown guid gets no reply and does not release the next message within 1 s.
                Assert.Null(tv.Next(1000));

                // Committing the delivered guid makes the service send the second message.
                tv.Send(new { command = "commit", guid = first, data = "tv", channel = "1" });
                JObject next = JObject.Parse(tv.Next());
                Assert.Equal(second, (string)next["guid"]);
                Assert.Equal("A002", (string)next["data"]);
            }
            // first was already committed over the socket, so this Commit has no effect. Reset
            // then clears the tv topic.
            Assert.Equal(0, (int)ServiceProcess.Post("Commit", new { guid = first })["effects"]);
            ServiceProcess.Get("Reset");
        }

        [Fact]
        public void DBUpdateUpgradesTheConfiguredDatabase()
        {
            // Starts from DatabaseFixture.Fresh. After DBUpdate, ticket_book must exist and
            // DB_VERSION must hold the version asserted below.
            DatabaseFixture.Fresh();
            JObject result = ServiceProcess.Get("DBUpdate");
            Assert.Equal("OKOKOK", (string)result["message"]);
            Assert.True(DbHelperSQL.ExistsTable("ticket_book"));
            Assert.Equal("20240823", SystemControl.Get("DB_VERSION"));
        }

        [Fact]
        public void TVStatusAndBizListComeFromTheDatabase()
        {
            business biz = DatabaseFixture.AddBusiness("A", "综合业务");
            // Business B is disabled, so BizList must leave it out.
            DatabaseFixture.Exec("", "insert into [business] (PREFIX,NAME,ENABLED,TYPE) values ('B',N'停用业务',0,0)");
            DatabaseFixture.AddTicket("A001", 0, "09:00:00", biz.UID, ticket_status.waiting);
            DatabaseFixture.AddTicket("A002", 0, "09:01:00", biz.UID, ticket_status.calling);

            JObject status = JObject.Parse((string)ServiceProcess.Get("TVStatus")["data"]);
            // Only A001 is waiting, so WAITING_W holds exactly that ticket and not the calling
            // A002.
            Assert.Equal("A001", (string)status["WAITING_W"].Single()["TKT_ID"]);
            Assert.Equal("综合业务", (string)status["WAITING"].Single()["biz"]["NAME"]);
            Assert.Empty(status["WAITING_M"]);
            Assert.Equal("综合屏客户端", (string)status["CONFIG"]["TV_CLIENT_TITLE"]);

            JObject list = JObject.Parse((string)ServiceProcess.Get("BizList")["data"]);
            // Entries with prefix SP are excluded from the comparison. Apart from them, only the
            // enabled business A is listed.
            Assert.Equal(new[] { "A" }, list["LIST"].Select(b => (string)b["PREFIX"]).Where(p => p != "SP"));
        }
    }
}
