/*
 * Drives an IDR210 reader through Sdtapi.dll, always on port 1001. Test only checks that the port
 * opens. Read opens it, authenticates, reads the base text fields into StringBuilder buffers and
 * builds an IDCard from them. Read returns null when authentication does not return 1, and any
 * failure is logged and reaches the caller as IdCardException.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using QueuingSystemSDK;

namespace TicketClient.Driver
{
    public class IDCardDriver_IDR210 : IDCardDriver
    {
        /// <summary>
        /// Shared logger that Read uses to record the failing connect result and every exception
        /// before it is rewrapped.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(IDCardDriver_IDR210));

        [DllImport(@"Lib\IDR210\Sdtapi.dll")]
        static extern int InitComm(int iPort);

        [DllImport(@"Lib\IDR210\Sdtapi.dll")]
        private static extern int Authenticate();

        [DllImport(@"Lib\IDR210\Sdtapi.dll")]
        private static extern int ReadBaseInfos(StringBuilder Name, StringBuilder Gender, StringBuilder Folk, StringBuilder BirthDay,
            StringBuilder Code, StringBuilder Address, StringBuilder Agency, StringBuilder ExpireStart, StringBuilder ExpireEnd);

        [DllImport(@"Lib\IDR210\Sdtapi.dll")]
        private static extern int CloseComm();

        [DllImport(@"Lib\IDR210\Sdtapi.dll")]
        private static extern int ReadBaseMsg(byte[] pMsg, ref int len);

        [DllImport(@"Lib\IDR210\Sdtapi.dll")]
        private static extern int ReadBaseMsgW(byte[] pMsg, ref int len);

        public IDCardDriver_IDR210()
        {
            this.DriverName = "IDR210";
        }

        /// <summary>
        /// 三代身份证的连接端口为1001
        /// </summary>
        /// <returns></returns>
        public override bool Test()
        {
            bool result = false;
            try
            {
                // Test does not close the port; Read calls InitComm(1001) again on its own.
                if (InitComm(1001) == 1)
                {
                    result = true;
                }
            }
            catch(Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// 读身份证
        /// 当返回的异常是“身份证”读卡设备未连接这种明确的异常，说明该驱动不适用，可以尝试其他驱动进行连接
        /// 否则其他驱动可能会更改其他的系统环境状态，没办法回到初始状态
        /// </summary>
        /// <returns></returns>
        public override IDCard Read()
        {
            IDCard _IDCard = null;
            // Each StringBuilder's capacity sets the size of the buffer that ReadBaseInfos writes
            // that field into, so the capacities must stay large enough for what the DLL writes.
            StringBuilder Name = new StringBuilder(31);
            StringBuilder Gender = new StringBuilder(3);
            StringBuilder Folk = new StringBuilder(10);
            StringBuilder BirthDay = new StringBuilder(9);
            StringBuilder Code = new StringBuilder(19);
            StringBuilder Address = new StringBuilder(71);
            StringBuilder Agency = new StringBuilder(31);
            StringBuilder ExpireStart = new StringBuilder(9);
            StringBuilder ExpireEnd = new StringBuilder(9);

            try {
                // The result is named port but is only compared with 1. Any other value is logged
                // together with its number and then thrown.
                int port = InitComm(1001);
                if (port != 1)
                {
                    logger.Error("身份证设备连接失败：" + port.ToString());
                    throw new Exception("身份证读卡设备未连接。");
                }
                if (Authenticate() == 1)
                {
                    int res = ReadBaseInfos(Name, Gender, Folk, BirthDay, Code, Address, Agency, ExpireStart, ExpireEnd);
                    if (res != 1)
                    {
                        string msg = "没有识别到身份证。";
                        // Result codes -4 and 4 add a specific note to the message; any other
                        // failing code keeps just the base text.
                        switch (res)
                        {
                            case -4:
                                msg += "缺少dewlt.dll、savephoto.dll等DLL";
                                break;
                            case 4:
                                msg += "目录不存在";
                                break;
                        }

                        throw new Exception(msg);
                    }

                    _IDCard = new IDCard(Name, Gender, Folk, BirthDay, Code, Address, Agency, ExpireStart, ExpireEnd);
                    // The photo is loaded by passing the fixed relative file name photo.bmp to
                    // setHead, not from any value returned by the read call.
                    _IDCard.setHead("photo.bmp");

                    if (!string.IsNullOrEmpty(_IDCard.Name))
                    {
                        _IDCard.Name = _IDCard.Name.Trim();
                    }
                }
            } catch (Exception ex)
            {
                logger.Error(ex);
                throw new IdCardException(ex.Message, ex);
            }
            finally
            {
                // CloseComm runs on every exit, including when authentication fails and null is
                // returned.
                CloseComm();
            }

            return _IDCard;
        }
    }
}
