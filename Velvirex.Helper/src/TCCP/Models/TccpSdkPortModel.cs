namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// Tccp的回复信息
    /// </summary>
    public class TccpSdkPortModel
    {
        /// <summary>
        /// 品牌
        /// </summary>
        public string brandName { get; set; }
        /// <summary>
        /// 连接类型
        /// </summary>
        public int connectType { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string deviceName { get; set; }
        /// <summary>
        /// mac
        /// </summary>
        public string mac { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int port { get; set; }
        /// <summary>
        /// 机型编号
        /// </summary>
        public string modelId { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string deviceType { get; set; }

        public TccpSdkPortModel(int port, string brandName, int connectType, string deviceName, string mac,string deviceType)
        {
            this.port = port;
            this.brandName = brandName;
            this.connectType = connectType;
            this.deviceName = deviceName;
            this.mac = mac;
            this.deviceType = deviceType;
        }
    }
}
