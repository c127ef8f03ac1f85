using System.Threading.Tasks;

namespace Velvirex.Framework
{
    /// <summary>
    /// Settings for the extended screen, each returning true for success.
    /// </summary>
    public interface IExpandSetting
    {
        /// <summary>
        /// 设置拓展屏幕字体大小
        /// </summary>
        /// <returns></returns>
        Task<bool> SetExpandFrontSize();

        /// <summary>
        /// 设置拓展屏幕图像质量
        /// </summary>
        /// <returns></returns>
        Task<bool> SetExpandImageQuality();

        /// <summary>
        /// 设置拓展屏幕帧数
        /// </summary>
        /// <returns></returns>
        Task<bool> SetExpandFrameRate();


        /// <summary>
        /// 设置拓展屏幕排列
        /// </summary>
        /// <returns></returns>
        Task<bool> SetExpandArrangement();

    }
}
