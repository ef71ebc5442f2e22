using System.Runtime.InteropServices;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 发送插入发送回调函数参数
    /// </summary>
    public struct TSenderParam
    {
        /// <summary>
        /// 设备参数
        /// </summary>
        public TDeviceParam devParam;
        /// <summary>
        /// 接收窗口的句柄，若为空则不会发送通知消息
        /// </summary>
        public uint wmHandle;
        /// <summary>
        /// 通知消息值，必须自己定义，不能与系统已占用值冲突
        /// </summary>
        public uint wmMessage;
        /// <summary>
        /// 通知消息中的lParam参数值
        /// </summary>
        public uint wmLParam;
        /// <summary>
        /// 触发回调函数的模式
        /// </summary>
        public uint notifyMode;
    }

    /// <summary>
    /// 发送应答通知参数
    /// </summary>
    public struct TNotifyParam
    {
        /// <summary>
        /// 通知类型
        /// </summary>
        public ushort notify;
        /// <summary>
        /// 命令
        /// </summary>
        public ushort command;
        /// <summary>
        /// 结果
        /// </summary>
        public int result;
        /// <summary>
        /// 状态
        /// </summary>
        public int status;

        /// <summary>
        /// Being private, this field can't be set from outside, but it still takes up space in the
        /// struct's layout.
        /// </summary>
        private TSenderParam param;

        /// <summary>
        /// 数据
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] buffer;

        /// <summary>
        /// This field is also private and sits last, after the 512-byte buffer; moving it changes
        /// the layout.
        /// </summary>
        uint size;
    }
}
