namespace TorroTro.Request
{
    /**
     * 基础请求实体
     */
    public class BsRequest
    {
        /** UID */
        public string uid;
        /** 业务id */
        public string bid;
        /** 扩展Id */
        public string sid;
        /** 版本号 ： 非必填 默认 “1.0” */
        public string ver;
        /** 扩展字段 */
        public string kz;
    }
}
