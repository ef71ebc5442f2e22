namespace QueuingSystemSDK
{
    /// <summary>
    /// 时间/日期通用参数
    /// </summary>
    public struct TTimeStamp
    {
        /// <summary>
        /// 时间(5-5-6)
        /// </summary>
        public int time;
        /// <summary>
        /// 日期(7-4-5)+星期(3)	
        /// </summary>
        public int date;
    }

    /// <summary>
    /// These structs use default sequential layout, so field order matters if they are passed to
    /// native display code.
    /// </summary>
    public struct User_Bmp
    {
        /// <summary>
        /// Frame and position go through User_PartInfo, and it is shared by every display part.
        /// </summary>
        public User_PartInfo PartInfo;
    }

    public struct User_SingleText
    {
        /// <summary>
        /// A string field marshals as a pointer by default, not as an inline array, so the
        /// receiving side must expect that.
        /// </summary>
        public string chContent;
        public User_PartInfo PartInfo;
        public int BkColor;
        public User_FontSet FontInfo;
        public User_MoveSet MoveSet;
    }

    /// <summary>
    /// 字体、移动方式与设备参数：结构体只作字段类型，控制卡 DLL 未被调用
    /// </summary>
    public struct User_FontSet
    {
    }

    public struct User_MoveSet
    {
    }

    public struct TDeviceParam
    {
    }

    /// <summary>
    /// iFrameMode and FrameColor are plain ints, so the valid values come from the device, not from
    /// an enum here.
    /// </summary>
    public struct User_PartInfo
    {
        public int iX;
        public int iY;
        public int iWidth;
        public int iHeight;
        public int iFrameMode;
        public int FrameColor;
    }

    /// <summary>
    /// 单行温度
    /// </summary>
    public struct User_Temperature
    {
        public User_PartInfo PartInfo;
        /// <summary>
        /// 背景颜色(此颜色环境有效，一般窗口背景颜色设置为此颜色)
        /// </summary>
        public int BkColor;
        /// <summary>
        /// 字体信息  
        /// </summary>
        public User_FontSet FontInfo;
        /// <summary>
        /// 标题：编辑的时候的温度前一个显示内容
        /// </summary>
        public string chTitle;
        /// <summary>
        /// 显示方式：有个位，0表示给的温度值有正负号，正负号在数码管上显示，1表示给的温度值只有绝对值，正负号
        /// 在窗口另外显示单行文本或者保持窗口内不变，十位，0:摄氏度 1:华氏度
        /// </summary>
        public int DisplayType;
    }

    public struct User_Text
    {
        /// <summary>
        /// 下次要写的内容
        /// </summary>
        public string chContent;
        public User_PartInfo PartInfo;
        /// <summary>
        /// 背景颜色(此颜色环境有效，一般窗口背景颜色设置为此颜色)
        /// </summary>
        public int BkColor;
        /// <summary>
        /// 字体信息  
        /// </summary>
        public User_FontSet FontInfo;
        public User_MoveSet MoveSet;
    }
}
