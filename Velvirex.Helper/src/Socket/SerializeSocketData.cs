/*
 * Frames a text request for the socket as one buffer: a type byte, then a four-byte little-endian
 * length of the UTF-8 payload, then the payload itself, so the whole message is five bytes longer
 * than its encoded text.
 */
using System;

namespace Velvirex.Helper.Socket
{
    /// <summary>
    /// 拼接要发送的数据
    /// </summary>
    public static class SerializeSocketData
    {
        /// <summary>
        /// 获取发送数据
        /// </summary>
        /// <param name="text">普通请求</param>
        /// <returns></returns>
        public static byte[] GetSendData(string text)
        {
            byte[] msgdata = System.Text.Encoding.UTF8.GetBytes(text);
            byte[] head = new byte[4];
            // The header counts encoded bytes, not characters; for "hi" the result is 00 02 00 00
            // 00 68 69.
            ConvertIntToByteArray(msgdata.Length, ref head);//获取数据长度头
            //数据拼接
            byte[] endData = new byte[msgdata.Length + 5];
            endData[0] = 0x00;//0文本请求 1文件传输 
            Array.Copy(head, 0, endData, 1, head.Length);//拼接数据长度
            Array.Copy(msgdata, 0, endData, 5, msgdata.Length);
            return endData;
        }

        /// <summary>
        /// Int32 转 byte[]
        /// </summary>
        /// <param name="m">32位整形</param>
        /// <param name="arry">byte[]</param>
        /// <returns></returns>
        static bool ConvertIntToByteArray(Int32 m, ref byte[] arry)
        {

            if (arry == null)
            {
                return false;
            }

            if (arry.Length < 4)
            {
                return false;
            }

            // Low byte first: 300 (0x012C) becomes 2C 01 00 00.
            arry[0] = (byte)(m & 0xFF);
            arry[1] = (byte)((m & 0xFF00) >> 8);
            arry[2] = (byte)((m & 0xFF0000) >> 16);
            arry[3] = (byte)((m >> 24) & 0xFF);

            return true;
        }
    }
}
