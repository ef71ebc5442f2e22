/*
 * Holds only four public string fields with no logic; each stays null until it is set.
 */
namespace TorroTro.Request
{
    /**
     * 集合系统-根据经办人证件信息查询数据（可控制下级是否加载）请求实体，以表单字段提交
     */
    public class SmzJhxtGetBsyGlqyxxV2Request
    {
        public string appKey; //应用标识

        public string token; //令牌

        public string ywId; //业务id

        public string requestBody; //请求报文
    }
}
