/*
 * Finds an ID card reader driver on first use and caches it in a static field that every Read call
 * shares. Read probes the drivers through TryConnectDriver, hands the read to the cached driver
 * and writes the outcome to the console. An IdCardException starts a fresh probe. GetPicture
 * separately turns a bitmap into JPEG Base64 text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using log4net;
using QueuingSystemSDK;

namespace TicketClient.Driver
{
    public class IDCardHelper
    {
        private static ILog logger = LogManager.GetLogger(typeof(IDCardHelper));

        /// <summary>
        /// 检测可激活的驱动程序：能成功初始化读卡设备并能进行激活操作的驱动程序，
        /// </summary>
        private static void TryConnectDriver()
        {
            // The first non-null driver whose Test succeeds wins, so the order from GetAllDrivers
            // sets the priority.
            foreach (IDCardDriver driver in IDCardDriver.GetAllDrivers())
            {
                if(driver != null && driver.Test())
                {
                    _IDCardDriver = driver;
                    break;
                }
            }

            if(_IDCardDriver != null)
            {
                logger.Info("Hint ID Card Driver: " + _IDCardDriver.DriverName);
            }
        }

        /// <summary>
        /// Stays null until some driver passes Test, so Read probes again on each call until one
        /// does.
        /// </summary>
        private static IDCardDriver _IDCardDriver = null;

        /// <summary>
        /// Lets an access violation raised inside a native reader DLL reach the catch blocks
        /// instead of terminating the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        public static IDCard Read()
        {
            IDCard _Card = null;

            try
            {
                if(_IDCardDriver == null)
                {
                    TryConnectDriver();
                }

                if(_IDCardDriver != null)
                {
                    _Card = _IDCardDriver.Read();

                    // A null card or one whose IsEmpty is true counts as no card. Either way it is
                    // still returned as is.
                    if (_Card == null || _Card.IsEmpty())
                    {
                        System.Console.WriteLine(">>使用驱动：" + _IDCardDriver.DriverName + ",未检测到卡");
                    }
                    else
                    {
                        System.Console.WriteLine("!!使用驱动：" + _IDCardDriver.DriverName + ",姓名：" + _Card.Name);
                    }
                }
                
            } catch(IdCardException)
            {
                // Probes again but keeps the current driver if none passes Test. _Card stays null
                // for this call.
                TryConnectDriver();
            } catch(Exception)
            {
                
            }

            // Null on any failure, so callers must handle a missing card.
            return _Card;
        }

        /// <summary>
        /// Encodes the bitmap as JPEG Base64; returns an empty string for a null bitmap or on any
        /// error.
        /// </summary>
        public static string GetPicture(Bitmap pic)
        {
            string result = string.Empty;

            try
            {
                if(pic != null)
                {
                    MemoryStream stream = new MemoryStream();
                    pic.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                    byte[] picByteArr = new byte[stream.Length];
                    // Save leaves the stream at its end, so it is rewound before the bytes are
                    // copied out.
                    stream.Position = 0;
                    stream.Read(picByteArr, 0, (int)stream.Length);
                    stream.Close();

                    result = Convert.ToBase64String(picByteArr);
                }
            } catch(Exception)
            {
                
            }

            return result;
        }
    }
}
