using System;
using System.Text;
using System.Runtime.InteropServices;
using log4net;

namespace QueuingSystemSDK
{
    /// <summary>
    /// Wraps the vendor CommuDll.dll used to drive serial-port LED signs. Each send follows the
    /// same order: create a driver instance, send with it, then delete it.
    /// </summary>
    public class QSLED_S
    {
        /// <summary>
        /// One logger is shared by the whole class. SendText writes failures here before rethrowing
        /// them, so callers that also log will see each failure twice.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(QSLED_S));

        /// <summary>
        /// The runtime runs this static constructor once, before the first use of any member of the
        /// class. That guarantees CommuDll_InitDll has run before any other driver call in the
        /// process.
        /// </summary>
        static QSLED_S()
        {
            // The DLL is loaded from a relative path. If it cannot be found or fails to load, the
            // runtime raises a TypeInitializationException here. The class then stays unusable for
            // the rest of the process, and every later access throws the same error.
            CommuDll_InitDll();
        }

        /// <summary>
        /// 得到实例最近一次操作的错误信息
        /// </summary>
        /// <returns> 返回操作状态; </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CommuDll_GetLastError(uint InstanceID);
        /// <summary>
        /// 初始化Dll动态库
        /// </summary>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CommuDll_InitDll();

        /// <summary>
        /// 获得一个节目管理对象的新实例
        /// </summary>
        /// <returns> 返回获得的实例ID; </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CommuDll_NewInstance();

        /// <summary>
        /// 删除一个节目管理对象实例
        /// </summary>
        /// <param name="InstanceID">要删除的对象实例ID，调用CommuDll_NewInstance获得</param>
        /// <returns> 返回操作状态; </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_DelInstance(uint InstanceID);

        /// <summary>
        /// 设置通讯信息
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用CommuDll_NewInstance获得</param>
        /// <param name="strIP">通讯时控制器所对应IP地址</param>
        /// <param name="eControllertype">所用控制系统的类型 10:DHL-mini44 11:DHL-bar44 20:DHL-mini55 22:DHL-mini55-U 24:DHL-bar55 /// 30:DHL-mini66 32:DHL-mini66-U 34:DHL-bar66 36:DHL-mini66-WF 40:DHL-mini111 41:DHL-bar111 60:DHL-bar82 /// 70:DHL-mini50 100:DHL-C35 101:DHL-C45 110:DHL-C66 120:DH-A35 121:DH-A45 160:DHL-A33ca 170:DHL-A44ca 180:DHL-A44na /// 190:DHL-C65-WF 200:DHL-A65 210:DHL-A65-WF 220:DH-C101 510:DHL-xxxx-999(P10户内屏)</param>
        /// <returns> 函数返回1表示操作成功，返回0表示IP地址不正确，返回-1表示操作失败 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_SetCommunicateInfoA(uint InstanceID, byte[] strIP, int eControllertype);

        /// <summary>
        /// 设置通讯信息
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用CommuDll_NewInstance获得</param>
        /// <param name="dwIP">整形数据表示的IP地址,如IP地址是192.168.1.20,则dwIP=192*256^3+1*256^2+1*256+20</param>
        /// <param name="eControllertype">所用控制系统的类型 10:DHL-mini44 11:DHL-bar44 20:DHL-mini55 22:DHL-mini55-U 24:DHL-bar55 /// 30:DHL-mini66 32:DHL-mini66-U 34:DHL-bar66 36:DHL-mini66-WF 40:DHL-mini111 41:DHL-bar111 60:DHL-bar82 /// 70:DHL-mini50 100:DHL-C35 101:DHL-C45 110:DHL-C66 120:DH-A35 121:DH-A45 160:DHL-A33ca 170:DHL-A44ca 180:DHL-A44na /// 190:DHL-C65-WF 200:DHL-A65 210:DHL-A65-WF 220:DH-C101 510:DHL-xxxx-999(P10户内屏)</param>
        /// <returns> 函数返回1表示操作成功，返回0表示IP地址不正确，返回-1表示操作失败 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_SetCommunicateInfoDW(uint InstanceID, uint dwIP, int eControllertype);

