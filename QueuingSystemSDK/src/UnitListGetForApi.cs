/*
 * Returns one page of tax-hall records, optionally filtered by hall name. CheckInParam reads the
 * optional page_index, page_num and unit_name into _request and keeps the defaults of 1 and 100
 * when they are absent. UnitListGet turns the paging values into an inclusive row range, asks
 * CenterTaxUnit.GetListByPage for those rows, and copies each row into a Unit. No parameter is
 * required, so CheckInParam fails only when a value is present but cannot be converted or cast.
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
    /// unitlistget(办税厅分页查询)。
    /// </summary>
    public class UnitListGetForApi : ApiBase
    {
        /// <summary>
        /// Paging defaults to page 1 with 100 rows when the caller omits them.
        /// </summary>
        private UnitListGetForApi.Request _request;

        /// <summary>
        /// 接口request实体
        /// </summary>
        public override ApiRequest request { get { return _request; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UnitListGetForApi()
        {
            this._request = new UnitListGetForApi.Request();
            // unit_code is set here and never read from the request, so every call carries
            // "center"; the caller's unit_name acts only as a filter.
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
                ApiResponse resInParam = new UnitListGetForApi.Response();

                //可选参数 
                errParam = "page_index";
                // No range check; page_index 0 or a negative page_num yields an empty or inverted
                // range.
                if (hasRequest.ContainsKey(errParam))
                {
                    // Convert.ToInt32 turns a numeric string such as "2" into 2. Text such as "a"
                    // throws, and the catch reports page_index.
                    this._request.page_index = Convert.ToInt32(hasRequest[errParam]);
                }

                //可选参数 
                errParam = "page_num";
                if (hasRequest.ContainsKey(errParam))
                {
                    // A page_num of 0 gives an end row below the start row: page_index 1 with
                    // page_num 0 gives rows 1 to 0.
                    this._request.page_num = Convert.ToInt32(hasRequest[errParam]);
                }

                //可选参数
                errParam = "unit_name";
                // Optional filter; null when absent.
                if (hasRequest.ContainsKey(errParam))
                {
                    // Passed to GetListByPage as it is, so an empty string is sent as an empty
                    // filter rather than as null.
                    this._request.unit_name = (string)hasRequest[errParam];
                }

                return resInParam;
            }

            catch (Exception err)
            {
                // Logs to the event log and the log file, then reports the parameter held in
                // errParam.
                string errMsg = err.Message;
                if (err.InnerException != null)
                    errMsg = errMsg + "详细：" + err.InnerException.Message;
                SysAppEventWriter.WriteEvent("QueuingSystem.ApiService", 0, errMsg, EventLogEntryType.Error);
                FileLogWriter.Instance.WriteLogFile(SysConstFileName.SysLogFileName(""), errMsg, true);
                return ApiResponse.GetParamErr(errParam);
            }
        }

        /// <summary>
        /// UnitListGet
        /// </summary>
        public ApiResponse UnitListGet()
        {
            try
            {
                // These starting values are replaced by the range computed below before they are
                // used.
                int iStartRecord = 1;
                int iEndRecord = _request.page_num;

                UnitListGetForApi.Response resSuccess = new UnitListGetForApi.Response();

                // Inclusive 1-based row range: page_index 3, page_num 20 gives rows 41 to 60.
                iStartRecord = ((_request.page_index - 1) * _request.page_num) + 1;
                // With the defaults, page 1 of 100 rows covers rows 1 to 100.
                iEndRecord = ((_request.page_index) * _request.page_num);

                // unit_name is null here when the caller sent no filter.
                DataSet ds = CenterTaxUnit.GetListByPage(_request.unit_name, iStartRecord, iEndRecord);

                // With no rows, result stays null rather than an empty list.
                if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0] != null)
                {
                    resSuccess.result = new List<Unit>();
                    // Each row becomes one Unit, in the order the DataSet returns the rows.
                    foreach(DataRow dr in ds.Tables[0].Rows)
                    {

                        // A database NULL comes back as DBNull, whose ToString is empty, so the
                        // second test skips it and the field stays null.
                        Unit item = new Unit();
                        // Empty columns leave the field null instead of an empty string.
                        if(dr["unit_code"] != null && dr["unit_code"].ToString() != "")
                        {
                            // Reading a column the table does not have throws, and the catch below
                            // rethrows it, so the query result must contain every column named
                            // here.
                            item.unit_code = dr["unit_code"].ToString();
                        }
                        if (dr["unit_name"] != null && dr["unit_name"].ToString() != "")
                        {
                            item.unit_name = dr["unit_name"].ToString();
                        }
                        if (dr["govt_code"] != null && dr["govt_code"].ToString() != "")
                        {
                            item.govt_code = dr["govt_code"].ToString();
                        }
                        if (dr["govt_name"] != null && dr["govt_name"].ToString() != "")
                        {
                            item.govt_name = dr["govt_name"].ToString();
                        }
                        if (dr["unit_address"] != null && dr["unit_address"].ToString() != "")
                        {
                            item.unit_address = dr["unit_address"].ToString();
                        }
                        if (dr["server"] != null && dr["server"].ToString() != "")
                        {
                            // The server column is reported as database_ip.
                            item.database_ip = dr["server"].ToString();
                        }
                        if (dr["ip"] != null && dr["ip"].ToString() != "")
                        {
                            // The ip column is copied separately from server, so each Unit carries
                            // both values.
                            item.ip = dr["ip"].ToString();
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
                // Query errors and row-copy errors are not turned into a response and reach the
                // caller of UnitListGet.
                throw err;
            }
        }


        /// <summary>
        /// 办税厅实体类
        /// </summary>
        public class Unit
        {
            /// <summary>
            /// 数据库IP
            /// </summary>
            public string database_ip;
            /// <summary>
            /// 办税厅地址
            /// </summary>
            public string unit_address;
            /// <summary>
            /// 当前税务机关统计码
            /// </summary>
            public string govt_code;
            /// <summary>
            /// 当前税务机关名称
            /// </summary>
            public string govt_name;
            /// <summary>
            /// 当前办税厅标识码
            /// </summary>
            public string unit_code;
            /// <summary>
            /// 当前办税厅名称
            /// </summary>
            public string unit_name;
            /// <summary>
            /// IP地址
            /// </summary>
            public string ip;
        }

        /// <summary>
        /// 接口request实体类
        /// </summary>
        public class Request : ApiRequest
        {
            /// <summary>
            /// Null unless the caller sent unit_name.
            /// </summary>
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
            /// Null when the page had no rows, otherwise one Unit per row.
            /// </summary>
            public List<Unit> result;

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
