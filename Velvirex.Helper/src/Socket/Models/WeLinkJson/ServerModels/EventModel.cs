namespace Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels
{
    /// <summary>
    /// Unlike RequestModel, both id and timestamp are strings, so the JSON carries them quoted.
    /// </summary>
    public class EventModel
    {
        /// <summary>
        /// 心跳事件标识
        /// string类型,是Guid字符串
        /// 主动发起心跳的时候，再进入异步的业务场景，异步业务要返回，要传入id，但是生成id是JS提供的方法
        /// 所以为了方便，我让这个id类型改为string
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 1:成功,0:失败(不允许增加其他值)
        /// </summary>
        public int flag { get; set; }
        /// <summary>
        /// 返回的数据（可选）
        /// 成功的话会响应成功的数据
        /// </summary>
        public object ret { get; set; }
        /// <summary>
        /// 远程控制通道服务，其他service属性不能包含此标识
        /// eventId字段
        /// </summary>
        public string eventId { get; set; }
        /// <summary>
        /// 远程控制通道服务，其他service属性不能包含此标识
        /// method字段
        /// </summary>
        public string method { get; set; }
        /// <summary>
        /// 时间戳（毫秒）
        /// </summary>
        public string timestamp { get; set; }

    }
}
