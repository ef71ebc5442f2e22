/*
 * Reads booking parameters from a Hashtable into a Request, then stores an appointment record and
 * returns its change code. CheckInParam fills `_request` field by field and stops at the first
 * missing or invalid key. When a value fails to convert, it logs the error and reports it under
 * the key being read. InsertBookData reads only what CheckInParam stored, so it relies on a
 * successful check having run first on the same instance. It then maps the unit and business codes
 * to a business entry, builds a CenterTicketBook, obtains a verify code for the booking date and
 * saves the record.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 预约排队号取号接口，返回预约排队信息（综合前置机）。
    /// </summary>
    public class OfferTicketBookForApi : ApiBase
    {
        /// <summary>
        /// Created once in the constructor, filled by CheckInParam and read by InsertBookData. It
        /// is exposed to the base class as an ApiRequest through the `request` property.
        /// </summary>
        private OfferTicketBookForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public OfferTicketBookForApi()
        {
            this._request = new OfferTicketBookForApi.Request();
        }

        /// <summary>
        /// 传入参数合法性检查。
        /// </summary>
        /// <param name="hasRequest">传入参数</param>
        /// <returns></returns>
        public override ApiResponse CheckInParam(Hashtable hasRequest)
        {
            // Holds the name of the key being checked, so the catch block can name the key whose
            // conversion threw. For example, if book_time_start is "abc", Convert.ToDateTime
            // throws and the error names book_time_start.
            string errParam = string.Empty;

            try
            {
                // A success response (code 0, empty message), returned only after every check
                // below has passed.
                ApiResponse resInParam = new OfferTicketBookForApi.Response();

                //必须参数
                errParam = "unit_code";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // A direct string cast throws InvalidCastException for a non-string value, and the
                // catch block reports that under unit_code. A null value passes the cast
                // unchanged.
                this._request.unit_code = (string)hasRequest[errParam];

                errParam = "tktOrigin_identify";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // Accepts a number or a numeric string. A non-numeric value throws and is reported
                // as a tktOrigin_identify error.
                this._request.tktOrigin_identify = Convert.ToInt32(hasRequest[errParam]);
                // Only origins 3 and 4 are accepted for bookings.
                if (this._request.tktOrigin_identify != 3 && this._request.tktOrigin_identify != 4)
                {
                    return ApiResponse.GetParamErr(errParam);
                }

                errParam = "biz_code";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.biz_code = (string)hasRequest[errParam];

                errParam = "book_time_start";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // A string value is parsed by Convert.ToDateTime using the current culture's date
                // format.
                this._request.book_time_start = Convert.ToDateTime(hasRequest[errParam]);

                errParam = "book_time_end";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.book_time_end = Convert.ToDateTime(hasRequest[errParam]);
                // A start later than the end is rejected, and the error is reported under
                // book_time_end because errParam still holds that key.
                if(this._request.book_time_start > this._request.book_time_end)
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // Both times must fall on the same calendar day. For example, 2018-01-09 09:30 to
                // 2018-01-10 09:00 is rejected. This keeps the single date that InsertBookData
                // takes from the start time valid for the end time as well.
                if(this._request.book_time_start.Date != this._request.book_time_end.Date)
                {
                    return ApiResponse.GetParamErr(errParam);
                }

                errParam = "change_off_time";
                // Optional key. When it is absent, the expiry equals the booking end time. A
                // supplied value is not compared with the start or end.
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.change_off_time = Convert.ToDateTime(hasRequest[errParam]);
                }
                else
                {
                    this._request.change_off_time = this._request.book_time_end;
                }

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
                // Optional key. When present it must convert to exactly 0 or 1, and when absent it
                // defaults to 0.
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.vip = Convert.ToInt32(hasRequest[errParam]);
                    if (this._request.vip != 0 && this._request.vip != 1)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }
                else
                {
                    this._request.vip = 0;
                }

                // Reached only when every required key is present and every checked value is in
                // range.
                return resInParam;
            }
            catch (Exception err)
            {
                // The inner exception's message is appended to the outer one. The text is written
                // to the system event log and to the log file, and the caller receives a parameter
                // error for the current key.
                string errMsg = err.Message;
                if (err.InnerException != null)
                    errMsg = errMsg + "详细：" + err.InnerException.Message;
                SysAppEventWriter.WriteEvent("QueuingSystem.ApiService", 0, errMsg, EventLogEntryType.Error);
                FileLogWriter.Instance.WriteLogFile(SysConstFileName.SysLogFileName(""), errMsg, true);
                return ApiResponse.GetParamErr(errParam);
            }
        }

        /// <summary>
        /// Creates the booking. Past start times are rejected with code 3, and code 2 is returned
        /// when the unit does not offer the business. Code 4 is returned when no verify code can be
        /// obtained. On success it returns a Response carrying the verify code as change_code.
        /// </summary>
        public ApiResponse InsertBookData()
        {
            // Compared with local DateTime.Now, so a booking whose start time has already passed
            // is refused even if its end time is still ahead.
            if(this._request.book_time_start < DateTime.Now)
            {
                return new ApiResponse(3, "不能预约过去时间。");
            }

            // Resolves the unit_code and biz_code pair to the THINGS_UID and BUSINESS_UID stored
            // with the booking. A null result means the pair has no entry.
            CenterBizThings things = new CenterBizThings().GetModel(this._request.unit_code, this._request.biz_code);
            if (things == null)
            {
                return new ApiResponse(2, "当前税务机关不支持办理该业务。");
            }

            CenterTicketBook centerTicketBook = new CenterTicketBook();
            // The unit code is stored in the record's id field.
            centerTicketBook.id = this._request.unit_code;
            centerTicketBook.things_uid = things.THINGS_UID;
            centerTicketBook.business_uid = things.BUSINESS_UID;
            // The booking date comes from the start time. Because of the same-day check, it also
            // matches the end time's date.
            centerTicketBook.date = this._request.book_time_start.Date;
            centerTicketBook.time_start = this._request.book_time_start;
            centerTicketBook.time_end = this._request.book_time_end;
            centerTicketBook.expire_time = this._request.change_off_time;
            centerTicketBook.origin_identify_uid = this._request.tktOrigin_identify;
            centerTicketBook.name = this._request.person_name;
            centerTicketBook.id_code = this._request.person_id;
            centerTicketBook.phone = this._request.person_phoneNum;
            centerTicketBook.tax_code = this._request.person_taxCode;
            centerTicketBook.company_name = this._request.person_comName;

            // The verify code is generated for the booking date. A null or empty code stops the
            // method before anything is stored.
            centerTicketBook.verify_code = centerTicketBook.GetVerifyCode(centerTicketBook.date);
            if(string.IsNullOrEmpty(centerTicketBook.verify_code))
            {
                return new ApiResponse(4, "换领码获取失败！");
            }

            // Saved only after a verify code exists, so the change code returned below is the one
            // stored with the record.
            centerTicketBook.Add(centerTicketBook);

            // A success response whose change_code is the stored verify code.
            return new OfferTicketBookForApi.Response() { change_code = centerTicketBook.verify_code };
        }

        /// <summary>
        /// 接口request实体类。
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// 税务机关标识码
            /// </summary>
            public override string unit_code { get; set; }
            /// <summary>
            /// 受理事项编码
            /// </summary>
            public override string biz_code { get; set; }
            /// <summary>
            /// 预约开始时间 
            /// 例：2018-01-09 09:30:00
            /// </summary>
            public DateTime book_time_start;
            /// <summary>
            /// 预约结束时间 
            /// 例：2018-01-09 11:59:59
            /// </summary>
            public DateTime book_time_end;
            /// <summary>
            /// 过期时间 
            /// 未传入时取预约结束时间
            /// </summary>
            public DateTime change_off_time;
            /// <summary>
            /// 预约发起方（3 或 4）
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
        }

        /// <summary>
        /// 接口Response实体类。
        /// </summary>
        [Serializable]
        public class Response : ApiResponse
        {
            /// <summary>
            /// Filled only by InsertBookData. It stays null in the success response from
            /// CheckInParam.
            /// </summary>
            public string change_code;
            /// <summary>
            /// Code 0 with an empty message marks success.
            /// </summary>
            public Response()
                : base(0, "")
            {

            }
        }
    }
}
