namespace TorroTro.Response
{
    /**
    * 人像身份证比对 响应result对象 继承BsResult
    */
    public class SmzRxsfzBdResult : BsResult
    {
        /// <summary>
        /// The similarity comes back as a string; parse it before comparing.
        /// </summary>
        public string xsbl; // 相似比例；

        /// <summary>
        /// Only "1" means passed; any other value, null included, is a fail.
        /// </summary>
        public string bdjg; // 比对结果  1：通过；其他：不通过

        public string nj; // 年检状态 如有年检，则返回：已年检；如无年检，则返回：未年检；无年检数据则为空

        /// <summary>
        /// Filled only when the match passed; later calls such as saveSmzcjxx and jhxtHzqhhm need
        /// it.
        /// </summary>
        public string rxsfzBdxh; // 人像身份证比对序号 如果人像身份证比对结果为通过 则该字段返回数据

        public string isVip; // 是否VIP
    }

    public class SmzRxsfzBdResponse
    {
        public SmzRxsfzBdResult result;
    }
}
