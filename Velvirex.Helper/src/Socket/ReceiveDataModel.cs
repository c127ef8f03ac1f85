namespace Velvirex.Helper.Socket
{
    /// <summary>
    /// 接收到的数据模型
    /// </summary>
    public class ReceiveDataModel
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public byte DataType { get; set; }
        /// <summary>
        /// 数据长度
        /// </summary>
        public int DataLength { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Content { get; set; }
        /// <summary>
        /// 是否已经完整
        /// </summary>
        public bool IsComplete {
            get {
                if (DataLength == 0) return false;
                return DataLength == Content.Length;
            }
        }
    }
}
