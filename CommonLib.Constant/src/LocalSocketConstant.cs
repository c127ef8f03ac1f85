/*
 * Defines the framing for a local socket protocol: a four-byte header constant and a flat list of
 * integer command codes. Nothing here sends, parses or checks messages. Whatever builds or reads
 * messages compares against these values, so the numbers themselves, not the names, are the wire
 * contract.
 */
namespace CommonLib.Constant
{
    /// <summary>
    /// Const fields are copied into calling assemblies when they compile, so changing a code means
    /// rebuilding every project that uses it. HEADER is a shared static array: readonly fixes only
    /// the reference, so a write into its elements changes it for every user.
    /// </summary>
    public class LocalSocketConstant
    {
        //协议头
        public static readonly byte[] HEADER = new byte[] { 0x43, 0x41, 0x53, 0x54 };
        //投屏
        public const int CMD_C2S_HELLO = 10000;
        public const int CMD_S2C_HELLO_ACK = 20000;
        public const int CMD_S2C_DISCONNECT = 20001;
        public const int CMD_C2S_STOREAGE = 10001;
        public const int CMD_C2S_TEARDOWN = 10002;
        public const int CMD_S2C_CAST = 20002; //频繁请求socket用
        public const int CMD_C2S_FILE_TRANSFER_IN_START = 10003;
        public const int CMD_C2S_FILE_TRANSFER_IN_FINISH = 10004;
        public const int CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND = 10005;
        public const int CMD_C2S_FILE_TRANSFER_IN_PROGRESS = 10006;
        public const int CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK = 10007;
        public const int CMD_S2C_CANCEL_FILE_TRANSFER_IN = 20003;
        public const int CMD_C2S_FILE_TRANSFER_OUT_START = 10008;
        public const int CMD_C2S_FILE_TRANSFER_OUT_FINISH = 10009;
        public const int CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND = 10010;
        public const int CMD_C2S_FILE_TRANSFER_OUT_PROGRESS = 10011;
        public const int CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK = 10012;
        public const int CMD_S2C_CANCEL_FILE_TRANSFER_OUT = 20004;
        public const int CMD_S2C_RECAST = 20005;
        public const int CMD_C2S_AP_SSID = 10013;
        public const int CMD_C2S_FILE_TRANSFER_UNSUPPORTED = 10014;
        public const int CMD_C2S_AP_OPEN = 10015;
        public const int CMD_C2S_AP_CLOSE = 10016;
        public const int CMD_C2S_DISCONNECT = 20006;
        /// <summary>
        /// Values 20000 through 20007 are all taken by this class, including 20006 under a C2S
        /// name.
        /// </summary>
        public const int CMD_S2C_CLOSECASTWINDOW = 20007;
        public const int CMD_S2C_USERNAME = 10019;
        /// <summary>
        /// Values 10000 through 10020 are all taken by this class, including 10019 under an S2C
        /// name, so a new code in this block starts at 10021.
        /// </summary>
        public const int CMD_C2S_DISCONNECT_ACK = 10017;

        //扩展设备
        public const int CMD_S2C_EXPAND = 21001;
        /// <summary>
        /// Equal to CMD_S2C_EXPAND, so a C# switch over these codes can hold only one case label
        /// for 21001.
        /// </summary>
        public const int CMD_S2C_EXPAND_ACK = 21001;
        public const int CMD_S2C_DISCONNECT_EXPAND = 21002;
        /// <summary>
        /// Equal to CMD_S2C_DISCONNECT_EXPAND, so the two names cannot be told apart by value.
        /// </summary>
        public const int CMD_S2C_DISCONNECT_EXPAND_ACK = 21002;
        public const int CMD_S2C_EXPAND_TO_MORRIR = 30001;
        public const int CMD_S2C_MORRIR_TO_EXPAND = 30002;
        public const int CMD_S2C_EXPAND_SET_IMAGEQUALITY = 50001;
        public const int CMD_S2C_EXPAND_SET_FRAMERATE = 50002;
        public const int CMD_S2C_EXPAND_SET_RESOLUTION = 50003;
        public const int CMD_S2C_DISPLAY_LOCK = 60001;//上锁、解锁
        public const int CMD_S2C_DISPLAY_SECURE = 60002;//安全模式（开启后可拦截手机不安全原生操作）
        public const int CMD_S2C_EX_ABILITY = 60003;
        public const int CMD_S2C_AP_STATE = 60004;
        public const int CMD_S2C_SYN_CONNECT_TYPE = 60005;
        public const int CMD_S2C_NOTIFICATION_MESSAGE = 60006;
        /// <summary>
        /// Values 60001 through 60017 are all taken by this class, counting the entries further
        /// down, so a new code in this block starts at 60018.
        /// </summary>
        public const int CMD_S2C_GET_STARTSTATE = 60007;
        public const int CMD_C2S_GET_STARTSTATE_ACK = 10020;


        // 同步是否轻推
        public const int CMD_C2S_NOTIFY_IS_CASTING = 10018;

        //VirtualDisplay相关的控制
        public const int CMD_S2C_SCREEN_INVOKE_CREATESCREEN = 60010;//手机向传输端发出创建VirtualDisplay的指令
        public const int CMD_S2C_SCREEN_INVOKE_RESETSCREENCONFIG = 60011;//手机向传输端发出重置VirtualDisplay的指令
        public const int CMD_S2C_SCREEN_INVOKE_DESTROYSCREEN = 60012;//手机向传输端发出销毁VirtualDisplay的指令
        public const int CMD_S2C_SCREEN_INVOKE_ROTATIONSCREEN = 60013;//手机向传输端发出旋转VirtualDisplay的指令
        public const int CMD_S2C_SCREEN_INVOKE_PAUSESCREEN = 60014;//手机向传输端发出暂停的指令（暂时暂无使用）
        public const int CMD_S2C_SCREEN_INVOKE_RESUMESCREEN = 60015;//手机向传输端发出恢复暂停的指令（暂时暂无使用）





        //发起其他指令事件
        public const int CMD_C2S_SCREEN_TCCPEVENT = 60008;//控制端主动发出的操作事件
        public const int CMD_C2S_SCREEN_RESULTEVENT = 60009;//控制端确认的事件结果

        //企业策略
        // 重启投屏App指令
        public const int CMD_INVOKE_RESTART = 60016;
        // 投屏备注
        public const int CMD_BACKUPMSG = 60017;
    }
}
