using Newtonsoft.Json;
using System;

namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// 确认连接界面的data参数，用于投屏通讯和Message通讯
    /// </summary>
    public class TccpExpandConfirmModel
    {
        /// <summary>
        /// 1.表示主屏连接确认，2表示副屏连接确认
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }
        /// <summary>
        /// 是否允许通信
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }
        /// <summary>
        /// 连接拒绝原因
        /// 0 暂无
        /// 1 PC拒绝
        /// </summary>
        [JsonProperty("reason")]
        public int Reason { get; set; }
    }
}
