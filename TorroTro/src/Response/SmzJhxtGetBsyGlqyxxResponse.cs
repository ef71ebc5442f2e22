/*
 * The result holds a dataList of SmzJhxtGetBsyGlqyxx rows plus tsxx; each row adds an IsSelected
 * flag and a computed nsrmc_py.
 */
using Newtonsoft.Json;
using QueuingSystemSDK.Utils;
using System.Collections.Generic;

namespace TorroTro.Response
{
    public class SmzJhxtGetBsyGlqyxx {

        public bool IsSelected  {get; set;}

        public string djxh  {get; set;}  //企业登记序号

        public string nsrsbh  {get; set;} //纳税人识别号

        public string nsrmc {get; set;} //纳税人名称

        public string bzsm {get; set;} //备注说明

        public string qhbz {get; set;} //取号标志  1已取号

        public string isVip {get; set;} //是否VIP

        /// <summary>
        /// JsonIgnore keeps this out of JSON in both directions; the value is recomputed from nsrmc
        /// by PinYinHelper.GetTotalPingYin on every read and never cached, so a changed nsrmc shows
        /// up on the next read.
        /// </summary>
        [JsonIgnoreAttribute]
        public PingYinModel nsrmc_py
        {
            get{
                return PinYinHelper.GetTotalPingYin(nsrmc);
            }
        }
    }

    public class SmzJhxtGetBsyGlqyxxResult : BsResult
    {

        public List<SmzJhxtGetBsyGlqyxx> dataList;

        public string tsxx { get; set; } //提示信息
    }

    public class SmzJhxtGetBsyGlqyxxResponse
    {
        public SmzJhxtGetBsyGlqyxxResult result;
    }
}
