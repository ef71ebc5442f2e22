namespace TorroTro.Response
{
    /// <summary>
    /// 集合系统-根据经办人证件信息查询数据（可控制下级是否加载）响应，整个应答正文即此对象
    /// </summary>
    public class SmzJhxtGetBsyGlqyxxV2Result
    {

    }
}
