namespace Velvirex.Helper.Socket
{
    /// <summary>
    /// 服务器响应
    /// </summary>
    public class ServerResponse
    {
        /// <summary>
        /// 当前协议版本（当前为1.0）
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 加密方式
        /// </summary>
        public int Encrypt { get; set; }
        /// <summary>
        /// 请求类型
        /// </summary>
        public int ReqType { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// 设备mac地址
        /// </summary>
        public string Mac { get; set; }
        public GattServerStatus state { get; set; }
        /// <summary>
        /// 服务器模式
        /// </summary>
        public int ServerP2pMode { get; set; }
    }
}
