using Newtonsoft.Json;

namespace Velvirex.Helper.Socket.Models.WeLinkJson.Server
{
    /// <summary>
    /// Lower-case names are the JSON keys. objectParams is renamed because params is a C# keyword.
    /// </summary>
    public class RequestModel
    {
        /// <summary>
        /// 消息标识
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 请求数据体(可选)
        /// </summary>
        [JsonProperty(PropertyName = "params")]
        public Params objectParams { get; set; }
        /// <summary>
        /// 服务唯一标识,见公共服务
        /// </summary>
        public string serviceId { get; set; }
        /// <summary>
        /// 询问HiCar是否同意 HiCar回复是否需要回复
        /// </summary>
        public string method { get; set; }
        /// <summary>
        /// 时间戳(s） true
        /// </summary>
        public int timestamp { get; set; }
    }

}
