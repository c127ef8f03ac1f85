/*
 * Names the Windows registry key paths and value names that the application reads and writes: its
 * own data key with the value names beneath it, plus two system keys. The paths carry no hive, so
 * each caller chooses the root key when opening them.
 */
namespace Velvirex.Dictionary.Constant
{
    public class RegistryConstant
    {
        /// <summary>
        /// 开机启动项
        /// </summary>
        public static readonly string REGISTRY_STARTUP_AUTO = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        /// <summary>
        /// This is the value name under the Run key; if it is renamed, an entry already written
        /// under the old name stays in place.
        /// </summary>
        public static readonly string REGISTRY_STARTUP_AUTO_KEY = "VelvirexPcManager";
        /// <summary>
        /// 用户注册表
        /// </summary>
        public static readonly string REGISTRY_APP_DATA = "SOFTWARE\\VelvirexPcManager";
        /// <summary>
        /// These are value names under REGISTRY_APP_DATA, and stored data is found only by these
        /// exact strings.
        /// </summary>
        public static readonly string REGISTRY_APP_DATA_IS_FIRST = "IsFirst";
        public static readonly string REGISTRY_APP_DATA_VERSION = "Version";
        public static readonly string REGISTRY_APP_DATA_NEED_UPDATE = "Need_update";
        public static readonly string REGISTRY_APP_START = "AppLocation";
        public static readonly string REGISTRY_APP_NFC = "NFC";
        public static readonly string REGISTRY_SERVICE_PORT = "SPort";
        public static readonly string REGISTRY_PCMANAGER_PORT = "MPort";
        /// <summary>
        /// This is the standard AppCompatFlags Layers key, whose values map an executable path to
        /// compatibility settings.
        /// </summary>
        public static readonly string REGISTRY_STARTUP_ACCOUNT_CONTROL = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\AppCompatFlags\\Layers";
        //自动接受手机设备
        public static readonly string REGISTRY_APP_DATA_RECENT_PHONE = "Recent_Phone";
        //始终信任选择
        public static readonly string REGISTRY_APP_DATA_ALWAYS_TRUST = "Phone_Connect_PC_Accept_Refuse_Remember";

        public static readonly string REGISTRY_APP_DATA_PHONE_ACCEPT_REFUSE_REMEMBER = "Phone_Accept_Refuse_Remember";


        //终端通知轨迹开关
        public static readonly string REGISTRY_APP_DATA_NOTIFICATION_SWITCH = "Notification_Switch";
        //终端通知声音开关
        public static readonly string REGISTRY_APP_DATA_NOTIFICATION_SOUND_SWITCH = "Notification_Sound_Switch";


        public static readonly string REGISTRY_APP_DATA_HINTMASK_AGREEMENT = "Hintmask_Agreement";

        public static readonly string REGISTRY_APP_FIRSTDCTIME = "FirstDCTime";
    }
}