        /// <summary>
        /// 添加播放项目（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了playid对应的播放项目已经存在时，如果本参数传入非0值，将替换该项目，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，如果多个播放节目采用集中控制方式，在控制器内必须保证编号唯一。,取值范围1-32</param>
        /// <param name="uWidth">信号控制器所对应显示内容区域的像素点宽度。不同的播放项目可以在同一区域播放,不同播放项目需要保证区域大小一致.普通点阵屏需要保证区域宽度是16的整数倍,取值范围[16,65535]</param>
        /// <param name="uHeight">信号控制器所对应显示内容区域的像素点高度。不同的播放项目可以在同一区域播放,不同播放项目需要保证区域大小一致,普通点阵屏需要保证区域高度是16的整数倍,取值范围[16,65535]</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败， 返回-1表示重复的播放项目ID， 返回-2表示无效的区域尺寸 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddProgram_Simple(uint InstanceID, int bReplaceIfExist, uint pid, uint uWidth, uint uHeight);

        /// <summary>
        /// 添加区域（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid对应的区域已经存在时，如果本参数传入非0值，将替换该区域，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="x">该区域的左上角所在的列象素位置</param>
        /// <param name="y">该区域的左上角所在的行象素位置</param>
        /// <param name="w">该区域的宽度（以象素点为单位）。如使用普通点阵屏，则区域宽度w必须是16的整数倍,取值范围[16,65535],最好为8的整数倍</param>
        /// <param name="h">该区域的高度（以象素点为单位）,取值范围[16,65535],最好为8的整数倍</param>
        /// <param name="areatype">区域类型，详情请参考C#帮助文档，请注意默认是1，而不要传入0</param>
        /// <returns> 函数返回1表示操作成功，返回2表示操作成功，但区域尺寸存在问题请重新检查区域尺寸，返回0表示操作失败， 返回-1表示重复的区域ID， 返回-3表示没有定义播放项目， 返回-4表示无效的区域尺寸， 返回-5超过区域数目上限（最大上限取决于控制系统） </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddArea_Simple(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, int x, int y, int w, int h, int areatype);

        /// <summary>
        /// 添加区域2（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid对应的区域已经存在时，如果本参数传入非0值，将替换该区域，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="x">该区域的左上角所在的列象素位置</param>
        /// <param name="y">该区域的左上角所在的行象素位置</param>
        /// <param name="w">该区域的宽度（以象素点为单位）,取值范围[16,65535],最好为8的整数倍</param>
        /// <param name="h">该区域的高度（以象素点为单位）,取值范围[16,65535],最好为8的整数倍</param>
        /// <param name="areatype">区域类型，详情请参考C#帮助文档，请注意默认是1，而不要传入0</param>
        /// <param name="bFront">当该区域需要提级显示时，本参数应设置为非零值</param>
        /// <returns> 函数返回1表示操作成功，返回2表示操作成功，但区域尺寸存在问题请重新检查区域尺寸，返回0表示操作失败， 返回-1表示重复的区域ID， 返回-3表示没有定义播放项目， 返回-4表示无效的区域尺寸， 返回-5超过区域数目上限（最大上限取决于控制系统） </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddArea_SimpleEx(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, int x, int y, int w, int h, int areatype, int bFront);

        /// <summary>
        /// 添加RTF文字类型播放内容（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid、cid对应的区域已经存在时，如果本参数传入非0值，将替换该内容，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="cid">播放内容ID，保证在一个区域内唯一，取值范围[1,]</param>
        /// <param name="filename">包含播放文字内容的文件名，该文件必须是RTF富文本格式<注意:不支持显示汉字，需要显示汉字的播放内容请采用RTF格式播放>文件的存放地点要求：（1）如果该项参数为字符串本身，需要在字符串前使用说明参数“/text”，如“/text MtWy8p1jzK0=”表示播放的文件名为“MtWy8p1jzK0=”，如果采用RTF方式播放，文件名后缀请采用".rtfdat"的方式（2）如采用filename参数传递文件名的方式，开发人员在应用程序同级目录下建立playlist目录，播放文件位于playlist目录下</param>
        /// <param name="effectin">0 默认效果 1 左移动 2 右移动  3 上移动  4 下移动  7 显示  8 渐显 9 下拉</param>
        /// <param name="speedin">当使用移动方式播放项目时，本变量必须指定播放速度， 值越大速度越快。图片播放HDC73-LED-XXX-H、HDC82-HLED-XXX-H会优先自动适配显示屏固件支持的最大值</param>
        /// <param name="remain">该内容播放时长（单位：100毫秒，播放50秒，则remain取值为50*10=500,取值范围[0,65535]，有效范围<remain>=50,建议<remain>=20）</param>
        /// <param name="VertAligMode">内容垂直对齐方式(0:顶端 1:中间 2:底部)</param>
        /// <param name="bUnicode">如果该参数非0，filename文件使用unicode编码方式，否则，使用GB2312编码方式</param>
        /// <param name="fontsize">字体高度（以象素点为单位）,字库不支持该字体高度，系统自动使用最近似的字体</param>
        /// <param name="textcolor">字体颜色</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败， 返回-1表示重复的内容ID， 返回-3表示没有定义播放内容所属的播放项目， 返回-4表示没有定义播放内容所属的区域， 返回-7表示内容导入操作失败， 返回-81表示播放文字含有不支持的字符，检查文字内容是否含有\t \n等特殊字符，修改后再试， 返回-11表示无效的播放效果， 返回-12表示无效的播放速度， 返回-13表示无效的停留时间， 返回-14表示无效的垂直对齐方式， 返回-15表示无效的字体尺寸, 返回-16表示RTF播放文字含有不支持的字符，检查文字内容是否含有\t \n等特殊字符，修改后再试 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddContent_Rtf_Simple(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, uint cid, byte[] filename, int effectin, int speedin, int remain, int VertAligMode, int bUnicode, int fontsize, uint textcolor);

