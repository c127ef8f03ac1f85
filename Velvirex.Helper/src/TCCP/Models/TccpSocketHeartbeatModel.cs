/*
 * Says whether another heartbeat is needed and at what interval; the constructor sets only the
 * first, so heartbeatInterval stays 0 until set.
 */
namespace Velvirex.Helper.TCCP.Models
{
    public class TccpSocketHeartbeatModel
    {
        /// <summary>
        /// 是否需要下次心跳
        /// </summary>
        public bool isNextHeartbeat { get; set; }
        /// <summary>
        /// 心跳间隔
        /// </summary>
        public long heartbeatInterval { get; set; }
        public TccpSocketHeartbeatModel(bool isNextHeartbeat)
        {
            this.isNextHeartbeat = isNextHeartbeat;
        }
    }
}
