namespace Velvirex.Dictionary.Constant
{
    /// <summary>
    /// Enums and flags used by the mirroring layer.
    /// </summary>
    public class TccpLibConstant
    {
        /// <summary>
        /// 手机“开AP”操作状态
        /// </summary>
        public enum OPEN_AP_STATE
        {
            /// <summary>
            /// AP已开启
            /// </summary>
            ALREADY_ON = 0x00,
            /// <summary>
            /// 成功
            /// </summary>
            SUCCESS = 0x01,
            /// <summary>
            /// 失败
            /// </summary>
            FAIL = 0x02,
        }


        /// <summary>
        /// PC端旋转角度
        /// </summary>
        public enum SCREEN_ORIENTATION
        {
            /// <summary>
            /// The comments say these values line up one-to-one with Android's rotation constants 0
            /// to 3, so they can be passed through unchanged.
            /// </summary>
            PORTRAIT = 0x00, // ANDROID 0
            LANDSCAPE = 0x01, // ANDROID 1
            PORTRAIT_REVERSE = 0x02, // ANDROID 2
            LANDSCAPE_REVERSE = 0x03, // ANDROID 3
        };

        /// <summary>
        /// 显示器状态更改原因
        /// </summary>
        public enum DISPLAY_STATE_CHANGE_REASON
        {
            // 安全状态（表明屏幕内容将在投屏设备上显示）
            SECURE,
            // 屏幕锁定状态（表明投屏内容仍可见，但手机屏幕内容可能不再更新）
            LOCK,
            // 无法识别的状态（理论上不存在，异常情况。如该值存在，就设置成最大时间间隔，表明PC无需等待，直接进行校验，以免投频等待时间过长，影响用户体验。校验通过后继续投频业务。）
            UNKNOWN
        };

        /// <summary>
        /// Only 0x00 and 0x02 are defined, so 0x01 has no name here.
        /// </summary>
        public const int NAV_MODE_THREE_KEY = 0x00;
        public const int NAV_MODE_GESTURE = 0x02;
        /// <summary>
        /// 手势栏状态
        /// </summary>
        public enum NAVIGATION_STATUS
        {
            SHOW = 0x00,
            DISMISS = 0x01,
        }

        /// <summary>
        /// These run one higher than OPEN_AP_STATE (ALREADY_ON is 0 in the enum and 1 here), so
        /// values must be converted between the two forms before comparing.
        /// </summary>
        public const int OPEN_AP_STATE_ALREADY_ON = 1;
        public const int OPEN_AP_STATE_SUCCESS = 2;
        public const int OPEN_AP_STATE_FAIL = 3;

        /// <summary>
        /// 是否首次播放音视频流的标识
        /// </summary>
        public const int TCCP_SERVER_AUDIO_VIDEO_NOT_READY_FLAG = 0x00;
        /// <summary>
        /// 是否首次播放音视频流的标识 
        /// </summary>
        public const int TCCP_SERVER_AUDIO_VIDEO_READY_FLAG = 0xff;
        /// <summary>
        ///是否首次播放视频流的标识
        /// </summary>
        public const int TCCP_SERVER_VIDEO_READY_FLAG = 0xf0;
        /// <summary>
        /// 是否首次播放音频流的标识 
        /// </summary>
        public const int TCCP_SERVER_AUDIO_READY_FLAG = 0x0f;

        /// <summary>
        /// 启动镜像时文件夹名称
        /// </summary>
        public const string DRAG_TEMP_FILE_NAME = "drag_tmp.obreren";

        /// <summary>
        /// 啟動
        /// </summary>
        public const string TCCP_PROCESS_START_TAG = "MainWindow";
    }
}