        /// <summary>
        /// 添加字符串播放内容（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid、cid对应的区域已经存在时，如果本参数传入非0值，将替换该内容，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="cid">播放内容ID，保证在一个区域内唯一，取值范围[1,]</param>
        /// <param name="pFontName">指定播放文字所使用的字库，如计算机32楷</param>
        /// <param name="FontPound">字体高度（以象素点为单位）</param>
        /// <param name="bBold">使用粗体方式显示字符串的字符(非0值表示使用粗体,0表示不使用粗体)</param>
        /// <param name="bItalic">使用斜体方式显示字符串的字符(非0值表示使用斜体,0表示不使用斜体)</param>
        /// <param name="bUnderLine">文字是否带下划线(非0表示带下划线,0表示不带下划线)</param>
        /// <param name="TextColor">表示字符串文字的颜色</param>
        /// <param name="pTextContent">数据缓冲区，存放要播放的字符串，字符串结尾为0值</param>
        /// <param name="HAlignment">内容水平对齐方式(0:向左 1:居中 2:向右)</param>
        /// <param name="effectin">0 默认效果 1 左移动 2 右移动  3 上移动  4 下移动  7 显示  8 渐显 9 下拉</param>
        /// <param name="speedin">当使用移动方式播放项目时，本变量必须指定播放速度， 值越大速度越快。图片播放HDC73-LED-XXX-H、HDC82-HLED-XXX-H会优先自动适配显示屏固件支持的最大值</param>
        /// <param name="remain">该内容播放时长（单位：100毫秒，播放50秒，则remain取值为50*10=500,取值范围[0,65535]，有效范围<remain>=50,建议<remain>=20）</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败， 返回-1表示重复的内容ID， 返回-3表示没有定义播放内容所属的播放项目， 返回-4表示没有定义播放内容所属的区域， 返回-11表示无效的播放效果， 返回-12表示无效的播放速度， 返回-14表示无效的垂直对齐方式， 返回-15表示无效的水平对齐方式， 返回-8表示播放文字含有不支持的字符，检查文字内容是否含有\t \n等特殊字符，修改后再试 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddContent_String_Simple(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, uint cid, byte[] pFontName, int FontPound, int bBold, int bItalic, int bUnderLine, uint TextColor, byte[] pTextContent, int HAlignment, int effectin, int speedin, int remain);

