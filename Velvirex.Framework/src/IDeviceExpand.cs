using System.Threading.Tasks;

namespace Velvirex.Framework
{

    /// <summary>
    /// Each method reports true for success and false for failure.
    /// </summary>
    public interface IDeviceExpand
    {
        /// <summary>
        /// 创建屏幕,返回true为成功，返回false为失败
        /// </summary>
        /// <returns></returns>
        Task<bool> CreateScreen();

        /// <summary>
        /// 设置屏幕帧数，返回true为成功，返回false为失败
        /// </summary>
        /// <returns></returns>
        Task<bool> SetScreenFps();

        /// <summary>
        /// 设置屏幕质量，返回true为成功，返回false为失败
        /// </summary>
        /// <returns></returns>
        Task<bool> SetScreenQuality();

        /// <summary>
        /// 重置屏幕配置（尝试自动调节），返回true为成功，返回false为失败
        /// </summary>
        /// <returns></returns>
        Task<bool> ResetScreenConfig();


        /// <summary>
        /// 销毁屏幕拓展，返回true为成功，返回false为失败
        /// </summary>
        /// <returns></returns>
        Task<bool> DestoryScreen();

        /// <summary>
        /// Registers for extended-screen events and returns true on success.
        /// </summary>
        Task<bool> RegisterEventListener();

    }
}
