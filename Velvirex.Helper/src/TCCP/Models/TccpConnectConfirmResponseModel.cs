namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// TCCP对连接确认回复的总模型
    /// </summary>
    public class TccpConnectConfirmResponseModel
    {
        /// <summary>
        /// 手机回复
        /// -1 BUSY
        /// 0 ACCEPT
        /// 1 REJECT
        /// </summary>
        public int connectCheck { get; set; }
        /// <summary>
        /// 是否记住结果，方便手机端缓存
        /// </summary>
        public bool isRemember { get; set; }
        /// <summary>
        /// 判断是否是PC的副屏连接
        /// 0为主屏
        /// 1为副屏一
        /// 2为副屏二
        /// 3为副屏三
        /// </summary>
        public int screenSelector { get; set; }
        /// <summary>
        /// PC设备名
        /// </summary>
        public string deviceName { get; set; }
        /// <summary>
        /// mac
        /// </summary>
        public string mac { get; set; }
        public TccpConnectConfirmResponseModel(int connectCheck, bool isRemember = false, string deviceName = "")
        {
            this.connectCheck = connectCheck;
            this.isRemember = isRemember;
            this.deviceName = deviceName;
        }
    }
}
