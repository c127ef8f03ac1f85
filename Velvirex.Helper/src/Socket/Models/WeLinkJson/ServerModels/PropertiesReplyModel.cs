using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels
{
    /// <summary>
    /// Items are untyped, so Newtonsoft deserializes each one into a JSON token object.
    /// </summary>
    public class ObjectParams
    {

        public List<object> property { get; set; }

    }
    /// <summary>
    /// Success uses code 0, not the flag of 1 that ResponseModel uses.
    /// </summary>
    public class PropertiesReplyModel
    {
        /// <summary>
        /// MID,消息标识
        /// string类型,匹配的是请求信息的id值
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 结果码
        /// 整数，0为成功，-1为失败，其他自定义代码为异常
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 时间戳(毫秒)
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 其应类型的属性集，类型同PropertyModel，属性集数组
        /// 仅当result=0时可选存在
        /// 成功的话会响应成功的数据
        /// </summary>
        [JsonProperty(PropertyName = "params")]
        public ObjectParams objectParams { get; set; }
        /// <summary>
        /// 远程控制通道服务，其他service属性不能包含此标识
        /// 服务类型   属性类型
        /// 查询指定的service远程控制通道的服务信息请求
        /// 属性类型匹配method属性
        /// </summary>
        public string method { get; set; }
    }
}