        /// <summary>
        /// 添加图片播放内容（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid、cid对应的区域已经存在时，如果本参数传入非0值，将替换该内容，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="cid">播放内容ID，保证在一个区域内唯一，取值范围[1,]</param>
        /// <param name="filename">包含播放图片内容的文件名，目前支持的格式为*.bmp,*.jpg,*.jpeg,*.gif, 文件的存放地点要求：如果该项参数为字符串本身，需要在字符串前使用说明参数“/image”，如“/image 551951e1e7790677.bmp”表示播放的文件名为“551951e1e7790677.bmp”,如采用filename参数传递文件名的方式，开发人员在应用程序同级目录下建立playlist目录，播放文件位于playlist目录下</param>
        /// <param name="effectin">当bReplaceIfExist为0或2时有效, 播放效果 0默认效果 1左移动 2右移动 3上移动 4下移动 7显示  8渐显 9下拉，</param>
        /// <param name="speedin">当bReplaceIfExist为0或2时本变量有效，当使用移动方式播放项目时，本变量必须指定播放速度， 值越大速度越快。图片播放HDC73-LED-XXX-H、HDC82-HLED-XXX-H会优先自动适配显示屏固件支持的最大值</param>
        /// <param name="remain">当bReplaceIfExist为0或2时本变量有效，该内容播放时长（单位：100毫秒，播放50秒，则remain取值为50*10=500,取值范围[0,65535]，有效范围<remain>=50,建议<remain>=20）</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败， 返回-1表示重复的内容ID， 返回-3表示没有定义播放内容所属的播放项目， 返回-4表示没有定义播放内容所属的区域， 返回-7表示内容导入操作失败 返回-11表示无效的播放效果， 返回-12表示无效的播放速度， 返回-13表示无效的停留时间 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddContent_Picture_Simple(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, uint cid, byte[] filename, int effectin, int speedin, int remain);


        /// <summary>
        /// 添加字符编码播放内容
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid、cid对应的区域已经存在时，如果本参数传入非0值，将替换该内容，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="cid">播放内容ID，保证在一个区域内唯一，取值范围[1,]</param>
        /// <param name="TextColor">当fontType=4时，支持多种颜色显示TextColor显示WORD（16bit）16位彩色。要求: bit0～bit15分别依次为1区字符颜色的蓝、绿、红、2区、3区、4区、5区、6区、7区、8区颜色。0为低亮度，1为高亮度。</param>
        /// <param name="fontsize">该变量显示内容的文字大小。当fontType=0时，fontsize参数取值范围[16;255],建议使用最近似显示屏像素行数的数值，客户可根据显示需要优先使用该变量调整文字大小。  当fontType=4时，fontsize参数取值范围[6;32],用于计算txtResLenX\txtResLenY的大小。</param>
        /// <param name="TextContent">要播放的字符串信息，字符中可以包含{r}表达式。</param>
        /// <param name="TextLen">该字符串的长度</param>
        /// <param name="effectin">0 默认效果 1 左移动 2 右移动  3 上移动  4 下移动  7 显示  8 渐显 9 下拉</param>
        /// <param name="speedin">当使用移动方式播放项目时，本变量必须指定播放速度， 值越大速度越快。图片播放HDC73-LED-XXX-H、HDC82-HLED-XXX-H会优先自动适配显示屏固件支持的最大值</param>
        /// <param name="remain">该内容播放时长（单位：100毫秒，播放50秒，则remain取值为50*10=500,取值范围[0,65535]，有效范围<remain>=50,建议<remain>=20）</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败， 返回-1表示重复的内容ID， 返回-3表示没有定义播放内容所属的播放项目， 返回-4表示没有定义播放内容所属的区域， 返回-11表示无效的播放效果， 返回-12表示无效的播放速度， 返回-14表示无效的垂直对齐方式， 返回-15表示无效的水平对齐方式， 返回-81表示播放文字含有不支持的字符，检查文字内容是否含有\t \n等特殊字符，修改后再试 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddContent_Charcode_Simple(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, uint cid, uint TextColor, int fontsize, byte[] TextContent, int TextLen, int effectin, int speedin, int remain);


