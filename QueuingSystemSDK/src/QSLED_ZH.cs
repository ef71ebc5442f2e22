using log4net;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QueuingSystemSDK
{
    /// <summary>
    /// LED External SDK
    /// </summary>
    public class QSLED_ZH
    {
        /// <summary>
        /// One logger for the class; errors are logged here before being rethrown to the caller.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(QSLED_ZH));
        /// <summary>
        /// Get the latest error code when an API function fails in this thread(Actually Instance).
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 CommuDll_GetLastError(UInt32 InstanceID);

        /// <summary>
        /// You don't need to do this if you don't have multi-threading code in your application .
        /// </summary>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CommuDll_InitDll();

        /// <summary>
        /// Create an instance of CommuDll. Instance stores communication info of a controller. 
        /// Return an unique id which is used to identify this instance in following functions.
        /// </summary>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 CommuDll_NewInstance();

        /// <summary>
        /// Destroy an instance of CommuDll. To release a sending engine instance physically.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_DelInstance(UInt32 InstanceID);

        /// <summary>
        /// Set controller’s IP as string.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="strIP"></param>
        /// <param name="eControllertype"></param>0-anybit,2-qs,3-qshd
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_SetCommunicateInfoA(UInt32 InstanceID,byte[] strIP,int eControllertype);

        /// <summary>
        /// Set controller’s IP as 4 byte address.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="dwIP"></param>
        /// <param name="eControllertype"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_SetCommunicateInfoDW(UInt32 InstanceID, UInt32 dwIP, int eControllertype);

        /// <summary>
        /// Add a program: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>Replace if existed
        /// <param name="pid"></param>
        /// <param name="uWidth"></param>
        /// <param name="uHeight"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddProgram_Simple(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 uWidth, UInt32 uHeight);

        /// <summary>
        /// Add a new area: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="areatype"></param>0-general,1-slideshow,2-spin
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddArea_Simple(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, Int32 x, Int32 y, Int32 w, Int32 h, Int32 areatype);
        /// <summary>
        /// Add a new area: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="areatype"></param>0-general,1-slideshow,2-spin
        /// <param name="bFront"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddArea_SimpleEx(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, Int32 x, Int32 y, Int32 w, Int32 h, Int32 areatype, Int32 bFront);
        /// <summary>
        /// Add a rtf content: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="cid"></param>
        /// <param name="filename"></param>
        /// <param name="effectin"></param>
        /// <param name="speedin"></param>
        /// <param name="remain"></param>
        /// <param name="VertAligMode"></param>
        /// <param name="bUnicode"></param>
        /// <param name="fontsize"></param>
        /// <param name="textcolor"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddContent_Rtf_Simple(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, UInt32 cid, byte[] filename, Int32 effectin, Int32 speedin, Int32 remain, Int32 VertAligMode, Int32 bUnicode, Int32 fontsize, UInt32 textcolor);
        /// <summary>
        ///  Add plain text: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="cid"></param>
        /// <param name="pFontName"></param>
        /// <param name="FontPound"></param>
        /// <param name="bBold"></param>
        /// <param name="bItalic"></param>
        /// <param name="bUnderLine"></param>
        /// <param name="TextColor"></param>
        /// <param name="pTextContent"></param>
        /// <param name="HAlignment"></param>
        /// <param name="effectin"></param>
        /// <param name="speedin"></param>
        /// <param name="remain"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddContent_String_Simple(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, UInt32 cid, byte[] pFontName, Int32 FontPound, Int32 bBold, Int32 bItalic, Int32 bUnderLine, UInt32 TextColor, byte[] pTextContent, Int32 HAlignment,Int32 effectin, Int32 speedin, Int32 remain);
        /// <summary>
        /// Add a picture: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="cid"></param>
        /// <param name="filename"></param>
        /// <param name="effectin"></param>
        /// <param name="speedin"></param>
        /// <param name="remain"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddContent_Picture_Simple(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, UInt32 cid, byte[] filename, Int32 effectin, Int32 speedin, Int32 remain);
        /// <summary>
        /// Add a plain source data: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="cid"></param>
        /// <param name="TextColor"></param>
        /// <param name="fontsize"></param>
        /// <param name="TextContent"></param>
        /// <param name="TextLen"></param>
        /// <param name="effectin"></param>
        /// <param name="speedin"></param>
        /// <param name="remain"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddContent_Charcode_Simple(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, UInt32 cid, UInt32 TextColor, Int32 fontsize, byte[] TextContent, Int32 TextLen, Int32 effectin, Int32 speedin, Int32 remain);

        /// <summary>
        /// Add countdown: client-end code.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="bReplaceIfExist"></param>
        /// <param name="pid"></param>
        /// <param name="aid"></param>
        /// <param name="cid"></param>
        /// <param name="FontName"></param>
        /// <param name="FontPound"></param>
        /// <param name="bBold"></param>
        /// <param name="bItalic"></param>
        /// <param name="bUnderLine"></param>
        /// <param name="TextColor"></param>
        /// <param name="TextContent"></param>
        /// <param name="HAlignment"></param>
        /// <param name="StopAfterTargetTime"></param>
        /// <param name="TargetYear"></param>
        /// <param name="TargetMonth"></param>
        /// <param name="TargetDay"></param>
        /// <param name="TargetHour"></param>
        /// <param name="TargetMinute"></param>
        /// <param name="TargetSecond"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_AddContent_TickCount_SimpleEx(UInt32 InstanceID, Int32 bReplaceIfExist, UInt32 pid, UInt32 aid, UInt32 cid, byte[] FontName, Int32 FontPound, Int32 bBold, Int32 bItalic, Int32 bUnderLine, UInt32 TextColor, byte[] TextContent, Int32 HAlignment, Int32 StopAfterTargetTime, Int32 TargetYear, Int32 TargetMonth, Int32 TargetDay, Int32 TargetHour, Int32 TargetMinute, Int32 TargetSecond);

        /// <summary>
        /// Send programs to the hard- ware controller.Please make sure you have added programs to this instance correctly before calling this function.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="ScrW"></param>
        /// <param name="ScrH"></param>
        /// <param name="ColorMode"></param>0-Green,1-Yellow,2-Red,3-Flull Color，5-monochrome,7-monochrome ExtremeBrightness
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_SendProgramEx_Simple(UInt32 InstanceID, Int32 ScrW, Int32 ScrH, Int32 ColorMode);

        /// <summary>
        /// Send programs to the hard- ware controller in comname(e.g.COM1),baudrate and screenid.Please make sure you have added programs to this instance correctly before calling this function.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="ScrW"></param>
        /// <param name="ScrH"></param>
        /// <param name="ColorMode"></param>
        /// <param name="strComName"></param>
        /// <param name="baudrate"></param>
        /// <param name="Screenid"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_SendProgramCom_Simple(UInt32 InstanceID, Int32 ScrW, Int32 ScrH, Int32 ColorMode, byte[] strComName, Int32 baudrate, Int32 Screenid);

        /// <summary>
        /// Send plain source data.Please use CommuDll_SetCommunicateInfo before call this function.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="Aid"></param>
        /// <param name="colorid"></param>0-red,1-green,2-golden,3-various colors
        /// <param name="moveid"></param>0-fixed,1-left,2-up,3-flash
        /// <param name="szData"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_SendCharcodeData(UInt32 InstanceID, Int32 Aid, Int32 colorid, Int32 moveid, byte[] szData);
        /// <summary>
        /// Send plain source data with comname(e.g.COM1),baudrate and screenid(0 stands for broadcasting).Please use CommuDll_SetCommunicateInfo before call this function.
        /// </summary>
        /// <param name="InstanceID"></param>
        /// <param name="Aid"></param>
        /// <param name="colorid"></param>0-red,1-green,2-golden,3-various colors
        /// <param name="moveid"></param>0-fixed,1-left,2-up,3-flash
        /// <param name="szData"></param>
        /// <param name="strComName"></param>
        /// <param name="baudrate"></param>
        /// <param name="Screenid"></param>
        /// <returns></returns>
        [DllImport("Lib\\QSLED\\CommuDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CommuDll_SendCharcodeDataCom(UInt32 InstanceID, Int32 Aid, Int32 colorid, Int32 moveid, byte[] szData, byte[] strComName, Int32 baudrate, Int32 Screenid);

        /// <summary>
        /// The static constructor runs once per AppDomain, before the first use of any member of
        /// this class. Initialisation therefore always precedes the first native call made through
        /// SendText. QSLED has its own static constructor that calls the same entry point of the
        /// same DLL, so using both classes calls CommuDll_InitDll twice.
        /// </summary>
        static QSLED_ZH()
        {
            // Initialises the library for use from more than one thread. Screens are sent to from
            // callers that may be on different threads.
            CommuDll_InitDll();    //You don't need to do this if you don't have multi-threading code in your application .
        }


        /// <summary>
        /// 通过串口方式发送文本文件
        /// </summary>
        /// <param name="com">串口号</param>
        /// <param name="address">LED数码管地址</param>
        /// <param name="text">要显示的文本内容，注意为了显示数条文字之间的间隙请以空格填充</param>
        /// <returns></returns>
        public static int SendText(int com, int address, string text)
        {
            // Any exception is logged and rethrown; a send the board reports as failed is thrown
            // too, so a return of 0 means the text was sent.
            try
            {
                // Each call gets its own instance, and the instance is deleted at the end, so no
                // state is kept between sends.
                UInt32 InstanceID = CommuDll_NewInstance();
                try
                {
                    // Encoding.Default is the system ANSI code page on .NET Framework. The bytes the
                    // board receives therefore depend on the machine's regional settings. Characters
                    // outside that code page are replaced during encoding. The DLL reads a 0-terminated
                    // string.
                    byte[] data = Encoding.Default.GetBytes(text + "\0");

                    // The port name is built from the number, for example com = 3 gives the bytes of
                    // "com3".
                    byte[] comName = Encoding.Default.GetBytes("com" + com.ToString() + "\0");
                    // Area 0, colour 0 and movement 0 are passed, which by the declaration notes mean
                    // red and fixed. The baud rate is fixed at 9600. `address` is passed as the screen
                    // id, and per the declaration notes 0 broadcasts to every screen on the port. The
                    // DLL answers 1 for success and 0 for failure (QSLED_S's notes).
                    int result = CommuDll_SendCharcodeDataCom(InstanceID, 0, 0, 0, data, comName, 9600, address);
                    if (result != 1)
                    {
                        throw new LEDException("CommuDll_SendCharcodeDataCom：" + result, null);
                    }
                }
                finally
                {
                    // Releases the instance created above, after a failed send too.
                    CommuDll_DelInstance(InstanceID);
                }
            }
            catch (Exception ex)
            {
                // The full exception, including its stack, is logged before it is rethrown.
                logger.Error(ex);

                // The rethrow is a plain Exception with the original kept as InnerException.
                // Callers catching a specific type need to inspect the inner exception.
                throw new Exception(ex.Message, ex);
            }
            // Always 0 on return; failures surface only as exceptions.
            return 0;
        }
    }
}
