using System;
using System.Runtime.InteropServices;

namespace QueuingSystemSDK
{
    /// <summary>
    /// LED External SDK
    /// </summary>
    public class PDC2
    {
        /// <summary>
        /// Open the communication port of the card controller
        /// </summary>
        /// <param name="nComPort"></param>
        /// <param name="nBaudrate"></param>
        /// <returns></returns>
        [DllImport("Lib\\PDC2\\PD101Ctrl_RZC2.dll", EntryPoint = "pd101a_rzc2_OpenEx", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int pd_OpenEx(int nComPort, int nBaudrate);

        /// <summary>
        /// Close the card operation information
        /// </summary>
        [DllImport("Lib\\PDC2\\PD101Ctrl_RZC2.dll", EntryPoint = "pd101a_rzc2_Close", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void pd_Close();

        /// <summary>
        /// LED display with independent color data, can change the display text color
        /// </summary>
        /// <param name="nCardId"></param>
        /// <param name="szText"></param>
        [DllImport("Lib\\PDC2\\PD101Ctrl_RZC2.dll", EntryPoint = "pd101a_rzc2_SendText", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void pd_SendTextWithColorInfo(int nCardId, char[] szText);

        /// <summary>
        /// LED display the specified color data, the displayed text color is fixed
        /// </summary>
        /// <param name="nCardId"></param>
        /// <param name="szText"></param>
        /// <param name="nColor"></param>
        [DllImport("Lib\\PDC2\\PD101Ctrl_RZC2.dll", EntryPoint = "pd101a_rzc2_SendSingleColorText", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern void pd_SendSingleColorText(int nCardId, char[] szText, int nColor);

        /// <summary>
        /// Writes one line of text to card `card` on serial port `port` at 9600 baud. Null or empty
        /// text sends nothing. The default colour is LedColor.Red, and its integer value goes to
        /// the library as is.
        /// </summary>
        public static void SendText(int port,int card, string text, LedColor color = LedColor.Red)
        {
            // Every path, including an empty text or a failed open, ends in the finally block, so
            // pd_Close runs even when nothing was sent.
            try
            { 
                // A null or empty text skips the port entirely, so the board keeps whatever it
                // last showed.
                if (!string.IsNullOrEmpty(text))
                {
                    // Open Com port
                    if (pd_OpenEx(port, 9600) != -1)
                    {
                        // Send text; the DLL reads a 0-terminated string.
                        pd_SendSingleColorText(card, (text + "\0").ToCharArray(),(int)color);
                    } 
                } 
                return;
            }
            catch(Exception ex)
            {
                // Any managed exception from the marshalling or the calls is rethrown as
                // LEDException, with the original as the inner exception.
                throw new LEDException(ex.Message, ex);
            }
            finally
            {
                pd_Close();
            }
        }
    }
}
