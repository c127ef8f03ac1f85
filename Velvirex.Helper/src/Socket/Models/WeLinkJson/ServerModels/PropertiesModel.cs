using Newtonsoft.Json;

namespace Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels
{
    /// <summary>
    /// Welink 查询指定服务的信息请求
    /// </summary>
    public class PropertiesModel
    {
        /// <summary>
        /// MID,消息标识
        /// 这里为了方便使用string类型的guid字符串
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 时间戳(毫秒)
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 请求数据体(可选)
        /// </summary>
        [JsonProperty(PropertyName = "params")]
        public Params objectParams { get; set; }
        /// <summary>
        /// 远程控制通道服务，其他service属性不能包含此标识
        /// 服务类型   属性类型
        /// 查询指定的service远程控制通道的服务信息请求
        /// </summary>
        public string method { get; set; }
    }
}
