using System.Collections.Generic;

namespace TorroTro.Response
{
    /// <summary>
    /// One appointment or ticket record; every date and time stays a string as the server sent it.
    /// </summary>
    public class JhxtGetYyxx
    {
        public string sjqh_xh; //取号序号
        public string bsdt_djxh; //办税单厅登记序号
        public string userid;
        public string rq; //日期
        public string ywflbm; //业务分类编码
        public string ywflmc; //业务分类名称
        public string lbdm; //类别代码
        public string xm; //姓名
        public string nsrsbh; //纳税人识别号
        public string sfzhm; //身份证号码
        public string sjhm; //手机号码
        public string bz; //备注
        /// <summary>
        /// "1" means valid, "0" means not valid.
        /// </summary>
        public string yxbz; //有效标志 1有效  0无效
        public string qhsj; //取号时间
        public string yyrq; //预约日期
        public string yysjq; //预约时间起
        public string yysjz; //预约时间止
        public string hqyzm;
        public string hqjzsj;
        public string qhhm; //取号号码
        public string zfsj; //作废时间
        public string qhbz; //取号标志
        public string hqsj;
        public string yyly; //预约来源
    }

    public class SmzJhxtGetYyxxResult : BsResult
    {

        /// <summary>
        /// May be null when the server sends no list.
        /// </summary>
        public List<JhxtGetYyxx> dataList;
    }

    public class SmzJhxtGetYyxxResponse
    {
        public SmzJhxtGetYyxxResult result; 
    }
}
