/*
 * Drives a CVR100 ID card reader through the native Termb.dll API. Test finds a communication port
 * that opens and stores it in the port field, and Read later reopens that port, authenticates,
 * reads the card and builds a QueuingSystemSDK.IDCard. Read calls GetCardInfo only after
 * CVR_Authenticate and CVR_Read_FPContent have both returned 1; GetCardInfo then copies the photo
 * and the text fields out of the DLL. Exceptions raised inside Read reach the caller wrapped in
 * IdCardException.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using QueuingSystemSDK;

namespace TicketClient.Driver
{
    public class IDCardDriver_CVR100 : IDCardDriver
    {
        /// <summary>
        /// Every import loads Termb.dll from the relative Lib\CVR100 path. Imports that give no
        /// CallingConvention use the platform default, which on Windows is StdCall, the same as
        /// those that state it. Each field getter takes a reference to the first byte of a caller
        /// buffer plus a length by reference, so managed arrays are passed as ref array[0].
        /// </summary>
        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_InitComm(int Port);

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_Authenticate();

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_Read_Content(int Active);

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_Read_FPContent();

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_FindCard();

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_SelectCard();

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int CVR_CloseComm();

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int GetCertType(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int GetPeopleName(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int GetPeopleChineseName(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int GetPeopleNation(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll")]
        public static extern int GetNationCode(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleBirthday(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleAddress(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleIDCode(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetDepartment(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetStartDate(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetEndDate(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPeopleSex(ref byte strTmp, ref int strLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CVR_GetSAMID(ref byte strTmp);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetBMPData(ref byte btBmp, ref int nLen);

        [DllImport(@"Lib\CVR100\Termb.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetJpgData(ref byte btBmp, ref int nLen);

        /// <summary>
        /// Port that Read opens. It starts at 1001 and is replaced by the first port that Test
        /// manages to open.
        /// </summary>
        private int port = 1001;

        public IDCardDriver_CVR100()
        {
            DriverName = "CVR100";
        }

        /// <summary>
        /// Probes ports 1001 through 1016 in order and stops at the first one where CVR_InitComm
        /// returns 1; the port is left open and recorded for Read.
        /// </summary>
        public override bool Test()
        {
            bool result = false;
            for (int i = 1001; i <= 1016; i++)
            {
                try
                {
                    if (CVR_InitComm(i) == 1)
                    {
                        port = i;
                        result = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A port whose call throws, for example because the DLL cannot be loaded, is
                    // written to the console, and probing moves on to the next port.
                    System.Console.WriteLine(ex.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes the whole fixed-size buffer as GB2312, then drops every NUL and trims
        /// whitespace. A 128-byte buffer holding a short name followed by zero bytes therefore
        /// yields just the name. The length the DLL reported back is not used here.
        /// </summary>
        private string ByteToString(byte[] value)
        {
            return Encoding.GetEncoding("GB2312").GetString(value).Replace("\0", "").Trim();
        }

        /// <summary>
        /// Copies the photo and each text field from Termb.dll into fixed buffers and maps them
        /// onto a new IDCard. Any exception is caught here, and whatever IDCard _Card refers to at
        /// that moment is returned, so Read never sees a failure from this method.
        /// </summary>
        private QueuingSystemSDK.IDCard GetCardInfo()
        {
            QueuingSystemSDK.IDCard _Card = new QueuingSystemSDK.IDCard();
            try
            {
                // bufSize goes in as the buffer capacity and, being passed by ref, afterwards
                // holds whatever value the call leaves there; the loop below copies exactly that
                // many bytes into the stream.
                byte[] halfBmpInfo = new byte[40960];
                int bufSize = 40960;

                GetBMPData(ref halfBmpInfo[0], ref bufSize);
                MemoryStream msPhotoBmp = new MemoryStream();

                for (int i = 0; i < bufSize; i++)
                {
                    msPhotoBmp.WriteByte(halfBmpInfo[i]);
                }

                // Image.FromStream reads the stream from its current position, so it is rewound
                // after the WriteByte loop.
                msPhotoBmp.Position = 0;
                System.Drawing.Image imgPhoto = System.Drawing.Image.FromStream(msPhotoBmp);
                byte[] name = new byte[128];
                // bufSize is reset to 128 before each field call because the previous call may
                // have changed it through the ref parameter.
                bufSize = 128;
                GetPeopleName(ref name[0], ref bufSize);

                byte[] chineseName = new byte[128];
                bufSize = 128;
                GetPeopleChineseName(ref chineseName[0], ref bufSize);

                byte[] idCode = new byte[128];
                bufSize = 128;
                GetPeopleIDCode(ref idCode[0], ref bufSize);

                byte[] nation = new byte[128];
                bufSize = 128;
                GetPeopleNation(ref nation[0], ref bufSize);

                byte[] nationCode = new byte[128];
                bufSize = 128;
                GetNationCode(ref nationCode[0], ref bufSize);

                byte[] startDate = new byte[128];
                bufSize = 128;
                GetStartDate(ref startDate[0], ref bufSize);

                byte[] birthday = new byte[128];
                bufSize = 128;
                GetPeopleBirthday(ref birthday[0], ref bufSize);

                byte[] address = new byte[128];
                bufSize = 128;
                GetPeopleAddress(ref address[0], ref bufSize);

                byte[] endDate = new byte[128];
                bufSize = 128;
                GetEndDate(ref endDate[0], ref bufSize);

                byte[] department = new byte[128];
                bufSize = 128;
                GetDepartment(ref department[0], ref bufSize);

                byte[] sex = new byte[128];
                bufSize = 128;
                GetPeopleSex(ref sex[0], ref bufSize);

                byte[] samId = new byte[128];
                // CVR_GetSAMID takes no length, so samId must be large enough for whatever the DLL
                // writes.
                CVR_GetSAMID(ref samId[0]);

                bool isCN = true;
                byte[] _cardType = new byte[32];
                bufSize = 32;
                GetCertType(ref _cardType[0], ref bufSize);
                if (Encoding.ASCII.GetString(_cardType).IndexOf("I") != -1)
                {
                    isCN = false;
                }


                // A fresh IDCard replaces the one made at the top, so its fields are only set
                // after every DLL call above has completed.
                _Card = new QueuingSystemSDK.IDCard();

                if (!isCN)
                {
                    _Card.CNName =  ByteToString(chineseName);
                }
                _Card.Name = ByteToString(name);
                _Card.Gender = ByteToString(sex);
                _Card.Nation = ByteToString(nation);
                _Card.NationCode = ByteToString(nationCode);
                _Card.BirthDay = ByteToString(birthday);
                _Card.Code = ByteToString(idCode);
                _Card.Address = ByteToString(address);
                _Card.Agency = ByteToString(department);
                _Card.ExpireStart = ByteToString(startDate);
                _Card.ExpireEnd = ByteToString(endDate);
                _Card.SAMID = ByteToString(samId);
                // Copying into a new Bitmap gives Head an image of its own, since an Image from
                // Image.FromStream depends on its source stream staying open.
                _Card.Head = new System.Drawing.Bitmap(imgPhoto);
            }
            catch (Exception)
            {
                
            }
            return _Card;
        }

        /// <summary>
        /// Opens the port Test found (1001 before any Test); if authentication does not return 1,
        /// the result is null with no exception.
        /// </summary>
        public override QueuingSystemSDK.IDCard Read()
        {
            IDCard _Card = null;
            try
            {
                // Read opens the port itself instead of relying on Test having left it open. A
                // result other than 1 throws, and the catch below rewraps it as IdCardException
                // with the same message.
                int init_comm = CVR_InitComm(port);
                if (init_comm != 1)
                {
                    throw new Exception("身份证读卡设备未连接。");
                }

                int authenticateOpen = CVR_Authenticate();

                if (authenticateOpen == 1)
                {
                    // The content read must return 1 before any field is fetched; otherwise Read
                    // fails with an exception rather than returning null.
                    int res = CVR_Read_FPContent();
                    if (res != 1)
                    {
                        throw new Exception("没有识别到身份证。");
                    }
                    _Card = GetCardInfo();

                    if (!string.IsNullOrEmpty(_Card.Name))
                    {
                        _Card.Name = _Card.Name.Trim();
                    }

                    CVR_CloseComm();
                }
            }
            catch (Exception ex)
            {
                // Every exception, including ones from the DLL imports, is printed to the console
                // and rethrown as IdCardException, with the original kept as the inner exception.
                System.Console.WriteLine(ex.Message);
                throw new IdCardException(ex.Message, ex);
            }
            finally
            {
                // Runs on every path out of Read: a successful read, a null result or an
                // exception.
                CVR_CloseComm();
            }

            return _Card;
        }
    }
}
