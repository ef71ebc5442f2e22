/*
 * Turns text into a string of pinyin initials, one output character per input character. Each
 * character's two-byte GB2312 code is located among the start codes in starts.
 */
using System.Text;

namespace QueuingSystemSDK.Utils
{
    public class PingYinModel
    {
        /// <summary>
        /// 拼音首字母（大写），非汉字原样保留
        /// </summary>
        public string FirstPingYin { get; set; }
    }

    /// <summary>
    /// 汉字拼音首字母：GB2312 一级汉字按拼音排序，由编码区间得出首字母
    /// </summary>
    public static class PinYinHelper
    {
        private static readonly int[] starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8,
            0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static PingYinModel GetTotalPingYin(string text)
        {
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            StringBuilder first = new StringBuilder();
            foreach (char c in text ?? "")
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                // A character whose GB2312 form is not two bytes gets code 0, falls below every
                // entry, ends with i at -1 and is appended uppercased, so "a" gives "A".
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                int i = starts.Length - 1;
                while (i >= 0 && code < starts[i])
                {
                    i--;
                }
                // starts has one more entry than letters, so its last entry is only an upper
                // bound: codes at or above it keep the uppercased character.
                first.Append(i >= 0 && code < starts[starts.Length - 1] ? letters[i] : char.ToUpper(c));
            }
            return new PingYinModel() { FirstPingYin = first.ToString() };
        }
    }
}
