namespace Velvirex.Helper.Socket
{
    /// <summary>
    /// 连接请求
    /// </summary>
    public class ConnectionRequest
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
        /// 请求端模式
        /// </summary>
        public int ClientP2pMode { get; set; }
        /// <summary>
        /// 服务端模式
        /// </summary>
        public int ServerP2pMode { get; set; }
        /// <summary>
        /// 传输文件数量
        /// </summary>
        public int FileCount { get; set; }
        /// <summary>
        /// 传输文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long TotalFileSize { get; set; }
        /// <summary>
        /// GO热点名
        /// </summary>
        public string Sid { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd { get; set; }
        /// <summary>
        /// GO端mac地址
        /// </summary>
        public string Mac { get; set; }
        public int Chan { get; set; }
        /// <summary>
        /// GO端2.4G频点
        /// </summary>
        public int Freq { get; set; }
        /// <summary>
        /// GO端ip地址
        /// </summary>
        public string GoIpAddr { get; set; }
        /// <summary>
        /// 消息通道端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 对端监听端口(数据通道)
        /// </summary>
        public int MessagePort { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 设备MAC
        /// </summary>
        public string DeviceMac { get; set; }
        /// <summary>
        /// 产品子类型
        /// </summary>
        public int ProductSubType { get; set; }
        /// <summary>
        /// 产品品牌名
        /// </summary>
        public int ProductBrandName { get; set; }
        /// <summary>
        /// 产品类型和编码
        /// </summary>
        public string ProductNameCode { get; set; }
        /// <summary>
        /// 投屏服务类型
        /// </summary>
        public int ServiceType { get; set; }
        /// <summary>
        /// 投屏协议类型
        /// </summary>
        public int Protocol { get; set; }
        /// <summary>
        /// 服务业务数据
        /// </summary>
        public string ServiceData { get; set; }
        /// <summary>
        /// 带宽段位
        /// </summary>
        public string BandSupport { get; set; }
    }
}