        /// <summary>
        /// 添加文本停留到指定时间
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="bReplaceIfExist">当指定了pid、aid、cid对应的区域已经存在时，如果本参数传入非0值，将替换该内容，如本参数传入为0，则直接返回，不做任何处理</param>
        /// <param name="pid">播放项目号，多个播放节目采用集中控制方式，在控制器内必须保证编号唯一</param>
        /// <param name="aid">区域ID,保证在一个播放项目内唯一,取值范围[1,32]</param>
        /// <param name="cid">播放内容ID，保证在一个区域内唯一，取值范围[1,]</param>
        /// <param name="FontName">指定播放文字所使用的字库，如新宋体</param>
        /// <param name="FontPound">字体高度（以象素点为单位）</param>
        /// <param name="bBold">使用粗体方式显示字符串的字符(非0值表示使用粗体,0表示不使用粗体)</param>
        /// <param name="bItalic">使用斜体方式显示字符串的字符(非0值表示使用斜体,0表示不使用斜体)</param>
        /// <param name="bUnderLine">文字是否带下划线(非0表示带下划线,0表示不带下划线)</param>
        /// <param name="TextColor">表示字符串文字的颜色</param>
        /// <param name="TextContent">数据缓冲区，存放要播放的字符串，字符串结尾为0值</param>
        /// <param name="HAlignment">内容水平对齐方式(0:向左 1:居中 2:向右)</param>
        /// <param name="StopAfterTargetTime">1：本变量有效； 0：忽略年月日时分秒参量设置</param>
        /// <param name="TargetYear">当StopAfterTargetTime取值为1时，播放停留至指定的年份时段到来指定,取值范围1900～2999</param>
        /// <param name="TargetMonth">当StopAfterTargetTime取值为1时，播放停留至指定的月份时段到来指定</param>
        /// <param name="TargetDay">当StopAfterTargetTime取值为1时，播放停留至指定的日期时段到来指定,如果本字节为0xff表示只看小时时间到没到</param>
        /// <param name="TargetHour">当StopAfterTargetTime取值为1时，播放停留至指定的小时时段到来指定,如果本字节为0xff表示只看分钟时间到没到</param>
        /// <param name="TargetMinute">当StopAfterTargetTime取值为1时，播放停留至指定的分钟时间到，最大59</param>
        /// <param name="TargetSecond">当StopAfterTargetTime取值为1时，播放停留至指定的秒时的指定时间秒数到,最大59</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败， 返回-1表示重复的内容ID， 返回-3表示没有定义播放内容所属的播放项目， 返回-4表示没有定义播放内容所属的区域， 返回-7表示内容导入操作失败， 返回-88表示播放文字含有不支持的字符，检查文字内容是否含有\t \n等特殊字符，修改后再试 /// </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_AddContent_TickCount_SimpleEx(uint InstanceID, int bReplaceIfExist, uint pid, uint aid, uint cid, byte[] FontName, int FontPound, int bBold, int bItalic, int bUnderLine, uint TextColor, byte[] TextContent, int HAlignment, int StopAfterTargetTime, int TargetYear, int TargetMonth, int TargetDay, int TargetHour, int TargetMinute, int TargetSecond);

        /// <summary>
        /// 节目生成与发送（简易型）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="ScrW">节目宽度，详细演示请阅读C#窗体KDE显示屏管理高级操作请查考《KDE显示屏管理开发包（C#编程使用的动态库）》工具使用手册.docx</param>
        /// <param name="ScrH">节目高度，详细演示请阅读C#窗体KDE显示屏管理高级操作请查考《KDE显示屏管理开发包（C#编程使用的动态库）》工具使用手册.docx</param>
        /// <param name="ColorMode">节目颜色方式，详细演示请阅读C#窗体KDE显示屏管理高级操作请查考《KDE显示屏管理开发包（C#编程使用的动态库）》工具使用手册.docx</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_SendProgramEx_Simple(uint InstanceID, int ScrW, int ScrH, int ColorMode);

        /// <summary>
        /// 发送节目（本地单机控制器）
        /// </summary>
        /// <param name="InstanceID">节目管理对象实例ID，调用NewInstance获得</param>
        /// <param name="ScrW">节目宽度，详细演示请阅读C#窗体KDE显示屏管理高级操作请查考《KDE显示屏管理开发包（C#编程使用的动态库）》工具使用手册.docx</param>
        /// <param name="ScrH">节目高度，详细演示请阅读C#窗体KDE显示屏管理高级操作请查考《KDE显示屏管理开发包（C#编程使用的动态库）》工具使用手册.docx</param>
        /// <param name="ColorMode">节目颜色方式，详细演示请阅读C#窗体KDE显示屏管理高级操作请查考《KDE显示屏管理开发包（C#编程使用的动态库）》工具使用手册.docx</param>
        /// <param name="strComName">串口如com1等自定义串口号</param>
        /// <param name="baudrate">波特率一般为9600</param>
        /// <param name="Screenid">屏幕编号，如果点对点或点对多点通讯该字节设置为0xff,否则请根据屏幕手册设置对应屏幕编号 </param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_SendProgramCom_Simple(uint InstanceID, int ScrW, int ScrH, int ColorMode, byte[] strComName, int baudrate, int Screenid);

