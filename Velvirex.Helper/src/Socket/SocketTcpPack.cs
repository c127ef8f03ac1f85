using System;
using System.Collections.Generic;

namespace Velvirex.Helper.Socket
{
    /// <summary>
    /// 接收缓冲区：按 SerializeSocketData 的格式 [类型 1 字节][长度 Int32 小端][内容] 拆包
    /// </summary>
    public class SocketTcpPack
    {
        /// <summary>
        /// 接收缓冲区，下一次接收写到 Offset 处，最多 Size 字节
        /// </summary>
        public byte[] Buffer { get; private set; }
        public int Offset { get; private set; }
        public int Size => Buffer.Length - Offset;

        /// <summary>
        /// 最近一次 UntiePack 拆出的完整数据包
        /// </summary>
        public List<ReceiveDataModel> DataList { get; } = new List<ReceiveDataModel>();

        /// <summary>
        /// 缓冲区中的数据恰好是若干个完整的包
        /// </summary>
        public bool IsComplete { get; private set; }

        public SocketTcpPack(int size)
        {
            Buffer = new byte[size];
        }

        /// <summary>
        /// 收到 length 字节后拆包；缓冲区满而包未完整时加大缓冲区
        /// </summary>
        public void UntiePack(int length)
        {
            Offset += length;
            DataList.Clear();
            int position = 0;
            while (position + 5 <= Offset)
            {
                int dataLength = Buffer[position + 1] | (Buffer[position + 2] << 8) | (Buffer[position + 3] << 16) | (Buffer[position + 4] << 24);
                if (position + 5 + dataLength > Offset)
                {
                    break;
                }
                byte[] content = new byte[dataLength];
                Array.Copy(Buffer, position + 5, content, 0, dataLength);
                DataList.Add(new ReceiveDataModel { DataType = Buffer[position], DataLength = dataLength, Content = content });
                position += 5 + dataLength;
            }
            IsComplete = DataList.Count > 0 && position == Offset;
            if (!IsComplete && Size == 0)
            {
                byte[] larger = Buffer;
                Array.Resize(ref larger, Buffer.Length * 2);
                Buffer = larger;
            }
        }

        public void Clear()
        {
            Offset = 0;
            DataList.Clear();
            IsComplete = false;
        }
    }
}
