/*
 * Tests the BaishuiModel client against a local Platform server that PlatformFixture starts on a
 * free loopback port. xUnit builds that fixture once and shares it among every test in
 * TorroTroTests. The tests cover face comparison and then write-back, which reuses the comparison
 * number. They also cover the appointment, matter and taxpayer queries. Failures are checked too:
 * the platform's error code carried in Exception.Source, a non-JSON reply, and direct parsing
 * through JsonUtils and HttpUtils.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TaxHallPlatform;
using TorroTro.Common.Exceptions;
using TorroTro.Common.Utils;
using TorroTro.Model;
using TorroTro.Request;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>The tax-hall platform stand-in on a free 127.0.0.1 port, serving its own platform.json.</summary>
    public class PlatformFixture : IDisposable
    {
        public readonly string Url;
        private readonly Platform platform;

        public PlatformFixture()
        {
            // Binding to port 0 lets the OS pick a free port. Stopping the probe right after
            // releases that port so Platform can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            platform = new Platform(port);
            platform.Start();
            // The trailing slash lets tests append a path, as the non-JSON test does with
            // "gateway".
            Url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            // xUnit calls this once, after the last test of the class that uses the fixture.
            platform.Dispose();
        }
    }

    /// <summary>BaishuiModel as the kiosk calls it (REALNAME_CHECK_API = the stand-in).</summary>
    public class TorroTroTests : IClassFixture<PlatformFixture>
    {
        /// <summary>
        /// Passed as bsdt_djxh to the appointment and matter queries.
        /// </summary>
        private const string Hall = "10113300000000001";
        private readonly string url;

        public TorroTroTests(PlatformFixture platform)
        {
            url = platform.Url;
        }

        /// <summary>
        /// Only the head picture varies between tests. Passing null makes the platform answer with
        /// error code "02" instead of a result.
        /// </summary>
        private static SmzRxsfzBdRequest Comparison(string headPic)
        {
            return new SmzRxsfzBdRequest { xm = "李四", sfzhm = "330102198502022345", xb = "2", sfzzmPic = "/9j/card", headPic = headPic, sjlyDm = "1" };
        }

        [Fact]
        public void FaceComparisonPassesWithBothPictures()
        {
            var res = new BaishuiModel(url).SmzRxsfzBd(Comparison("/9j/face"));
            Assert.Equal("1", res.result.bdjg);
            Assert.StartsWith("BD", res.result.rxsfzBdxh);
            Assert.Equal("Y", res.result.isVip);
            Assert.Equal("未年检", res.result.nj);
        }

        [Fact]
        public void WriteBackNeedsTheComparisonNumber()
        {
            BaishuiModel rn = new BaishuiModel(url);
            // The same BaishuiModel instance gets the comparison number here, and the write-back
            // below must quote it.
            string bdxh = rn.SmzRxsfzBd(Comparison("/9j/face")).result.rxsfzBdxh;
            Assert.Equal("00", rn.SmzJhxtHzqhhm(new SmzJhxtHzqhhmRequest { rxsfzBdxh = bdxh, qhhm = "A001" }).result.code);
            // Appending "9" gives a number that no comparison returned, so the call fails with a
            // BizException. Its message starts with the interface's name and a colon.
            var ex = Assert.Throws<BizException>(() => rn.SmzJhxtHzqhhm(new SmzJhxtHzqhhmRequest { rxsfzBdxh = bdxh + "9", qhhm = "A002" }));
            Assert.StartsWith("[9.2.1实名制叫号系统-回置取号号码]接口访问失败：", ex.Message);
        }

        [Fact]
        public void TodaysAppointmentsReadAsTheKioskReadsThem()
        {
            // The same day is both the start and the end of the range, so only today's
            // appointments are asked for.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            var res = new BaishuiModel(url).SmzJhxtGetYyxx(new SmzJhxtGetYyxxRequest { bsdt_djxh = Hall, rq_q = today, rq_z = today });
            Assert.Equal(new[] { "Y0001", "Y0002" }, res.result.dataList.Select(o => o.sjqh_xh));
            Assert.Equal(2, Convert.ToInt32(res.result.dataList[1].ywflbm));
            // 10.5 hours after midnight is 10:30 today.
            Assert.Equal(DateTime.Today.AddHours(10.5), Convert.ToDateTime(res.result.dataList[1].yysjz));
        }

        [Fact]
        public void MattersOfTheHall()
        {
            var res = new BaishuiModel(url).SmzJhxtGetSssxdm(new SmzJhxtGetSssxdmRequest { bsdt_djxh = Hall });
            Assert.Equal(new[] { "0101", "0201", "0301" }, res.result.dataList.Select(o => o.sssx_dm));
            Assert.Equal("发票领用", res.result.dataList[1].sssx_mc);
        }

        [Fact]
        public void OtherOperationsShareTheEnvelopePath()
        {
            var res = new BaishuiModel(url).SmzJhxtGetNsrxxBynsrsbh(new SmzJhxtGetNsrxxBynsrsbhRequest { nsrsbh = "91330000000000002X" });
            Assert.Equal("杭州样例贸易有限公司", res.result.nsrmc);
        }

        [Fact]
        public void PlatformErrorCodeTravelsInSource()
        {
            var ex = Assert.Throws<BizException>(() => new BaishuiModel(url).SmzRxsfzBd(Comparison(null)));
            // The platform's error code is read from Source, not from the message.
            Assert.Equal("02", ex.Source);
        }

        [Fact]
        public void NonJsonReplyIsAnAccessFailure()
        {
            // Posting to url + "gateway" gets a reply that is not JSON. The message then stops at
            // the interface name, with no colon and no detail, unlike the write-back failure.
            var ex = Assert.Throws<BizException>(() => new BaishuiModel(url + "gateway").SmzRxsfzBd(Comparison("/9j/face")));
            Assert.Equal("[9.1.1人像身份证比对]接口访问失败", ex.Message);
        }

        [Fact]
        public void RepliesAndFormsAreReadWhateverTheirShape()
        {
            Assert.Equal(new[] { "0101", "0201" }, JsonUtils.JsonDeserialize<string[]>("[\"0101\",\"0201\"]"));
            // The leading CRLF and space before the object must not stop deserialization.
            Assert.Equal("A001", JsonUtils.JsonDeserialize<SmzJhxtHzqhhmRequest>("\r\n {\"qhhm\":\"A001\"}").qhhm);
            // The bare "debug" has no '=', and Assert.Single below proves it adds no value of its
            // own.
            var form = HttpUtils.AnalysisHttpContent("ywId=9.1.1&debug");
            Assert.Equal("9.1.1", Assert.Single(form.Values));
        }
    }
}
