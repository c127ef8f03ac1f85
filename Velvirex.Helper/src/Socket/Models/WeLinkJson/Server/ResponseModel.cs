namespace Velvirex.Helper.Socket.Models.WeLinkJson.Server
{
    /// <summary>
    /// Reply envelope. ret is untyped, so its runtime shape decides the JSON.
    /// </summary>
    public class ResponseModel
    {
        /// <summary>
        /// 消息标识
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 1:成功，0:失败(不允许增加其他值)
        /// </summary>
        public int flag { get; set; }
        /// <summary>
        /// 返回的数据(可选)
        /// </summary>
        public object ret { get; set; }
        /// <summary>
        /// 服务唯一标识，见公共服务定义
        /// </summary>
        public string serviceId { get; set; }
        /// <summary>
        /// 错误描述(可选)
        /// </summary>
        public string msg { get; set; }
    }
}
