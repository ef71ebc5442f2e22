/*
 * Edits one tax-hall record in two steps. CheckInParam copies the hall code and any optional
 * fields from the request hashtable into _request. UnitEdit then loads the stored hall by that
 * code, overwrites the fields that were sent, and saves it. UnitEdit reads only what CheckInParam
 * stored, so CheckInParam must have been called first and returned success 0. A bad parameter
 * comes back as a parameter error naming the field, a missing hall gives success 1, and a failed
 * save gives success 2.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// UnitEdit。
    /// </summary>
    public class UnitEditForApi : ApiBase
    {
        /// <summary>
        /// code names the office to edit; null optional fields mean leave unchanged.
        /// </summary>
        private UnitEditForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UnitEditForApi()
        {
            this._request = new UnitEditForApi.Request();
            // Routes the request to the central server; the caller's unit_code is read into code.
            _request.unit_code = "center";
        }

        /// <summary>
        /// 传入参数合法性检查
        /// </summary>
        /// <param name="hasRequest">传入参数</param>
        /// <returns></returns>
        public override ApiResponse CheckInParam(Hashtable hasRequest)
        {
            // errParam is set before each field is read, so the catch block can name the field
            // whose cast or conversion threw.
            string errParam = string.Empty;

            try
            {
                // Starts at success 0 with an empty message and is returned unchanged when every
                // check passes.
                ApiResponse resInParam = new UnitEditForApi.Response();

                //必须参数

                errParam = "unit_code";
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // The caller's unit_code goes into code, while unit_code keeps the value set in
                // the constructor. A non-string value throws InvalidCastException and is reported
                // as a unit_code error.
                this._request.code = (string)hasRequest[errParam];
                // Unlike the optional fields below, this check rejects a null value as well as an
                // empty one.
                if(string.IsNullOrEmpty(this._request.code))
                {
                    return ApiResponse.GetParamErr(errParam);
                }

                //可选参数
                errParam = "unit_name";
                // An optional field that is present must not be empty, so a field cannot be
                // cleared through this call.
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.name = (string)hasRequest[errParam];
                    // Only the empty string is refused. A key that is present with a null value
                    // passes and leaves name null, which UnitEdit treats as not sent.
                    if (this._request.name == string.Empty)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }

                //可选参数
                errParam = "govt_code";
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.govt_code = (string)hasRequest[errParam];
                    if (this._request.govt_code == string.Empty)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }
                //可选参数
                errParam = "govt_name";
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.govt_name = (string)hasRequest[errParam];
                    if (this._request.govt_name == string.Empty)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }
                //可选参数
                errParam = "unit_address";
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.unit_address = (string)hasRequest[errParam];
                    if (this._request.unit_address == string.Empty)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }

                //可选参数
                errParam = "database_ip";
                if (hasRequest.ContainsKey(errParam))
                {
                    this._request.database_ip = (string)hasRequest[errParam];
                    if (this._request.database_ip == string.Empty)
                    {
                        return ApiResponse.GetParamErr(errParam);
                    }
                }

                // Success 0 here means every supplied field passed its check.
                return resInParam;
            }

            catch (Exception err)
            {
                // Logs the exception message, with the inner message appended when there is one,
                // to both the system event log and the log file, then turns it into a parameter
                // error.
                string errMsg = err.Message;
                if (err.InnerException != null)
                    errMsg = errMsg + "详细：" + err.InnerException.Message;
                SysAppEventWriter.WriteEvent("QueuingSystem.ApiService", 0, errMsg, EventLogEntryType.Error);
                FileLogWriter.Instance.WriteLogFile(SysConstFileName.SysLogFileName(""), errMsg, true);
                return ApiResponse.GetParamErr(errParam);
            }
        }

        /// <summary>
        /// UnitEdit
        /// </summary>
        public ApiResponse UnitEdit()
        {
            try
            {
                // Looks up the hall using the code that CheckInParam checked.
                CenterTaxUnit centerTaxUnit = new CenterTaxUnit(this._request.code);
                // Loading by code leaves id empty when the office does not exist.
                if(string.IsNullOrEmpty(centerTaxUnit.id))
                {
                    // Returns a plain ApiResponse with code 1, not a UnitEditForApi.Response.
                    return new ApiResponse(1, "办税大厅数据不存在。");
                }

                // Only fields the caller sent overwrite the stored values.
                if(this._request.name != null)
                {
                    centerTaxUnit.name = this._request.name;
                }
                 if(this._request.govt_code != null)
                {
                    centerTaxUnit.govt_code = this._request.govt_code;
                }
                 if(this._request.govt_name != null)
                {
                    centerTaxUnit.govt_name = this._request.govt_name;
                }
                if (this._request.unit_address != null)
                {
                    // The request field unit_address is stored in the entity's address field.
                    centerTaxUnit.address = this._request.unit_address;
                }
                if (this._request.database_ip != null)
                {
                    centerTaxUnit.database_ip = this._request.database_ip;
                }

                // Any non-zero result from Update counts as failure.
                if (centerTaxUnit.Update(centerTaxUnit) != 0)
                {
                    // Code 2 separates a failed save from the missing-hall code 1.
                    return new ApiResponse(2, "办税大厅数据修改失败");
                }

                UnitEditForApi.Response resSuccess = new UnitEditForApi.Response();
                // The constructor already gives 0 and an empty string; these lines set the same
                // values explicitly.
                resSuccess.success = 0;
                resSuccess.message = "";

                return resSuccess;
            }
            catch (Exception err)
            {
                // Exceptions from loading or saving are not turned into a response and reach the
                // caller of UnitEdit.
                throw err;
            }
        }


        /// <summary>
        /// 接口request实体类
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// 办税厅标识码
            /// </summary>
            public string code;
            public string name;
            public string govt_code;
            public string govt_name;
            public string unit_address;
            public string database_ip;

            /// <summary>
            /// unit_code holds "center" from the constructor, and this class never sets biz_code.
            /// </summary>
            public override string unit_code { get; set; }
            public override string biz_code { get; set; }
        }

        /// <summary>
        /// 接口Response实体类
        /// </summary>
        [Serializable]
        public class Response : ApiResponse
        {
            /// <summary>
            /// 用户ID
            /// </summary>
            public int user_uid;

            /// <summary>
            /// Starts at success 0 with an empty message.
            /// </summary>
            public Response()
                : base(0, "")
            {
            }
        }
    }
}
