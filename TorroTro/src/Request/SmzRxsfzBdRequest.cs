namespace TorroTro.Request
{
    /**
     * 人像身份证比对 请求实体
     */
    public class SmzRxsfzBdRequest : BsRequest
    {
        public string xm; //姓名 必填

        public string sfzhm; //身份证号码	 必填

        public string xb; //性别 	 必填

        public string mz; //民族 非必填

        public string csrq; //出生日期  非必填

        public string zz; //地址 非必填

        public string qfjg; //签发机关 	 必填

        public string yxq_q; //有效期起 必填

        public string yxq_z; //有效期止 必填

        public string sfzzmPic; //身份证正面 必填

        public string sfzfmPic; //身份证反面 必填

        public string headPic; //头像图片 非必填

        /// <summary>
        /// The comment gives 01 as the default, but the constructor does not set it, so it stays
        /// null unless the caller sets it.
        /// </summary>
        public string sjlyDm; //数据来源:身份证 ; 默认01

        public SmzRxsfzBdRequest() : base()
        {
            ver = "1.0";
            // The bid string picks the server endpoint and must match it exactly.
            bid = "smz.rxsfzBd";
        }

        /// <summary>
        /// Has no body; it takes no argument and changes nothing, so set the field directly.
        /// </summary>
        public void setSfzzmPic()
        {

        }

        /// <summary>
        /// Has no body; set sfzfmPic directly.
        /// </summary>
        public void setSfzfmPic()
        {

        }

        /// <summary>
        /// Has no body; set headPic directly.
        /// </summary>
        public void setHeadPic()
        {

        }
    }
}
