using System;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 服务映射
    /// </summary>
    [Serializable]
    public class ServiceMapping
    {
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 窗口ID
        /// </summary>
        public int WindowUID { get; set; }
        /// <summary>
        /// 服务类型
        /// </summary>
        public ServiceType ServiceType { get; set; }
        /// <summary>
        /// 服务连接参数
        /// </summary>
        public string Params { get; set; }
    }
}
