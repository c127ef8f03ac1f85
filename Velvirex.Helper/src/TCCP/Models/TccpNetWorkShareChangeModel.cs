namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// Tccp 网络传输切换模式
    /// </summary>
    public class TccpNetWorkShareChangeModel
    {
        // 热点状态
        public bool HotspotStatus;
    }
}
