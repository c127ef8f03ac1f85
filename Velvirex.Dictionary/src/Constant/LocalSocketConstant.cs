namespace Velvirex.Dictionary.Constant
{
    public class LocalSocketConstant
    {
        /// <summary>
        /// Frame header made of the four ASCII bytes 0x43 0x41 0x53 0x54.
        /// </summary>
        public static readonly byte[] HEADER = new byte[] { (byte)'C', (byte)'A', (byte)'S', (byte)'T' };

        //phone -> pc

        /// <summary>
        /// 請求建立連線
        /// </summary>
        public const int CMD_C2S_HELLO = 10000;
        /// <summary>
        /// 儲存連接信息
        /// </summary>
        public const int CMD_C2S_STOREAGE = 10001;
        /// <summary>
        /// 斷開連接
        /// </summary>
        public const int CMD_C2S_TEARDOWN = 10002;
        /// <summary>
        /// 准备開始文件下载传输
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_IN_START = 10003;
        /// <summary>
        /// 完成文件下载传输
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_IN_FINISH = 10004;
        /// <summary>
        /// 文件下载传输
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND = 10005;
        /// <summary>
        /// 文件下载传输进度
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_IN_PROGRESS = 10006;
        /// <summary>
        /// 添加新的下载任务
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK = 10007;


        /// <summary>
        /// 准备開始文件上傳傳输
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_OUT_START = 10008;
        /// <summary>
        /// 完成文件上傳传输
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_OUT_FINISH = 10009;
        /// <summary>
        /// 文件上傳传输
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND = 10010;
        /// <summary>
        /// 文件上傳传输进度
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_OUT_PROGRESS = 10011;
        /// <summary>
        /// 添加新的上傳任务
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK = 10012;


        /// <summary>
        /// 通知开启SSID
        /// </summary>
        public const int CMD_C2S_AP_SSID = 10013;


        /// <summary>
        /// 传输功能不支持
        /// </summary>
        public const int CMD_C2S_FILE_TRANSFER_UNSUPPORTED = 10014;

        /// <summary>
        /// Phone-to-PC commands use the 10000 range and PC-to-phone commands the 20000 range. Any
        /// new command has to stay inside its range.
        /// </summary>
        public const int CMD_C2S_AP_OPEN = 10015;
        public const int CMD_C2S_AP_CLOSE = 10016;

        /// <summary>
        /// Values must stay unique within this class, because the receiver dispatches on the
        /// integer alone.
        /// </summary>
        public const int CMD_C2S_DISCONNECT_ACK = 10017;


        /// <summary>
        /// 通知pc端手机是否正在投屏
        /// </summary>
        public const int CMD_C2S_NOTIFY_IS_CASTING = 10018;

        //pc -> phone

        /// <summary>
        /// 接收到建立連線請求
        /// </summary>
        public const int CMD_S2C_HELLO_ACK = 20000;

        /// <summary>
        /// pc端本身主动断开连接
        /// </summary>
        public const int CMD_S2C_DISCONNECT = 20001;
        /// <summary>
        /// 投图
        /// </summary>
        public const int CMD_S2C_CAST = 20002;

        /// <summary>
        /// 终止某一次输入传输
        /// </summary>
        public const int CMD_S2C_CANCEL_FILE_TRANSFER_IN = 20003;

        /// <summary>
        /// 终止某一次上傳传输
        /// </summary>
        public const int CMD_S2C_CANCEL_FILE_TRANSFER_OUT = 20004;

        /// <summary>
        /// 重新投图
        /// </summary>
        public const int CMD_S2C_RECAST = 20005;
    }
}
