/*
 * The result holds dataList, a list of JhxtGetNsrLsbsjl records whose ten fields are all strings,
 * dates included, so sorting or comparing them by date needs parsing first.
 */
using System.Collections.Generic;

namespace TorroTro.Response
{
    public class JhxtGetNsrLsbsjl
    {
        public string sxdl; //事项大类
        public string blsx; //办理事项
        public string ywxh; //业务序号
        public string sqrq;//申请日期
        public string sqrxm; //申请人姓名
        public string sqrzjhm; //申请人证件号码
        public string blzg; //办理主管
        public string blrxm; //办理人姓名
        public string blrq; //办理日期
        public string bzsm; //备注说明
    }

    public class SmzJhxtGetNsrLsbsjlResult : BsResult
    {
        /// <summary>
        /// Stays null when the payload omits it.
        /// </summary>
        public List<JhxtGetNsrLsbsjl> dataList;
    }

    public class SmzJhxtGetNsrLsbsjlResponse
    {
        public SmzJhxtGetNsrLsbsjlResult result; 
    }
}
