/*
 * Deletes a tax hall (CenterTaxUnit) record named by the caller. CheckInParam reads the incoming
 * unit_code key into the request's separate `code` field and rejects it if it is null or empty.
 * UnitDelete then checks that the record exists before deleting it. The result is reported as
 * success 0 (deleted), 1 (not found) or 2 (the delete returned an unexpected count).
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// UnitDelete。
    /// </summary>
    public class UnitDeleteForApi : ApiBase
    {
        private UnitDeleteForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UnitDeleteForApi()
        {
            // The request's own unit_code is always "center". The caller's unit_code value goes
            // into `code` instead.
            this._request = new UnitDeleteForApi.Request();
            _request.unit_code = "center";
        }

        /// <summary>
        /// 传入参数合法性检查
        /// </summary>
        /// <param name="hasRequest">传入参数</param>
        /// <returns></returns>
        public override ApiResponse CheckInParam(Hashtable hasRequest)
        {
            string errParam = string.Empty;

            try
            {
                ApiResponse resInParam = new UnitDeleteForApi.Response();
                 //必须参数
                errParam = "unit_code";
                // A missing key and an empty value are both reported as a unit_code error.
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                this._request.code = (string)hasRequest[errParam];

                if(string.IsNullOrEmpty(this._request.code))
                {
                    return ApiResponse.GetParamErr(errParam);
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
        /// UnitDelete
        /// </summary>
        public ApiResponse UnitDelete()
        {
            try
            {

               UnitDeleteForApi.Response resSuccess = new UnitDeleteForApi.Response();

                // A code with no matching record gives success 1 and a "not found" message, and
                // nothing is deleted.
                if (!new CenterTaxUnit().Exists(this._request.code))
                {
                    resSuccess.success = 1;
                    resSuccess.message = "办税大厅数据不存在。";

                    return resSuccess;
                }

                int res = new CenterTaxUnit().Delete(this._request.code);
                // A Delete result of 0 or 1 counts as success 0. Any other result, such as 2, is
                // reported as success 2 with a failure message.
                if (res == 0 || res == 1)
                {
                    resSuccess.success = 0;
                    resSuccess.message = "";
                }
                else
                {
                    resSuccess.success = 2;
                    resSuccess.message = "办税大厅数据删除失败。";
                }

                return resSuccess;
            }
            catch (Exception err)
            {
                // Any failure goes to the caller as an exception, not as an error response.
                throw err;
            }
        }


        /// <summary>
        /// 接口request实体类
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// The code of the tax hall to delete, copied from the incoming unit_code key.
            /// </summary>
            public string code;
            public override string unit_code { get; set; }
            public override string biz_code { get; set; }
        }

        /// <summary>
        /// 接口Response实体类
        /// </summary>
        [Serializable]
        public class Response : ApiResponse
        {
            public Response()
                : base(0, "")
            {
            }

        }
    }
}
