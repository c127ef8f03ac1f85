namespace Velvirex.Dictionary.Entity
{
    /// <summary>
    /// Every member is static, so the whole process shares one copy of this state.
    /// </summary>
    public class AppModel
    {
        /// <summary>
        /// Debug模式
        /// </summary>
        public static bool ADMIN_MODE { get; set; } = false;

        /// <summary>
        /// 支持使用
        /// </summary>
        public static bool NSD_OPTIMIZE { get; set; } = true;

        /// <summary>
        /// 固定端口
        /// </summary>
        public static int NSD_OPTIMIZE_PORT { get; set; } = 8613;

        /// <summary>
        /// 优先使用5G
        /// </summary>
        public static bool P2P_CHANNEL_5G { get; set; } = true;

        /// <summary>
        /// 是否支持静默升级
        /// </summary>
        public static bool UPDATE_SILENCE_ENABLE { get; set; } = true;

        /// <summary>
        /// modelId has no initializer, so it stays null until it is assigned.
        /// </summary>
        public static string modelId
        {
            get; set;
        }

        /// <summary>
        /// P2P链接ip
        /// </summary>
        public static string P2P_LOCAL_IP { get; set; } = "";

        /// <summary>
        ///P2P链接ip
        /// </summary>
        public static string P2P_REMOTE_IP { get; set; } = "";

        /// <summary>
        /// 雪人访问端口
        /// </summary>
        public static int SDK_PORT { get; set; } = 9452;

        /// <summary>
        /// 請求接近的手機mac
        /// </summary>
        public static string REQUEST_CONNECT_PHONE_MAC { get; set; } = "";

        /// <summary>
        /// ipc访问端口
        /// </summary>
        public static int IPC_PORT { get; set; } = 0;

        /// <summary>
        /// Starts at 0, like IPC_PORT and SDK_PORTStaging, until it is assigned.
        /// </summary>
        public static int LOCK_TIME { get; set; } = 0;

        /// <summary>
        /// pc设备名称
        /// </summary>
        public static string DEVICE_NAME { get; set; } = "";

        /// <summary>
        /// 手机厂商
        /// </summary>
        public static string BRAND_NAME { get; set; } = "";

        /// <summary>
        /// AP SSID
        /// </summary>
        public static string AP_SSID { get; set; } = "";

        /// <summary>
        /// PC 开启AP 的时间
        /// </summary>
        public static string AP_START_TIME { get; set; } = "";

        /// <summary>
        /// 是否Socket直连
        /// </summary>
        public static bool isNSDConnect { get; set; }
        /// <summary>
        /// 是否能力被禁用
        /// </summary>
        public static bool isHaveVideoAbility = false;
        /// <summary>
        /// 更改PC Wi-Fi是否可用
        /// </summary>
        public static bool IsHaveNetWorkShare { get; set; }

        /// <summary>
        /// 灰度sdk使用端口
        /// </summary>
        public static int SDK_PORTStaging = 0;
        /// <summary>
        /// 判断是否wifi直连
        /// </summary>
        public static int connectType { get; set; }
    }
}
