using System.Collections.Generic;

namespace TorroTro.Response
{
    /// <summary>
    /// ID card and agent details found by ticket number.
    /// </summary>
    public class SmzJhxtGetBsyxxByqhhmResult : BsResult
    {
        public string xm; //姓名
        public string sfzhm; //身份证号码
        public string xb; //性别
        public string mz; //民族
        public string csrq; //出生日期
        public string zz; //住址
        public string qfjg; //签发机关
        public string yxq_q; //有效期起
        public string yxq_z;  //有效期止
        public string sfzzmPic; //身份证正面
        public string sfzfmPic; //身份证反面
        public string headPic; //头像图片
        public string sjlyMc; //数据来源名称
        public string bsypjdj; //办税员评价等级
        public string sjhm; //手机号码
        public string wxgzbz;
        public string bsyly; //办税员来源
        /// <summary>
        /// The JSON key is "datalist" in lower case, unlike the dataList used elsewhere.
        /// </summary>
        public List<Bsyxx> datalist; //办税员列表
    }

    public class Bsyxx
    {
        public string djxh; //办税员登记序号
    }

    public class SmzJhxtGetBsyxxByqhhmResponse
    {
        public SmzJhxtGetBsyxxByqhhmResult result;
    }
}
