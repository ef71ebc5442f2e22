/*
 * Reports the queue state of a single ticket. CheckInParam stores the unit code and ticket UID in
 * `_request`. QueuingState then loads that ticket and builds a response from it: a status
 * description taken from the enum attribute, the waiting count and latest ticket for the ticket's
 * business, and the window name while the ticket is being called. A missing business or window
 * does not fail the call. Each such problem is appended to the message text, while success stays 0
 * and the affected fields keep their defaults.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 排队状态查询接口，返回当前排队信息。
    /// </summary>
    public class QueuingStateForApi : ApiBase
    {
        private QueuingStateForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public QueuingStateForApi()
        {
            this._request = new QueuingStateForApi.Request();
        }

        /// <summary>
        /// 传入参数合法性检查。
        /// </summary>
        /// <param name="hasRequest">传入参数</param>
        /// <returns></returns>
        public override ApiResponse CheckInParam(Hashtable hasRequest)
        {
            // Names the key being read, so a conversion failure caught below is reported against
            // that key.
            string errParam = string.Empty;

            try
            {
                ApiResponse resInParam = new QueuingStateForApi.Response();

                //必须参数
                errParam = "unit_code";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.unit_code = (string)hasRequest[errParam];

                //必须参数
                errParam = "ticket_uid";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // Kept as a string and passed unchanged to ticket.GetModel in QueuingState.
                this._request.ticket_uid = (string)hasRequest[errParam];

                 return resInParam;
            }
            catch (Exception err)
            {
                // The inner exception's message is appended, the text is logged to the event log
                // and the log file, and a parameter error for the current key is returned.
                string errMsg = err.Message;
                if (err.InnerException != null)
                    errMsg = errMsg + "详细：" + err.InnerException.Message;
                SysAppEventWriter.WriteEvent("QueuingSystem.ApiService", 0, errMsg, EventLogEntryType.Error);
                FileLogWriter.Instance.WriteLogFile(SysConstFileName.SysLogFileName(""), errMsg, true);
                return ApiResponse.GetParamErr(errParam);
            }
        }

        /// <summary>
        /// 排队状态查询主要逻辑。
        /// </summary>
        public ApiResponse QueuingState()
        {
            try
            { 
                // These defaults are what the response carries for any lookup that does not
                // succeed below.
                int waitingNum = 0;
                string lastTicket = "";
                int status = 0;
                string statusName = "";
                string windowNum = null;

                // Collects problems that are not fatal, each ending with "；". It is returned as
                // the message while success is still 0.
                string errText = "";

                ticket self_tkt = new ticket();
                // GetModel fills this instance. An empty TKT_ID means the ticket was not found,
                // and the method returns code 10.
                self_tkt.GetModel(this._request.ticket_uid);
                if (string.IsNullOrEmpty(self_tkt.TKT_ID))
                {
                    return new ApiResponse(10, "获取票号信息失败，当前票据不是当天票据。");
                }

                // STATUS.Value throws if STATUS is null, and that exception propagates to the
                // caller.
                ticket_status tktStatus = (ticket_status)self_tkt.STATUS.Value;
                // The description is read from the first custom attribute on the matching enum
                // field. This needs every ticket_status member to carry an
                // EnumDescriptionAttribute as its first attribute.
                statusName = ((EnumDescriptionAttribute)tktStatus.GetType().GetField(tktStatus.ToString()).GetCustomAttributes(false)[0]).Description;

                // Without a business UID, waiting_num stays 0 and last_ticket stays "".
                if (self_tkt.BIZ_UID != null)
                {
                    waitingNum = self_tkt.CountByStatus(Convert.ToInt32(self_tkt.BIZ_UID));
                    ticket last_tktBll = self_tkt.GetLastTicket(Convert.ToInt32(self_tkt.BIZ_UID));
                    // GetLastTicket can return null, and in that case last_ticket stays "".
                    if(last_tktBll != null)
                    {
                        lastTicket = last_tktBll.TKT_ID;
                    }
                }
                else
                {
                    errText += "当前票号业务队列获取失败；";
                }

                // Status 3 (calling) is reported as 1 (being called); every other status becomes 0.
                if (self_tkt.STATUS == (int)ticket_status.calling)
                {
                    status = 1;
                    // The window is looked up only for a ticket that is being called. If WIN_ID is
                    // null, window_num stays null and a note is added to the message.
                    if (self_tkt.WIN_ID != null)
                    {
                        window winBll = new window(Convert.ToInt32(self_tkt.WIN_ID));
                        windowNum = winBll.NAME;
                    }
                    else
                    {
                        errText += "窗口信息获取失败；";
                    }
                }

                // Success is 0 even when errText holds notes.
                return new QueuingStateForApi.Response()
                {
                    success = 0,
                    message = errText,
                    last_ticket = lastTicket,
                    waiting_num = waitingNum,
                    ticket_status = status,
                    ticket_status_name = statusName,
                    window_num = windowNum
                };
            }
            catch (Exception err)
            {
                // Any failure goes to the caller as an exception, not as an error response.
                throw err;
            }
        }

        /// <summary>
        /// 接口request实体类。
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// A plain backing field for unit_code. The accessors add no logic.
            /// </summary>
            private string _unit_code;
            public override string unit_code
            {
                get
                {
                    return this._unit_code;
                }
                set
                {
                    this._unit_code = value;
                }
            }
            public override string biz_code { get; set; }
            public string ticket_uid;
        }

        /// <summary>
        /// 接口Response实体类。
        /// </summary>
        [Serializable]
        public class Response : ApiResponse
        {
            /// <summary>
            /// TKT_ID of the latest ticket in the same business queue, or "" when there is none.
            /// </summary>
            public string last_ticket;
            /// <summary>
            /// 对应队列当前等待人数
            /// </summary>
            public int waiting_num;
            /// <summary>
            /// 状态值（1 呼叫中；0 其他）
            /// </summary>
            public int? ticket_status;
            /// <summary>
            /// 状态描述
            /// </summary>
            public string ticket_status_name;
            /// <summary>
            /// 呼叫窗口
            /// </summary>
            public string window_num;

            /// <summary>
            /// Code 0 with an empty message marks success, and waiting_num starts at 0.
            /// </summary>
            public Response()
                : base(0, "")
            {
                this.waiting_num = 0;
            }
        }
    }
}
