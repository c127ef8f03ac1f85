namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// 确认连接页面渲染模型
    /// </summary>
    public class TccpConnectConfirmModel
    {
        /// <summary>
        /// 品牌
        /// </summary>
        public string brandName { get; set; }
        /// <summary>
        /// 设备名
        /// </summary>
        public string deviceName { get; set; }
        /// <summary>
        /// mac
        /// </summary>
        public string mac { get; set; }
        /// <summary>
        /// 连接配对的钩
        /// </summary>
        public string isReset { get; set; }
        /// <summary>
        /// 判断是否是PC的副屏连接
        /// 0为主屏
        /// 1为副屏一
        /// 2为副屏二
        /// 3为副屏三
        /// </summary>
        public int screenSelector { get; set; }
        public TccpConnectConfirmModel(string brandName, string deviceName, string mac)
        {
            this.brandName = brandName;
            this.deviceName = deviceName;
            this.mac = mac;
        }
    }
}
