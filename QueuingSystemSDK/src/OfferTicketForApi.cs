/*
 * Issues a queue ticket for a business through three steps that share the instance's state.
 * CheckInParam copies and checks the Hashtable parameters into `_request`. GetBusiness sets the
 * inherited `business_uid`, either directly from biz_code or through the base lookup. OfferTicket
 * loads that business, creates a ticket and reports the new ticket number with a waiting count.
 * OfferTicket reads `business_uid` and `_request.vip`, so both earlier steps have to run first,
 * and a value of -1 is treated as an unknown business.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 排队取号接口，返回排队号（综合前置机）
    /// </summary>
    public class OfferTicketForApi : ApiBase
    {
        /// <summary>
        /// Created in the constructor, filled by CheckInParam and read by GetBusiness and
        /// OfferTicket.
        /// </summary>
        private OfferTicketForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public OfferTicketForApi()
        {
            this._request = new OfferTicketForApi.Request();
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
                ApiResponse resInParam = new OfferTicketForApi.Response();

                //必须参数
                errParam = "unit_code";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.unit_code = (string)hasRequest[errParam];

                errParam = "tktOrigin_identify";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.tktOrigin_identify = Convert.ToInt32(hasRequest[errParam]);
                // Only origins 1 and 2 are accepted. Origin 2 changes how GetBusiness interprets
                // biz_code.
                if (this._request.tktOrigin_identify != 1 && this._request.tktOrigin_identify != 2)
                {
                    return ApiResponse.GetParamErr(errParam);
                }

                errParam = "biz_code";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // Kept as a string. For origin 2 it must hold an integer, because GetBusiness
                // converts it with Convert.ToInt32.
                this._request.biz_code = (string)hasRequest[errParam];

                errParam = "person_name";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.person_name = (string)hasRequest[errParam];

                errParam = "person_id";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.person_id = (string)hasRequest[errParam];

                errParam = "person_phoneNum";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.person_phoneNum = (string)hasRequest[errParam];

                errParam = "person_taxCode";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.person_taxCode = (string)hasRequest[errParam];

                errParam = "person_comName";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.person_comName = (string)hasRequest[errParam];

                errParam = "vip";
                // Optional key. When present it must be 0 or 1, and a value of 1 makes OfferTicket
                // request a VIP ticket. When absent it defaults to 0.
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.vip = Convert.ToInt32(hasRequest[errParam]);
                    if(this._request.vip != 0 && this._request.vip != 1)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }
                else
                {
                    this._request.vip = 0;
                }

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
        /// 获取业务编号。
        /// </summary>
        public override ApiResponse GetBusiness()
        {
            // For origin 2, biz_code is used directly as the business UID, so "12" gives
            // business_uid 12. A non-numeric string throws FormatException here, and it is not
            // caught.
            if(this._request.tktOrigin_identify == 2)
            {
                this.business_uid = Convert.ToInt32(_request.biz_code);
                return new ApiResponse(0, "");
            }
            else
            {
                // For origin 1, the business is resolved by the base class's lookup.
                return base.GetBusiness();
            }
            
        }

        /// <summary>
        /// 发号主要逻辑。
        /// </summary>
        public ApiResponse OfferTicket()
        {
            try
            {
                string tktID = string.Empty;
                int countNum = 0;
                // Never assigned in this method, so change_code in the ticket response is always
                // null.
                string changeCode = null;

                // -1 means GetBusiness found no business for biz_code.
                if (business_uid == -1)
                {
                    return ApiResponse.GetParamErr("biz_code");
                }

                business businessBll = new business();
                // Loads the business into this same instance. An empty PREFIX afterwards is
                // treated as "no such business" and reported as a biz_code error.
                businessBll.GetModel(this.business_uid);
                if (string.IsNullOrEmpty(businessBll.PREFIX))
                {
                    return ApiResponse.GetParamErr("biz_code");
                }

                // Creates the ticket for the loaded business, with the VIP flag set when vip is 1.
                ticket tkt = TicketControl.CreateNewTicket(businessBll, this._request.vip == 1, false);

                // The waiting number returned to the caller is the CountByStatus result for this
                // business's UID.
                countNum = tkt.CountByStatus(businessBll.UID);
                tktID = tkt.TKT_ID;

                return new OfferTicketForApi.Response()
                {
                    success = 0,
                    message = "",
                    ticket_num = tktID,
                    waiting_num = countNum,
                    change_code = changeCode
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
            /// 取号发起方（1 或 2，为 2 时业务编码即业务UID）
            /// </summary>
            public int tktOrigin_identify;
            /// <summary>
            /// 办事人姓名
            /// </summary>
            public string person_name;
            /// <summary>
            /// 办事人身份证
            /// </summary>
            public string person_id;
            /// <summary>
            /// 办事人电话
            /// </summary>
            public string person_phoneNum;
            /// <summary>
            /// 办事人纳税人识别号
            /// </summary>
            public string person_taxCode;
            /// <summary>
            /// 办事人公司名称
            /// </summary>
            public string person_comName;
            /// <summary>
            /// VIP（默认为否）
            /// </summary>
            public int vip;
            /// <summary>
            /// Required by ApiRequest. Both values are set only by CheckInParam.
            /// </summary>
            public override string unit_code { get; set; }
            public override string biz_code { get; set; }
        }

        /// <summary>
        /// 接口Response实体类。
        /// </summary>
        [Serializable]
        public class Response : ApiResponse
        {
            /// <summary>
            /// 当前排队号
            /// </summary>
            public string ticket_num;
            /// <summary>
            /// 对应队列当前等待人数
            /// </summary>
            public int waiting_num;
            /// <summary>
            /// 换领码
            /// </summary>
            public string change_code;
            public Response()
                : base(0, "")
            {
                // Zero until OfferTicket fills it in.
                waiting_num = 0;
            }
        }
    }
}
