namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// 扫码配对模型customExpand
    /// </summary>
    public class TccpScanConfirmModel
    {
        /// <summary>
        /// 设备扫码连接标志
        /// 0 ACCEPT
        /// 1 REJECT
        /// </summary>
        public int connectCheck { get; set; }
        /// <summary>
        /// 设备名
        /// </summary>
        public string deviceName { get; set; }
    }
}
