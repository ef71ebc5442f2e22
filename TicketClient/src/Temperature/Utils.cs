/*
 * Byte helpers for temperature sensor data: a CRC over a buffer prefix and a hex text dump.
 */
using System.Text;

namespace TicketClient.Temperature
{
    public class Utils
    {
        /// <summary>
        /// CRC-16/MODBUS（初值 0xFFFF，多项式 0xA001）：buffer 的前 length 个字节
        /// </summary>
        public static ushort CRC16_MODBus(byte[] buffer, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                // Each byte is folded into the low bits and shifted out bit by bit. With length 0
                // the loop never runs and 0xFFFF is returned.
                crc ^= buffer[i];
                for (int j = 0; j < 8; j++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// 十六进制文本，字节间以空格分隔，如 "A5 00 01"
        /// </summary>
        public static string ByteToString(byte[] buffer)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in buffer)
            {
                sb.Append(b.ToString("X2")).Append(' ');
            }
            // TrimEnd drops the space after the last byte, so {0xA5, 0x00} gives "A5 00" and an
            // empty array gives "".
            return sb.ToString().TrimEnd();
        }
    }
}
