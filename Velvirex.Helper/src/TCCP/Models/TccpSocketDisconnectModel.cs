/*
 * Reports a socket disconnect: whether the peer ended the connection and whether a heartbeat
 * should start, both set by the constructor.
 */
namespace Velvirex.Helper.TCCP.Models
{
    public class TccpSocketDisconnectModel
    {
        /// <summary>
        /// 标记为对方断连接
        /// </summary>
        public bool isDisconnect { get; set; }
        /// <summary>
        /// 是否启动心跳
        /// </summary>
        public bool isStartHeartbeat { get; set; }
        public TccpSocketDisconnectModel(bool isDisconnect, bool isStartHeartbeat)
        {
            this.isDisconnect = isDisconnect;
            this.isStartHeartbeat = isStartHeartbeat;
        }
    }
}