        /// <summary>
        /// 发送数据包至显示屏（DHL-mini411/DHL-mini311/DHL-mini411-F、LED-C45）
        /// </summary>
        /// <param name="aid">区域号</param>
        /// <param name="colorid">颜色</param>
        /// <param name="moveid">特技移动动作</param>
        /// <param name="szData">data数据缓冲区，存放要播放的字符串，字符串结尾为0值</param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_SendCharcodeData(uint InstanceID, int Aid, int colorid, int moveid, byte[] szData);

        /// <summary>
        /// 转发数据包至单片机局部屏（DHL-mini411/DHL-mini311/DHL-mini411-F、LED-C45）
        /// </summary>
        /// <param name="aid">区域号</param>
        /// <param name="colorid">颜色</param>
        /// <param name="moveid">特技移动动作</param>
        /// <param name="szData">data数据缓冲区，存放要播放的字符串，字符串结尾为0值</param>
        /// <param name="strComName">串口如com1等自定义串口号</param>
        /// <param name="baudrate">波特率一般为9600</param>
        /// <param name="Screenid">屏幕编号，如果点对点或点对多点通讯该字节设置为0xff,否则请根据屏幕手册设置对应屏幕编号 </param>
        /// <returns> 函数返回1表示操作成功，返回0表示操作失败 </returns>
        [DllImport(@"Lib\QSLED\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CommuDll_SendCharcodeDataCom(uint InstanceID, int Aid, int colorid, int moveid, byte[] szData, byte[] strComName, int baudrate, int Screenid);

        /// <summary>
        /// Sends one line of call text to the sign at the given serial port and screen address. com
        /// is the port number without its prefix, so 3 selects "com3". address goes to the driver
        /// as the screen ID; the vendor notes say 0xff is used for point-to-point or
        /// point-to-multipoint links. The method always returns 0 when it returns at all; a send the
        /// driver reports as failed is thrown. On any managed exception, the error is logged and
        /// rethrown.
        /// </summary>
        public static int SendText(int com, int address, string text)
        {
            // Any exception raised by marshalling or the driver calls ends up in the handler
            // below. That includes a missing or unloadable DLL, which surfaces as a
            // TypeInitializationException from the static constructor.
            try
            {
                // The returned ID identifies this driver instance for the calls that follow. A
                // fresh instance is created for every message, so concurrent or repeated sends
                // never share driver state through this method.
                uint InstanceID = QSLED_S.CommuDll_NewInstance();//创建实例
                try
                {
                    // Encoding.Default is the machine's ANSI code page. The bytes the sign receives
                    // therefore depend on the system locale, and characters outside that code page are
                    // replaced during conversion. The sign hardware must use the same code page to
                    // show the text correctly. The vendor notes also say text containing tabs or
                    // newlines may be rejected as unsupported characters, so callers should pass a
                    // single plain line. The DLL reads a 0-terminated string.
                    byte[] content = Encoding.Default.GetBytes(text + "\0");
                    // The port name is built as lower-case "com" followed by the number and encoded
                    // the same way as the text. For example, com 12 gives the bytes of "com12".
                    byte[] comName = Encoding.Default.GetBytes("com" + com + "\0");//指定串口
                    // Area 1, colour 0 and move effect 0 are fixed here, and the baud rate is fixed at
                    // 9600. A sign configured for a different speed or area will not receive the text
                    // through this method. A result other than 1 (success) is thrown, so driver-side
                    // failures such as a closed port reach the caller.
                    int result = QSLED_S.CommuDll_SendCharcodeDataCom(InstanceID, 1, 0, 0, content, comName, 9600, address);
                    if (result != 1)
                    {
                        throw new LEDException("CommuDll_SendCharcodeDataCom：" + result, null);
                    }
                }
                finally
                {
                    // The instance is released after a failed send too. Each call to SendText
                    // creates and deletes exactly one instance.
                    QSLED_S.CommuDll_DelInstance(InstanceID);//删除实例
                }
            }
            catch (Exception ee)
            {
                // The full exception, including its stack trace, is logged here before it is
                // wrapped. This makes the original failure visible even if the caller only reads
                // the outer message.
                logger.Error(ee);
                // The original message is kept and the original exception becomes the inner
                // exception. Callers that catch a general Exception still get the driver error
                // text in Message and the original cause in InnerException.
                throw new Exception(ee.Message, ee);
            }
            // Reached only when the driver reported the text as sent.
            return 0;
        }
    }
}
