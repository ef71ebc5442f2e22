/*
 * Returns one page of user records, optionally filtered by user name and hall name. CheckInParam
 * reads the optional page_index, page_num, user_name and unit_name into _request. UserListGet
 * computes an inclusive row range from the paging values, fetches those rows from
 * CenterUser.GetListByPage, and copies each row into a User, parsing the ID and role columns as
 * integers. No parameter is required, so CheckInParam fails only when a value is present but
 * cannot be converted or cast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Newtonsoft.Json;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// UserListGet(用户分页查询)。
    /// </summary>
    public class UserListGetForApi : ApiBase
    {
        /// <summary>
        /// Paging defaults to page 1 with 100 rows; unit_code is fixed to "center".
        /// </summary>
        private UserListGetForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserListGetForApi()
        {
            this._request = new UserListGetForApi.Request();
            // unit_code is fixed here, and the unit_name filter is a separate field read from the
            // request.
            _request.unit_code = "center";
        }

        /// <summary>
        /// 传入参数合法性检查
        /// </summary>
        /// <param name="hasRequest">传入参数</param>
        /// <returns></returns>
        public override ApiResponse CheckInParam(Hashtable hasRequest)
        {
            // errParam names the field being read, so the catch block can report which optional
            // value failed.
            string errParam = string.Empty;

            try
            {
                ApiResponse resInParam = new UserListGetForApi.Response();

                //可选参数 
                errParam = "page_index";
                // No range check; page_index 0 gives a start row below 1.
                if (hasRequest.ContainsKey(errParam))
                {
                    // Convert.ToInt32 turns a numeric string such as "3" into 3. Text such as
                    // "abc" throws and is reported as page_index.
                    this._request.page_index = Convert.ToInt32(hasRequest[errParam]);
                }

                //可选参数 
                errParam = "page_num";
                if (hasRequest.ContainsKey(errParam))
                {
                    // A page_num of 0 puts the end row one below the start row: page 1 gives rows
                    // 1 to 0.
                    this._request.page_num = Convert.ToInt32(hasRequest[errParam]);
                }

                 //可选参数 
                errParam = "user_name";
                // Both name filters are optional and stay null when absent.
                if (hasRequest.ContainsKey(errParam))
                {
                    // A value that is not a string fails the cast and is reported as user_name.
                    this._request.user_name = (string)hasRequest[errParam];
                }

                //可选参数 
                errParam = "unit_name";
                if (hasRequest.ContainsKey(errParam))
                {
                    // Stored separately from user_name, and GetListByPage receives unit_name
                    // first.
                    this._request.unit_name = (string)hasRequest[errParam];
                }

                return resInParam;
            }

            catch (Exception err)
            {
                string errMsg = err.Message;
                if (err.InnerException != null)
                    errMsg = errMsg + "详细：" + err.InnerException.Message;
                // Logs to the event log and the log file, then reports the parameter held in
                // errParam.
                SysAppEventWriter.WriteEvent("QueuingSystem.ApiService", 0, errMsg, EventLogEntryType.Error);
                FileLogWriter.Instance.WriteLogFile(SysConstFileName.SysLogFileName(""), errMsg, true);
                return ApiResponse.GetParamErr(errParam);
            }
        }

        /// <summary>
        /// UserListGet
        /// </summary>
        public ApiResponse UserListGet()
        {
            try
            {
                // These starting values are replaced by the range computed below before they are
                // used.
                int iStartRecord = 1;
                int iEndRecord = _request.page_num;

                UserListGetForApi.Response resSuccess = new UserListGetForApi.Response();

                // Inclusive 1-based row range: page_index 2, page_num 100 gives rows 101 to 200.
                iStartRecord = ((_request.page_index - 1) * _request.page_num) + 1;
                // With the defaults, page 1 of 100 rows covers rows 1 to 100.
                iEndRecord = ((_request.page_index) * _request.page_num);

                // The arguments go in the order unit_name then user_name, the reverse of the order
                // CheckInParam reads them.
                DataSet ds = CenterUser.GetListByPage(_request.unit_name, _request.user_name, iStartRecord, iEndRecord);

                // With no rows, result stays null rather than an empty list.
                if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0] != null)
                {
                    resSuccess.result = new List<User>();
                    // Each row becomes one User, in the order the DataSet returns the rows.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {

                        // A DBNull or empty text column leaves its field null, and an empty
                        // numeric column leaves its field 0. For example, a user_uid of "12" is
                        // parsed to 12.
                        User item = new User();
                        // int.Parse throws on a non-numeric value, which is rethrown to the
                        // caller.
                        if (dr["user_uid"] != null && dr["user_uid"].ToString() != "")
                        {
                            item.user_uid = int.Parse(dr["user_uid"].ToString());
                        }
                        if (dr["username"] != null && dr["username"].ToString() != "")
                        {
                            item.username = dr["username"].ToString();
                        }
                        if (dr["unit_code"] != null && dr["unit_code"].ToString() != "")
                        {
                            item.unit_code = dr["unit_code"].ToString();
                        }
                         if (dr["unit_name"] != null && dr["unit_name"].ToString() != "")
                        {
                            item.unit_name = dr["unit_name"].ToString();
                        }
                        // When role_id is empty the field keeps its default 0.
                        if (dr["role_id"] != null && dr["role_id"].ToString() != "")
                        {
                            item.role_id = int.Parse(dr["role_id"].ToString());
                        }

                        if (dr["role_name"] != null && dr["role_name"].ToString() != "")
                        {
                            item.role_name = dr["role_name"].ToString();
                        }
                        resSuccess.result.Add(item);
                    }

                }

                // success 0 with an empty message is returned for both a filled page and an empty
                // one.
                resSuccess.success = 0;
                resSuccess.message = "";

                return resSuccess;
            }
            catch (Exception err)
            {
                // Query errors and parse errors are not turned into a response and reach the
                // caller of UserListGet.
                throw err;
            }
        }

         /// <summary>
        /// 用户实体类
        /// </summary>
        public class User
        {
            /// <summary>
            /// 用户ID
            /// </summary>
            public int user_uid;
            /// <summary>
            /// 用户名
            /// </summary>
            public string username;
            /// <summary>
            /// 用户角色ID
            /// </summary>
            public int role_id;
            /// <summary>
            /// 用户角色名称
            /// </summary>
            public string role_name;
            /// <summary>
            /// 当前办税厅标识码
            /// </summary>
            public string unit_code;
            /// <summary>
            /// 当前办税厅名称
            /// </summary>
            public string unit_name;
        }

        /// <summary>
        /// 接口request实体类
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// Null when not sent, and passed to GetListByPage as its second argument.
            /// </summary>
            public string user_name;
            public string unit_name;
            public override string unit_code { get; set; }
            public override string biz_code { get; set; }
            //可选参数
            public int page_index = 1;
            //可选参数
            public int page_num = 100;
        }

        /// <summary>
        /// 接口Response实体类
        /// </summary>
        [Serializable]
        public class Response : ApiResponse
        {
            /// <summary>
            /// Null when the page had no rows, otherwise one User per row.
            /// </summary>
            public List<User> result;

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
