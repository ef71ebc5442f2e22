// Stands in for the remote tax-hall platform (REALNAME_CHECK_API): answers the operations TorroTro sends,
// from platform.json and the request. Saves are recorded in memory and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaxHallPlatform
{
    /// <summary>
    /// Answers requests on the root path by reading the operation name and its JSON request from
    /// one of three form layouts: domain.ywId with domain.parmJson, ywId with requestBody (checked
    /// against the appKey and token under "v2"), or ywId with parJson. Answer builds each reply
    /// from the data file loaded in the constructor. It keeps state across calls: a comparison
    /// stores its request under a generated serial, later operations find it by that serial or by
    /// the queue number written onto it, and some saves edit the loaded person records. Accept
    /// re-arms BeginGetContext before serving and swallows any exception.
    /// </summary>
    public class Platform : IDisposable
    {
        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, JObject> comparisons = new Dictionary<string, JObject>();
        private int serial;

        /// <summary>Requests of the saving operations, in the order they came.</summary>
        public readonly List<JObject> Saved = new List<JObject>();

        public Platform(int port, string dataFile = null)
        {
            data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.json"), Encoding.UTF8));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        private void Accept(IAsyncResult result)
        {
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
                Serve(context);
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            listener.Close();
        }

        // Platform calls go to the root path; any other path gets a plain-text 404, as a web server would.
        private void Serve(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
            // The client percent-encodes JSON with Encoding.Default (UTF-8 under Mono); V2's form is UTF-8.
            var form = HttpUtility.ParseQueryString(body, body.Contains("requestBody=") ? Encoding.UTF8 : Encoding.Default);
            string reply, type = "application/json; charset=utf-8";
            context.Response.StatusCode = 200;
            if (context.Request.Url.AbsolutePath != "/")
            {
                context.Response.StatusCode = 404;
                type = "text/plain";
                reply = "not found";
            }
            else if (form["domain.ywId"] != null)
            {
                JObject ret = new JObject(new JProperty("result", Answer(form["domain.ywId"], Parse(form["domain.parmJson"]))));
                reply = new JObject(new JProperty("domain", new JObject(
                    new JProperty("ywId", form["domain.ywId"]), new JProperty("retJson", ret.ToString(Formatting.None))))).ToString(Formatting.None);
            }
            else if (form["requestBody"] != null)
            {
                JObject v2 = data.Value<JObject>("v2");
                reply = (form["appKey"] == v2.Value<string>("appKey") && form["token"] == v2.Value<string>("token")
                    ? Answer(form["ywId"], Parse(form["requestBody"]))
                    : Error("denied", "appKey或token无效")).ToString(Formatting.None);
            }
            else
            {
                reply = Answer(form["ywId"], Parse(form["parJson"])).ToString(Formatting.None);
            }
            Console.WriteLine("{0} {1} -> {2}", form["domain.ywId"] ?? form["ywId"], context.Request.Url.AbsolutePath, reply.Length > 300 ? reply.Substring(0, 300) : reply);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.KeepAlive = false;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JObject Parse(string json)
        {
            try { return string.IsNullOrEmpty(json) ? null : JObject.Parse(json); } catch (JsonException) { return null; }
        }

        private JObject Ok(string mess, params JProperty[] fields)
        {
            return new JObject(new JProperty("code", "00"), new JProperty("mess", mess), fields);
        }

        private JObject Error(string kind, string mess)
        {
            return new JObject(new JProperty("code", data["errors"].Value<string>(kind)), new JProperty("mess", mess));
        }

        private static JProperty List(IEnumerable<JToken> items)
        {
            return new JProperty("dataList", new JArray(items.ToArray()));
        }

        private JObject Find(string list, string key, string value)
        {
            return data.Value<JArray>(list).OfType<JObject>().FirstOrDefault(o => value != null && o.Value<string>(key) == value);
        }

        private JObject Taxpayer(string nsrsbh)
        {
            return Find("taxpayers", "nsrsbh", nsrsbh);
        }

        private JObject Pick(JObject from, params string[] names)
        {
            return new JObject(names.Where(n => from[n] != null).Select(n => new JProperty(n, from[n])));
        }

        private JObject Ticket(string qhhm)
        {
            lock (comparisons)
            {
                return comparisons.Values.FirstOrDefault(c => qhhm != null && c.Value<string>("qhhm") == qhhm);
            }
        }

        public JObject Answer(string bid, JObject req)
        {
            if (req == null)
            {
                return Error("badRequest", "请求报文不是JSON");
            }
            string S(string name) => req.Value<string>(name);
            JObject person = Find("persons", "sfzhm", S("sfzhm"));
            JObject hall = Find("halls", "bsdt_djxh", S("bsdt_djxh"));
            switch (bid)
            {
                case "smz.rxsfzBd":
                    if (string.IsNullOrEmpty(S("xm")) || string.IsNullOrEmpty(S("sfzhm")))
                        return Error("badRequest", "姓名和身份证号码必填");
                    if (string.IsNullOrEmpty(S("sfzzmPic")) || string.IsNullOrEmpty(S("headPic")))
                        return Error("noPicture", "缺少身份证照片或人像照片");
                    string bdxh = "BD" + DateTime.Now.ToString("yyyyMMdd") + Interlocked.Increment(ref serial).ToString("D6");
                    lock (comparisons) { comparisons[bdxh] = req; }
                    return Ok("比对通过", new JProperty("xsbl", data["similarity"]), new JProperty("bdjg", "1"), new JProperty("rxsfzBdxh", bdxh),
                        new JProperty("nj", person?["nj"]), new JProperty("isVip", person?.Value<string>("isVip") ?? "N"));
                case "smz.jhxtHzqhhm":
                case "smz.saveSmzcjxx":
                    JObject bd;
                    lock (comparisons) { comparisons.TryGetValue(S("rxsfzBdxh") ?? "", out bd); }
                    if (bd == null)
                        return Error("noComparison", "人像身份证比对序号不存在");
                    if (bid == "smz.saveSmzcjxx")
                    {
                        bd["sjhm"] = S("sjhm");
                        JObject who = Find("persons", "sfzhm", bd.Value<string>("sfzhm"));
                        if (who != null && !string.IsNullOrEmpty(S("sjhm")))
                            who["sjhm"] = S("sjhm");
                        return Save(bid, req, "保存成功");
                    }
                    if (string.IsNullOrEmpty(S("qhhm")) || bd["qhhm"] != null)
                        return Error("denied", bd["qhhm"] != null ? "该比对序号已回置取号号码" + bd["qhhm"] : "取号号码必填");
                    bd["qhhm"] = S("qhhm");
                    return Save(bid, req, "回置成功");
                case "smz.jhxtGetYyxx":
                    if (hall == null)
                        return Error("notFound", "办税服务厅不存在");
                    DateTime rqQ = Date(S("rq_q"), DateTime.MinValue), rqZ = Date(S("rq_z"), DateTime.MaxValue);
                    return Ok("查询成功", List(hall.Value<JArray>("appointments").OfType<JObject>().Select(a =>
                    {
                        DateTime day = DateTime.Today.AddDays(a.Value<int>("day"));
                        string rq = day.ToString("yyyy-MM-dd");
                        JObject item = Pick(a, "sjqh_xh", "ywflbm", "ywflmc", "lbdm", "xm", "nsrsbh", "sfzhm", "sjhm", "hqyzm", "yyly");
                        item["bsdt_djxh"] = S("bsdt_djxh");
                        item["rq"] = item["yyrq"] = rq;
                        item["yysjq"] = rq + " " + a.Value<string>("from") + ":00";
                        item["yysjz"] = item["hqjzsj"] = rq + " " + a.Value<string>("to") + ":00";
                        item["yxbz"] = "1";
                        item["qhbz"] = "0";
                        return day >= rqQ && day <= rqZ ? item : null;
                    }).Where(o => o != null)));
                case "smz.jhxtGetSssxdm":
                    return hall == null ? Error("notFound", "办税服务厅不存在") : Ok("查询成功", List(hall["matters"]));
                case "smz.jhxtGetXtcs":
                    JObject swjg = Find("halls", "swjgdm", S("swjgdm"));
                    return swjg == null ? Error("notFound", "税务机关不存在") : Ok("查询成功", List(swjg["params"]));
                case "smz.getsfzbdxx":
                    return person == null ? Error("notFound", "无绑定信息") : Ok("查询成功", new JProperty("nj", person["nj"]));
                case "smz.getSmzcjxx":
                    if (person == null)
                        return new JObject(new JProperty("code", "01"), new JProperty("mess", "未采集实名信息"));
                    return Ok("查询成功", Pick(person, "sjhm", "dljgbz").Properties().ToArray());
                case "smz.jhxtGetBsyGlqyxx":
                case "smz.jhxtGetBdNsrxx":
                    if (person == null)
                        return Error("notFound", "办税员不存在");
                    int index = 0;
                    return Ok("查询成功", new JProperty("tsxx", person["xm"] + "关联企业"), List(person.Value<JArray>("nsrsbh").Select(n => Taxpayer((string)n)).Where(t => t != null).Select(t =>
                    {
                        JObject item = Pick(t, "djxh", "nsrsbh", "nsrmc");
                        item[bid == "smz.jhxtGetBdNsrxx" ? "index" : "isVip"] = bid == "smz.jhxtGetBdNsrxx" ? (JToken)(++index) : person["isVip"];
                        return item;
                    })));
                case "smz.jhxtGetNsrxxBynsrsbh":
                case "smz.jhxtGetNsrLsbsjl":
                    JObject nsr = Taxpayer(S("nsrsbh"));
                    if (nsr == null)
                        return Error("notFound", "纳税人不存在");
                    return bid == "smz.jhxtGetNsrLsbsjl" ? Ok("查询成功", List(nsr["history"]))
                        : Ok("查询成功", Pick(nsr, "nsrsbh", "nsrmc", "nsrzt", "swjgmc", "frxm", "frzjhm").Properties().ToArray());
                case "smz.jhxtGetBsyxxByqhhm":
                    JObject ticket = Ticket(S("qhhm"));
                    if (ticket == null)
                        return Error("notFound", "取号号码不存在");
                    JObject bsy = Pick(ticket, "xm", "sfzhm", "xb", "mz", "csrq", "zz", "qfjg", "yxq_q", "yxq_z", "sfzzmPic", "headPic", "sjhm");
                    return Ok("查询成功", bsy.Properties().ToArray());
                case "smz.jhxtCkbjChknsr":
                case "smz.jhxtCkbjYwbldc":
                    if (Ticket(S("qhhm")) == null)
                        return Error("notFound", "取号号码不存在");
                    if (bid == "smz.jhxtCkbjChknsr")
                        return Ok("查询成功");
                    JObject win = (JObject)data["ywbldc"].DeepClone();
                    win["winurl"] = win.Value<string>("winurl").Replace("{qhhm}", HttpUtility.UrlEncode(S("qhhm")));
                    win["sfwin"] = "1";
                    return Ok("查询成功", win.Properties().ToArray());
                case "smz.jhxtSaveBsydj":
                    if (person == null || Taxpayer(S("nsrsbh")) == null || string.IsNullOrEmpty(S("sflbdm")))
                        return Error("notFound", "办税员或纳税人不存在");
                    JArray linked = person.Value<JArray>("nsrsbh");
                    if (!linked.Any(n => (string)n == S("nsrsbh")))
                        linked.Add(S("nsrsbh"));
                    return Save(bid, req, "登记成功");
                case "smz.jhxtSaveSjhm":
                case "smz.jhxtSaveBlnsr":
                case "smz.jhxtSaveYcxgz":
                case "smz.jhxtXxts":
                    JObject saved = Save(bid, req, "保存成功");
                    if (bid == "smz.jhxtSaveBlnsr")
                        saved["tsxx"] = "已绑定" + (req.Value<JArray>("datalist")?.Count ?? 0) + "户纳税人";
                    return saved;
                case "nsfw.jhjkJhxtCklogin":
                    JObject window = Find("halls", "bsdt_djxh", S("BSDT_DJXH"))?.Value<JArray>("windows").OfType<JObject>()
                        .FirstOrDefault(w => w.Value<string>("CKBM") == S("CKBM") && w.Value<string>("YHM") == S("YHM") && w.Value<string>("PWD") == S("PWD"));
                    return window == null ? Error("denied", "用户名或密码错误") : Ok("登录成功", new JProperty("CZRY_MC", window["CZRY_MC"]));
                default:
                    return Error("unknownOperation", "不支持的业务：" + bid);
            }
        }

        private JObject Save(string bid, JObject req, string mess)
        {
            lock (Saved) { Saved.Add(req); }
            Console.WriteLine("saved {0}: {1}", bid, req.ToString(Formatting.None));
            return Ok(mess);
        }

        private static DateTime Date(string text, DateTime otherwise)
        {
            DateTime day;
            return DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day) ? day : otherwise;
        }
    }
}
