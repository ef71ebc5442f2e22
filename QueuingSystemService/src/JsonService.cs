/*
 * Exposes the queuing system over WCF web HTTP with JSON bodies. Read, ReadAsync and Send pass
 * text, names or client lists to LedAudioService; Pull, Push, Commit, CommitAll, Ackownledge,
 * Healthy and Reset wrap MsgQueueInstance; TVStatus and BizList query the database for screen
 * data. Most operations return a JsonResult whose code, success, effects, message and data are
 * filled from the outcome, and most turn exceptions into code -1 with the exception message
 * instead of a fault. Instances hold no fields of their own; the queue, settings and database
 * helpers are reached through static members, and TVStatus combines GetTvConfig with three
 * GetFilteredTickets queries into one payload.
 */
using log4net;
using Microsoft.Win32;
using QueuingSystemSDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Windows.Forms;

namespace QueuingSystemService
{
    // 注意: 如果更改此处的类名 "JsonService"，也必须更新 App.config 中对 "JsonService" 的引用。
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [ServiceContract(Namespace = "", Name = "QueuingSystemService.JsonService")]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class JsonService
    {
        /// <summary>
        /// Static, so one logger is shared by every session instance; GetFilteredTickets, DBUpdate,
        /// TVStatus and BizList write to it.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(JsonService));

        /// <summary>
        /// 播报文字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Read", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Read(string text)
        {
            // The integer from LedAudioService.Read becomes the result code as is, with the
            // message always "success"; nothing is caught here, so an exception reaches the caller
            // as a WCF fault, with details because the service behavior includes exception detail.
            int code = LedAudioService.Read(text);

            return new JsonResult(code, "success");
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ReadAsync", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult ReadAsync(string name)
        {
            // Same pattern as Read but through ReadAsync with the name argument; there is no
            // try/catch, so exceptions also surface as faults.
            int code = LedAudioService.ReadAsync(name);

            return new JsonResult(code, "success");
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Send", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Send(List<LedClient> clients, string name)
        {
            // Unlike Read, exceptions raised while sending to the LED clients are caught and
            // wrapped by the JsonResult(Exception) constructor, so the caller gets a JSON result
            // instead of a fault.
            try
            {
                int code = LedAudioService.Send(clients, name);

                return new JsonResult(code, "success");
            }
            catch (Exception ex)
            {
                return new JsonResult(ex);
            }
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Pull", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Pull(string topic, string channel)
        {
            var result = new JsonResult(200);
            try
            {
                // The third argument 0 is passed through to MsgQueueInstance.Pull; at most one
                // notification comes back per call, so effects is only ever 0 or 1 here.
                var notification = MsgQueueInstance.Pull(topic, channel, 0);
                if (notification != null)
                {
                    result.effects = 1;
                    // The notification is serialized to a JSON string and stored in data, so the
                    // client receives JSON text nested inside the JSON response and must parse it
                    // a second time.
                    result.data = JsonUtils.JsonSerializer(notification);
                    result.message = string.Format("成功拉取1条数据,topic:{0},channel:{1}", topic, channel);
                    result.success = true;
                }
                else
                {
                    // An empty queue is not an error: success stays true with effects 0, so a
                    // poller can tell "nothing new" apart from a failure, which carries code -1.
                    result.effects = 0;
                    result.message = string.Format("指定的topic:{0},channel:{1} 下无新数据", topic, channel);
                    result.success = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the queue becomes code -1, success false and the exception
                // message.
                result.message = ex.Message;
                result.code = -1;
                result.success = false;
            }
            return result;
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Commit", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Commit(string guid)
        {
            var result = new JsonResult(200);
            try
            {
                // effects is the count the queue reports; 0 means the guid was unknown or already
                // committed, which gives success false while code stays 200.
                var effects = MsgQueueInstance.Commit(guid);
                result.effects = effects;
                result.data = guid;
                if (effects > 0)
                {
                    result.message = "消息提交成功";
                    result.success = true;
                }
                else
                {
                    result.message = "消息不存在或者已经完成提交";
                    result.success = false;
                }
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.code = -1;
                // The guid is echoed in data on every path, so a client committing several
                // messages can match each response to its request.
                result.data = guid;
                result.success = false;
            }
            return result;
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CommitAll", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult CommitAll(string topic, string channel)
        {
            var result = new JsonResult(200);
            try
            {
                // A count of 0 means the topic/channel pair had nothing left to commit, reported
                // as success false with code 200.
                var effects = MsgQueueInstance.CommitAll(topic, channel);
                result.effects = effects;
                if (effects > 0)
                {
                    result.message = "消息已全部提交";
                    result.success = true;
                }
                else
                {
                    result.message = "消息不存在或者已经完成提交";
                    result.success = false;
                }
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.code = -1;
                result.success = false;
            }
            return result;
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Push", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Push(string topic, string channel, string command, string data)
        {
            var result = new JsonResult(200);
            try
            {
                // On success data holds the new notification's guid, the value that Commit and
                // Ackownledge take.
                var notification = MsgQueueInstance.Push(topic, channel, command, data);
                if (notification != null)
                {
                    result.effects = 1;
                    result.data = notification.guid;
                    result.message = "消息推送成功";
                    result.success = true;
                }
                else
                {
                    result.effects = 0;
                    result.message = "消息推送失败";
                    result.success = false;
                }
            }
            catch (Exception ex)
            {
                // A failure here is marked by code -1 together with the exception message.
                result.message = ex.Message;
                result.code = -1;
            }
            return result;
        }

        /// <summary>
        /// 返回当前系统队列的监控信息
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "Healthy", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Healthy()
        {
            var result = new JsonResult(200);
            try
            {
                var lags = MsgQueueInstance.Lags();
                // Lags may return null, and effects is then 0; otherwise effects is the number of
                // lag entries and data their JSON text.
                result.effects = lags == null ? 0 : lags.Count;
                result.data = JsonUtils.JsonSerializer(lags);
                result.message = "OK";
                result.success = true;
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.code = -1;
            }
            return result;
        }

        /// <summary>
        /// 重置当前系统队列中的消息
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "Reset", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Reset()
        {
            var result = new JsonResult(200);
            try
            {
                // A null lag list is replaced by an empty one so the loop and Count below work;
                // with no lags nothing is committed and effects is 0.
                var lags = MsgQueueInstance.Lags() ?? new List<NotificationLag>();
                foreach (var lag in lags)
                {
                    // CommitAll is called once per lag entry and its counts are ignored, so
                    // effects counts entries, not messages: 3 lag entries holding 10 messages each
                    // give effects 3.
                    MsgQueueInstance.CommitAll(lag.topic, lag.channel);
                }
                result.effects = lags.Count;
                result.message = "OK";
                result.success = true;
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.code = -1;
            }
            return result;
        }

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Ackownledge", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult Ackownledge(string guid)
        {
            var result = new JsonResult(200);
            try
            {
                var effects = MsgQueueInstance.Acknowledge(guid);
                result.effects = effects;
                result.data = guid;
                if (effects > 0)
                {
                    result.message = "消息确认成功";
                    result.success = true;
                }
                else
                {
                    result.message = "已经确认过的消息";
                    result.success = false;
                }
            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.code = -1;
                result.data = guid;
                result.success = false;
            }
            return result;
        }

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "Resources/{id}", BodyStyle = WebMessageBodyStyle.Bare)]
        public Stream Resources(string id)
        {
            // The content type is set before the body is built; with Bare body style the stream is
            // written as the raw response, not wrapped in JSON.
            WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
            Stream stream = new MemoryStream();
            using (System.Drawing.Bitmap img = new System.Drawing.Bitmap("D:\\test.png"))
            {
                // Re-encoding the Bitmap into a MemoryStream lets the using block release the
                // image file before the response is written.
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Saving leaves the position at the end of the data; without rewinding to 0 the
            // response body would be empty.
            stream.Position = 0;
            return stream;
        }

        private object GetTvConfig()
        {
            // Each setting is read from SystemControl with a fallback default. The three
            // TV_CLIENT_NUMS values go through Convert.ToInt32, so a stored non-numeric value
            // throws FormatException, which TVStatus turns into a -1 result; when the defaults
            // apply, each count is 10.
            var result = new
            {
                TICKET_UI_LOGO = SystemControl.Get("TICKET_UI_LOGO", (string)null),
                TICKET_UI_FOOT_AD = SystemControl.Get("TICKET_UI_FOOT_AD", (string)null),
                TV_CLIENT_NUMS = Convert.ToInt32(SystemControl.Get("TV_CLIENT_NUMS", "10")),
                TV_CLIENT_NUMS_W = Convert.ToInt32(SystemControl.Get("TV_CLIENT_NUMS_W", "10")),
                TV_CLIENT_NUMS_M = Convert.ToInt32(SystemControl.Get("TV_CLIENT_NUMS_M", "10")),
                TV_CLIENT_SHUTDOWN = SystemControl.Get("TV_CLIENT_SHUTDOWN", (string)null),
                TV_CLIENT_TITLE = SystemControl.Get("TV_CLIENT_TITLE", "综合屏客户端"),
                TV_CLIENT_VIDEO = SystemControl.Get("TV_CLIENT_VIDEO", (string)null),
                TV_CLIENT_VIDEO_HIDE = SystemControl.Get("TV_CLIENT_VIDEO_HIDE", (string)null),
                TV_CLIENT_VOLUME = SystemControl.Get("TV_CLIENT_VOLUME", 100),
                TV_CLIENT_HEAD_AD = SystemControl.Get("TV_CLIENT_HEAD_AD", (string)null),
                TV_CLIENT_HEAD_SHOW = SystemControl.Get("TV_CLIENT_HEAD_SHOW", "0"),
                TV_CLIENT_LOGO = SystemControl.Get("TV_CLIENT_LOGO", (string)null),
                TV_CLIENT_LOGO_SHOW = SystemControl.Get("TV_CLIENT_LOGO_SHOW", "0"),
                TV_CLIENT_DATE_SHOW = SystemControl.Get("TV_CLIENT_DATE_SHOW", "0")
            };
            // Returned as object because the type is anonymous; TVStatus reads its properties
            // through dynamic and also serializes the whole object as CONFIG.
            return result;

        }

        private List<ticket> GetFilteredTickets(List<int> biz, List<int> status, int limit, List<window> windows, List<business> bizs, string order = "START_TIME DESC")
        {
            // Starting from 1=1 lets each optional filter be appended with AND without tracking
            // which filter comes first. Example: biz [1,2] and status [0] give " 1=1  AND BIZ_UID
            // IN(1,2)  AND STATUS IN(0)  ORDER BY START_TIME DESC".
            string where = " 1=1 ";
            if (biz != null && biz.Count > 0)
            {
                where += " AND BIZ_UID IN(" + string.Join(",", biz) + ") ";
            }
            if (status != null && status.Count > 0)
            {
                where += " AND STATUS IN(" + string.Join(",", status) + ") ";
            }
            where += " ORDER BY " + order;
            // The ORDER BY clause is part of the text passed to ticket.GetList together with
            // limit, so order must be valid ordering text for the ticket query.
            var list = ticket.GetList(where, limit, true);
            if (list != null && list.Count > 0)
            {
                foreach (var t in list)
                {
                    if (windows != null && windows.Count > 0)
                    {
                        // SingleOrDefault leaves win null when no window matches and throws
                        // InvalidOperationException if two windows share a UID; the lookup runs in
                        // memory over the list the caller loaded once.
                        t.win = windows.SingleOrDefault(o => o.UID == t.WIN_ID);
                    }

                    if (bizs != null && bizs.Count > 0)
                    {
                        // Same rule for businesses: null when no match, an exception when a UID
                        // appears twice.
                        t.biz = bizs.SingleOrDefault(o => o.UID == t.BIZ_UID);
                    }
                }
            }
            logger.DebugFormat("查询返回记录：{0}条", (list == null ? 0 : list.Count));
            return list;
        }

        /// <summary>
        /// 触发数据库更新操作
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "DBUpdate", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult DBUpdate()
        {
            try
            {
                // The static flag is set before CheckUpdate and is not reset here, so it stays
                // true for any later CheckUpdate in the same process.
                DBUpdateManager.SkipCheckVersion = true;
                DBUpdateManager.CheckUpdate();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return new JsonResult(-1, ex.Message);
            }
            // Success uses code 0 here, not the 200 used by the other operations, and failures use
            // -1.
            return new JsonResult(0, "OKOKOK");
        }

        /// <summary>
        /// 综合屏模式的数据接口
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "TVStatus", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult TVStatus()
        {
            try
            {

                // An empty connection string means no database is configured, so the method
                // returns -1 before any query runs.
                var cs = DbHelperSQL.GetConnectionString("");
                logger.DebugFormat("连接字符串：{0}", cs);
                if (string.IsNullOrEmpty(cs))
                {
                    logger.Error("当前的数据服务未配置数据库信息");
                    return new JsonResult(-1, "当前的数据服务未配置数据库信息");
                }
                // dynamic is needed to read properties of the anonymous object that GetTvConfig
                // returns as object.
                dynamic config = GetTvConfig();
                int TV_CLIENT_NUMS = config.TV_CLIENT_NUMS;
                // NOW comes from the database server through GetServerTime(false), not from this
                // machine's clock.
                var dbtime = DbHelperSQL.GetServerTime(false);
                logger.DebugFormat("服务器时间：{0}", dbtime);
                // Windows and businesses are loaded once and shared by all three ticket queries,
                // which attach them to tickets in memory.
                var windows = window.GetList("");
                var bizs = business.GetList("", false);
                // Three status groups: waiting and changed feed WAITING_W, oldest TKT_TIME first;
                // calling and dealing feed WAITING in the default START_TIME DESC order; abandoned
                // feeds WAITING_M. Each list is capped by its own TV_CLIENT_NUMS setting, so 10
                // rows each with default settings.
                List<int> ticket_A = new List<int> { (int)ticket_status.waiting, (int)ticket_status.changed };
                List<int> ticket_W = new List<int> { (int)ticket_status.calling, (int)ticket_status.dealing };
                List<int> ticket_M = new List<int> { (int)ticket_status.abandoned };
                var result = new
                {
                    CONFIG = config,
                    WAITING_W = GetFilteredTickets(null, ticket_A, config.TV_CLIENT_NUMS_W, windows, bizs, "TKT_TIME ASC"),
                    WAITING = GetFilteredTickets(null, ticket_W, config.TV_CLIENT_NUMS, windows, bizs),
                    WAITING_M = GetFilteredTickets(null, ticket_M, config.TV_CLIENT_NUMS_M, windows, bizs),
                    NOW = dbtime
                };
                JsonResult jresult = new JsonResult(200, "success");
                // The payload is serialized to a JSON string in data, so clients parse it a second
                // time, as with Pull.
                jresult.data = QueuingSystemSDK.JsonUtils.JsonSerializer(result);
                return jresult;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return new JsonResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取业务列表
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "BizList", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public JsonResult BizList()
        {
            try
            {

                // Same configuration check as TVStatus: with no connection string, -1 is returned
                // before any query runs.
                var cs = DbHelperSQL.GetConnectionString("");
                if (string.IsNullOrEmpty(cs))
                {
                    logger.Error("当前的数据服务未配置数据库信息");
                    return new JsonResult(-1, "当前的数据服务未配置数据库信息");
                }
                var dbtime = DbHelperSQL.GetServerTime(false);

                // Only businesses with ENABLED = 1 are listed, together with the database server
                // time as NOW.
                var result = new
                {
                    LIST = business.GetList("ENABLED = 1", false),
                    NOW = dbtime
                };
                JsonResult jresult = new JsonResult(200, "success");
                jresult.data = QueuingSystemSDK.JsonUtils.JsonSerializer(result);
                return jresult;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return new JsonResult(-1, ex.Message);
            }
        }
    }
}
