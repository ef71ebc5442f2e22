/*
 * Drives an IDRA16D reader through SynIDCardAPI.dll, whose calls report success as 0. Test locates
 * the reader with Syn_FindReader and checks that its port can be opened and closed again. Read
 * first sets the photo options and the output formats for sex, nation, birth date and validity
 * dates. It then opens the port, sets the RF byte size, finds and selects the card, and reads the
 * text into the IDCardData struct. Finally it copies the struct onto a new IDCard, closing the
 * port in a finally block.
 */
using log4net;
using QueuingSystemSDK;
using System;
using System.Runtime.InteropServices;

namespace TicketClient.Driver
{
    /// <summary>
    /// Test and Read call only Syn_FindReader, Syn_OpenPort, Syn_ClosePort, the Syn_Set format and
    /// photo functions, Syn_SetMaxRFByte, Syn_StartFindIDCard, Syn_SelectIDCard and Syn_ReadMsg.
    /// Every call in Read passes 0 as the iIfOpen argument.
    /// </summary>
    public class IDCardDriver_IDRA16D : IDCardDriver
    {
        //提供设备端口波特率的特征
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_GetCOMBaud(int iPort, ref uint puiBaudRate);

        //设置设备端口的波特率
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetCOMBaud(int iPort, uint uiCurrBaud, uint uiSetBaud);

        //打开通讯口
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_OpenPort(int iPort);

        //关闭通讯口
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ClosePort(int iPort);

        //设置读卡器中射频模块的通讯字节的大小
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetMaxRFByte(int iPort, byte ucByte, int iIfOpen);

        //对SAM进行下电上电操作，响应信息通过pr+iPort设定的SAM号返回
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ResetSAM(int iPort, int iIfOpen);

        //获取SAM的状态
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_GetSAMStatus(int iPort, int iIfOpen);

        //获取SAM号（需要调用Syn_ResetSAM进行上电）
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_GetSAMID(int iPort, ref byte pucSAMID, int iIfOpen);

        //获取SAM号的字符串形式
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_GetSAMIDToStr(int iPort, ref byte pcSAMID, int iIfOpen);

        //搜索射频范围内的身份证
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_StartFindIDCard(int iPort, ref byte pucIIN, int iIfOpen);

        //选定射频范围内的身份证
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SelectIDCard(int iPort, ref byte pucSN, int iIfOpen);

        //获取居民身份证中存储的有关人员的信息
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadBaseMsg(int iPort, ref byte pucCHMsg, ref uint puiCHMsgLen, ref byte pucPHMsg, ref uint puiPHMsgLen, int iIfOpen);

        //读取身份信息
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadBaseMsgToFile(int iPort, ref byte pcCHMsgFileName, ref uint puiCHMsgFileLen, ref byte pcPHMsgFileName, ref uint puiPHMsgFileLen, int iIfOpen);

        //获取居民身份证中存储的有关人员的信息和指纹特征信息
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadBaseFPMsg(int iPort, ref byte pucCHMsg, ref uint puiCHMsgLen, ref byte pucPHMsg, ref uint puiPHMsgLen, ref byte pucFPMsg, ref uint puiFPMsgLen, int iIfOpen);

        //读取身份证信息和指纹信息
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadBaseFPMsgToFile(int iPort, ref byte pcCHMsgFileName, ref uint puiCHMsgFileLen, ref byte pcPHMsgFileName, ref uint puiPHMsgFileLen, ref byte pcFPMsgFileName, ref uint puiFPMsgFileLen, int iIfOpen);

        //读取外国人永久居留身份证中的基本信息
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadNewAppMsg(int iPort, ref byte pucAppMsg, ref uint puiAppMsgLen, int iIfOpen);

        //获取照片数据
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_GetBmp(int iPort, ref byte Wlt_File);

        //读取身份证的文本信息。
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadMsg(int iPortID, int iIfOpen, ref IDCardData pIDCardData);

        //读取指纹信息并存储为指纹照片
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_ReadFPMsg(int iPortID, int iIfOpen, ref IDCardData pIDCardData, ref byte cFPhotoname);

        //找到身份证设备
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_FindReader();

        //找到USB身份证识读设备
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_FindUSBReader();

        //设置相片的存储路径
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetPhotoPath(int iOption, ref byte cPhotoPath);

        //确定所保存相片的格式
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetPhotoType(int iType);

        //设置采用相片的文件名
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetPhotoName(int iType);

        //确定所输出性别的格式
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetSexType(int iType);

        //确定所输出民族的格式(true:汉字)
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetNationType(int iType);

        //确定生日的格式
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetBornType(int iType);

        //签发日期的格式
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetUserLifeBType(int iType);

        //确定失效日期格式
        [DllImport(@"Lib\IDRA16D\SynIDCardAPI.dll", CharSet = CharSet.Ansi)]
        private static extern int Syn_SetUserLifeEType(int iType, int iOption);
        


