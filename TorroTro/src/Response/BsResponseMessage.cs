/*
 * Outer response envelope: domain holds parmJson and retJson as raw strings, so their contents
 * need a second parse before typed data can be read.
 */
namespace TorroTro.Response
{
    /**
     * 涉税服务平台新接口统一响应通用包
     */
    public class BsResponseMessage
    {
        public BsResponseDomain domain;
    }

    public class BsResponseDomain
    {
        public string parmJson;

        //解析请求业务参数返回参数
        public string retJson;

        public string ywId;
    }

    /// <summary>
    /// Holds the same retJson and ywId pair as BsResponseDomain, plus a result string.
    /// </summary>
    public class BsResponseRetJson
    {
        public string result;

        public string retJson;

        public string ywId;
    }
}
