/*
 * Carries lock-screen sharing state: whether the screen is locked and whether data was received.
 */
namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>
    /// Tccp的锁屏屏幕共享数据模型
    /// </summary>
    public class TccpDisplayModel
    {
        /// <summary>
        /// 是否锁屏
        /// </summary>
        public bool lockScreen { get; set; }
        /// <summary>
        /// 是否接收成功
        /// </summary>
        public bool isReceiveSuccess { get; set; }

        /// <summary>
        /// lockScreen keeps its default of false until set.
        /// </summary>
        public TccpDisplayModel(bool isReceiveSuccess)
        {
            this.isReceiveSuccess = isReceiveSuccess;
        }
    }
}
