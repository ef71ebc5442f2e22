/*
 * Logically deletes one user by numeric ID. CheckInParam requires user_uid and stores it as an int
 * in _request. DeleteLogic then passes that ID to CenterUser.DeleteLogic and turns the boolean
 * result into success 0 or success 1.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// UserDelete。
    /// </summary>
    public class UserDeleteForApi : ApiBase
    {
        /// <summary>
        /// Filled by CheckInParam; unit_code is fixed to "center".
        /// </summary>
        private UserDeleteForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserDeleteForApi()
        {
            this._request = new UserDeleteForApi.Request();
            // CheckInParam never overwrites this value; the caller's input goes only into
            // user_uid.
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
                ApiResponse resInParam = new UserDeleteForApi.Response();
                 //必须参数
                errParam = "user_uid";
                // A key that is present with a null value passes this test, and
                // Convert.ToInt32(null) returns 0, so user_uid becomes 0.
                if (!hasRequest.ContainsKey(errParam))
                {
                    return ApiResponse.GetParamErr(errParam);
                }
                // Non-numeric or missing-looking values throw and are reported as a user_uid
                // parameter error.
                this._request.user_uid = Convert.ToInt32(hasRequest[errParam]);

                 return resInParam;
            }

            catch (Exception err)
            {
                string errMsg = err.Message;
                if (err.InnerException != null)
                    errMsg = errMsg + "详细：" + err.InnerException.Message;
                // Writes the failure to the event log and to the log file, then returns a
                // parameter error for errParam.
                SysAppEventWriter.WriteEvent("QueuingSystem.ApiService", 0, errMsg, EventLogEntryType.Error);
                FileLogWriter.Instance.WriteLogFile(SysConstFileName.SysLogFileName(""), errMsg, true);
                return ApiResponse.GetParamErr(errParam);
            }
        }

        /// <summary>
        /// UserDelete
        /// </summary>
        public ApiResponse DeleteLogic()
        {
            try
            {
                // Created before the delete so that both outcomes fill the same response object.
                UserDeleteForApi.Response resSuccess = new UserDeleteForApi.Response();
                // Logical delete; a false result, including an unknown user, is reported as
                // success 1.
                if (new CenterUser().DeleteLogic(this._request.user_uid))
                {
                    resSuccess.success = 0;
                    resSuccess.message = "";
                }
                else
                {
                    resSuccess.success = 1;
                    resSuccess.message = "用户删除失败。";
                }


                return resSuccess;
            }
            catch (Exception err)
            {
                // Exceptions from CenterUser.DeleteLogic reach the caller instead of becoming a
                // response.
                throw err;
            }
        }


        /// <summary>
        /// 接口request实体类
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// Stays 0 until CheckInParam sets it.
            /// </summary>
            public int user_uid;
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
