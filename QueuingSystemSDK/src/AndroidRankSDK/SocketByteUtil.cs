/*
 * Builds and slices byte frames for the evaluator socket. Wrapper writes the SocketMsg starter
 * bytes, then the message id, command, current Unix time and data length as big-endian integers,
 * then the payload. SubArray copies a slice out of a received buffer. ResponseMsg holds the fields
 * of a decoded reply.
 */
using System;

namespace AndroidRankSDK
{
    /// <summary>
    /// 评价器应答：{"ErrCode":0,"MsgId":10,"Msg":"ok"}
    /// </summary>
    public class ResponseMsg
    {
        public int ErrCode;
        public int MsgId;
        public string Msg;
    }

    /// <summary>
    /// 评价器报文：特征码 08 08 08 08 | msgId(2) | cmd(1) | timeStamp(4) | dataLen(4) | 数据，整数均为大端
    /// </summary>
    public static class SocketByteUtil
    {
        /// <summary>
        /// Copied from SocketMsg once, when the type initializes. Wrapper sizes its buffer from it,
        /// so it has to equal the starter length plus the 11 bytes written after it (2+1+4+4).
        /// </summary>
        public static int headLen = SocketMsg.headLen;

        public static byte[] SubArray(byte[] data, int index, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// totalLen 为分块发送时整个数据的长度，缺省为本块长度
        /// </summary>
        public static byte[] Wrapper(short msgId, byte cmd, byte[] data, int totalLen = -1)
        {
            byte[] result = new byte[headLen + data.Length];
            int pos = 0;
            // Writes the low `size` bytes of value, most significant first, and advances the
            // shared pos. For example, msgId 10 with size 2 gives 00 0A; any higher bits are
            // dropped.
            Action<long, int> put = (value, size) =>
            {
                for (int i = size - 1; i >= 0; i--)
                {
                    result[pos++] = (byte)(value >> (8 * i));
                }
            };
            Array.Copy(SocketMsg.starter, result, SocketMsg.starter.Length);
            pos = SocketMsg.starter.Length;
            put(msgId, 2);
            put(cmd, 1);
            // Only the low 4 bytes of the seconds count are kept.
            put(DateTimeOffset.Now.ToUnixTimeSeconds(), 4);
            // For chunked sends the header carries the length of the whole message, while only
            // this chunk's bytes follow it.
            put(totalLen < 0 ? data.Length : totalLen, 4);
            Array.Copy(data, 0, result, pos, data.Length);
            return result;
        }
    }
}
