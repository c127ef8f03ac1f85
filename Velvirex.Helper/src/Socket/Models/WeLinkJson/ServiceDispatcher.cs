/*
 * Stateless class whose constructor and two public methods return immediately, without side
 * effects.
 */
namespace Velvirex.Helper.Socket.Models.WeLinkJson
{
    /// <summary>
    /// 这个类是要调用根Service中分发类的构造方法，方便加载分发类的配置文件
    /// </summary>
    public class ServiceDispatcher
    {
        public ServiceDispatcher()
        {
        }

        public void RegisterServiceDispatcherCallback()
        {
        }

        public void GetBleAdvInf()
        {
        }
    }
}