        /// <summary>
        /// Must match the DLL's native record byte for byte. Pack = 1 removes padding, the field
        /// order is the native order, and each ByValTStr field is a fixed inline array of SizeConst
        /// characters. Together they total 32+6+20+18+72+38+32+18+18+38+255 = 547. With the
        /// struct's default ANSI marshaling each character is one byte, so changing any size or the
        /// order shifts every later field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct IDCardData
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Name;		//姓名

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string Sex;		//性别 1|男，2|女

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string Nation;	//民族，1|汉

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string Born;		//生日  yyyymmdd

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 72)]
            public string Address;	//住址

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
            public string IDCardNo;	//身份证号

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string GrantDept;//发证机关

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string UserLifeBegin;//有效开始日期

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string UserLifeEnd;//有效截止日期

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
            public string reserved;	//保留字段

            /// <summary>
            /// Read passes this field, as filled by Syn_ReadMsg, to setHead.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string PhotoFileName;//相片名
        };

        public IDCardDriver_IDRA16D()
        {
            this.DriverName = "IDRA16D";
        }

        /// <summary>
        /// Returns true only when the port reported by Syn_FindReader opens; any exception, such as
        /// a missing DLL, yields false.
        /// </summary>
        public override bool Test()
        {
            bool result = false;
            try
            {
                // Syn_FindReader's result is passed straight in as the port; this API reports
                // success as 0, unlike the other drivers, which use 1. The probe closes the port
                // again so that Read can open it.
                int port = Syn_FindReader();
                if (Syn_OpenPort(port) == 0)
                {
                    Syn_ClosePort(port);
                    result = true;
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// 读身份证
        /// </summary>
        /// <returns></returns>
        public override IDCard Read()
        {
            // _Card starts as an empty IDCard rather than null. If Syn_SetMaxRFByte does not
            // return 0, the read steps are skipped and this empty card is returned without an
            // exception.
            IDCard _Card = new IDCard();

            IDCardData _SyncIDCardData = new IDCardData();

            int m_iPortID = 0;
        
        
            byte[] picFilePath = new byte[255];
            byte[] m_IIN = new byte[4];
            // The find and select calls write into these fixed-size buffers, which are passed as a
            // reference to their first element.
            byte[] m_IDCardSNO = new byte[8];

            // The port from Syn_FindReader is used unchecked for every call below. The format
            // settings run before the port is opened and take no port.
            m_iPortID = Syn_FindReader();
            Syn_SetPhotoPath(1, ref picFilePath[0]);

            Syn_SetPhotoType(0);	//0|用身份证号.bmp为照片文件名，1用姓名.bmp为照片文件名
            Syn_SetPhotoName(0);
            Syn_SetSexType(1);	//1=中文；0=数值
            Syn_SetNationType(1);//1=中文；0=数值
            Syn_SetBornType(0);	//0=YYYYMMDD，1=YYYY年MM月DD日
            Syn_SetUserLifeBType(0);//签发日期格式，0=YYYYMMDD，1=YYYY.MM.DD
            Syn_SetUserLifeEType(0, 0);//失效日期类型，1|返回长期，0|返回真实失效时间
            // A failed open throws IdCardException in the else branch, so no close is attempted
            // for a port that never opened.
            if ((Syn_OpenPort(m_iPortID) == 0))
            {
                // The port is closed on every way out, a failed read or setting included.
                try
                {
                    // Reading goes ahead only when setting the RF byte size returns 0.
                    if ((Syn_SetMaxRFByte(m_iPortID, 80, 0) == 0))
                    {
                        // The results of finding and selecting the card are not checked;
                        // Syn_ReadMsg returning 0 is the only test that a card was read.
                        Syn_StartFindIDCard(m_iPortID, ref m_IIN[0], 0);
                        Syn_SelectIDCard(m_iPortID, ref m_IDCardSNO[0], 0);

                        if ((Syn_ReadMsg(m_iPortID, 0, ref _SyncIDCardData) == 0))
                        {
                            // Name is trimmed and a null becomes empty; every other field is
                            // copied exactly as the marshaler produced it, untrimmed.
                            _Card.Name = string.IsNullOrEmpty(_SyncIDCardData.Name) ? string.Empty : _SyncIDCardData.Name.Trim();
                            _Card.Gender = _SyncIDCardData.Sex;
                            _Card.Nation = _SyncIDCardData.Nation;
                            _Card.BirthDay = _SyncIDCardData.Born;
                            _Card.Address = _SyncIDCardData.Address;
                            _Card.Code = _SyncIDCardData.IDCardNo;
                            _Card.Agency = _SyncIDCardData.GrantDept;
                            _Card.ExpireStart = _SyncIDCardData.UserLifeBegin;
                            _Card.ExpireEnd = _SyncIDCardData.UserLifeEnd;

                            _Card.setHead(_SyncIDCardData.PhotoFileName);
                        }
                        else
                        {
                            // Thrown inside the try, so the finally still closes the port; it is
                            // already an IdCardException and is not rewrapped.
                            throw new IdCardException("身份证信息读取失败");
                        }
                    }
                }
                finally
                {
                    // Errors from closing are discarded, so they cannot replace an exception that
                    // is already leaving the try block.
                    try
                    {
                        Syn_ClosePort(m_iPortID);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            } else
            {
                throw new IdCardException("打开端口失败");
            }

            return _Card;
        }
    }
}
