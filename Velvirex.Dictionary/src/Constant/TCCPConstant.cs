/*
 * Defines the TCCP protocol vocabulary: request and response headers, the protocol version, status
 * codes, port states, service names, connection-check and connection-type values, device-form
 * strings, and two-byte request codes. Several values appear in paired forms (enum and int, string
 * and byte array, int and string), so a change to one form must be matched in its partner. Request
 * codes group by their first byte; for example, every SYNC code starts with 0x06 and every CUSTOM
 * code with 0x07.
 */
namespace Velvirex.Dictionary.Constant
{
    public class TCCPConstant
    {
        /// <summary>
        /// AGREE is an alias of ACCEPT, so the two compare equal and ToString may show either name;
        /// CONNECT_CHECK_REFUSE and CONNECT_CHECK_ACCEPT repeat these values as plain ints.
        /// </summary>
        public enum CONNECT_CHECK
        {
            REFUSE = 0,
            ACCEPT = 1,
            AGREE = ACCEPT,
        }

        /// <summary>
        /// Each real type is a distinct power of two, so types can be combined and tested as bits;
        /// for example, PHONE_2_PC | SCAN is 10. UNKNOW, NSD_CONNECT_NONE and NSD_CONNECT_USB are
        /// aliases of existing values, and UNKNOWN is 0, which no bit test can detect.
        /// </summary>
        public enum NSD_CONNECT_TYPE
        {
            UNKNOWN = 0,
            PHONE_2_PC = 2,
            PC_2_PHONE = 4,
            SCAN = 8,
            USB = 16,
            SOCKET_DIRECT = 32,
            UNKNOW = UNKNOWN,
            NSD_CONNECT_NONE = UNKNOWN,
            NSD_CONNECT_USB = USB,
        }

        // TCCP 协议

        // HEADER
        public const string TCCP_HEADER = "TCCP";
        /// <summary>
        /// The response header differs from the request header, so the first four bytes tell the
        /// two apart; each _BYTES array must stay in step with its string.
        /// </summary>
        public const string TCCP_RESP_HEADER = "%%%%";
        public static readonly byte[] TCCP_HEADER_BYTES = { 0x54, 0x43, 0x43, 0x50 };
        public static readonly byte[] TCCP_RESP_HEADER_BYTES = { 0x25, 0x25, 0x25, 0x25 };

        // VERSION
        public const int TCCP_VERSION = 1;

        // TCCP status code
        public const int RESPONSE_CODE_SUCCESS = 200;
        /// <summary>
        /// 200 is the only success code, and 501 to 504 reject the message as a whole. The codes
        /// 12000 to 18000 step by 1000 in the same order as the request families 0x01 to 0x07, so
        /// subtracting 11 from the thousands gives the family; for example, 16000 gives 5, the
        /// QUERY codes.
        /// </summary>
        public const int RESPONSE_CODE_VERSION_INVALID = 501;
        public const int RESPONSE_CODE_TRANSMIT_TYPE_UNSUPPORTED = 502;
        public const int RESPONSE_CODE_DATA_TYPE_UNSUPPORTED = 503;
        public const int RESPONSE_CODE_PROTOCOL_UNSUPPORTED = 504;
        public const int RESPONSE_CODE_SETUP_FAILED = 12000;
        public const int RESPONSE_CODE_PLAY_FAILED = 13000;
        public const int RESPONSE_CODE_STOP_FAILED = 14000;
        public const int RESPONSE_CODE_MODIFY_FAILED = 15000;
        public const int RESPONSE_CODE_QUERY_FAILED = 16000;
        public const int RESPONSE_CODE_SYNC_FAILED = 17000;
        public const int RESPONSE_CODE_CUSTOME_FAILED = 18000;

        // PORT STATE
        public const int PORT_STATE_FINISH = 1;
        /// <summary>
        /// 0 is the default, so a newly zeroed int already reads as PORT_STATE_DEFAULT.
        /// </summary>
        public const int PORT_STATE_EXC = -1;
        public const int PORT_STATE_DEFAULT = 0;

        // SERVICE NAME
        public const string SERVICE_NAME_MAIN = "com.meldaria.main";
        public const string SERVICE_NAME_INFO = "com.meldaria.info";
        public const string SERVICE_NAME_INPUT = "com.meldaria.input";
        public const string SERVICE_NAME_FILE = "com.meldaria.file";
        public const string SERVICE_NAME_AUDIO = "com.meldaria.audio";
        public const string SERVICE_NAME_VIDEO = "com.meldaria.video";

        public const int MEDIA_TYPE_AUDIO = 0;
        public const int MEDIA_TYPE_VIDEO = 1;

        //  终端连接check相关
        public const int CONNECT_CHECK_REFUSE = 0;
        public const int CONNECT_CHECK_ACCEPT = 1;

        //phone rom
        public const string CONNECT_TYPE_PHONE_2_PC = "2";
        /// <summary>
        /// These are the NSD_CONNECT_TYPE values 2, 4, 8 and 16 written as decimal text;
        /// SOCKET_DIRECT has no string form here.
        /// </summary>
        public const string CONNECT_TYPE_PC_2_PHONE = "4";
        public const string CONNECT_TYPE_SCAN = "8";
        public const string CONNECT_TYPE_USB = "16";

        //oppo states
        public const string Straightplate = "0D";
        /// <summary>
        /// These are two-character uppercase hexadecimal strings, so a byte must be formatted the
        /// same way (0x0D as "0D") before comparing. "0D" and "0F" equal BLEConstant's phone type
        /// bytes 0x0D and 0x0F.
        /// </summary>
        public const string FoldHorizon = "0F";
        public const string FoldVertical = "13";
        public const string Pad = "12";


        /// <summary>
        /// REQUEST CODE
        /// </summary>

        public static readonly byte[] TCCP_VERSION_BYTES = { 0x01 };

        /// <summary>
        /// Each request code is two bytes, with the family first and the item second.
        /// TCCP_VERSION_BYTES above holds TCCP_VERSION as one byte and must change with it.
        /// </summary>
        public static readonly byte[] REQUEST_CODE_EX_CONFIG = { 0x00, 0x01 };

        public static readonly byte[] REQUEST_CODE_SETUP = { 0x01, 0x00 };

        public static readonly byte[] REQUEST_CODE_PLAY = { 0x02, 0x00 };

        public static readonly byte[] REQUEST_CODE_STOP = { 0x03, 0x00 };

        public static readonly byte[] REQUEST_CODE_MODIFY_ORITATION = { (byte)0x04, (byte)0x00 };

        public static readonly byte[] REQUEST_CODE_MODIFY_FPS = { 0x04, 0x01 };

        public static readonly byte[] REQUEST_CODE_QUERY_APP_LIST = { (byte)0x05, (byte)0x00 };

        public static readonly byte[] REQUEST_CODE_QUERY_NOTIFICATION = { (byte)0x05, (byte)0x01 };

        public static readonly byte[] REQUEST_CODE_SYNC_NOTIFICATION = { (byte)0x06, (byte)0x00 };

        public static readonly byte[] REQUEST_CODE_SYNC_APP_CLOSE = { 0x06, 0x01 };

        public static readonly byte[] REQUEST_CODE_SYNC_TOP_APP_CHANGE = { 0x06, 0x02 };

        public static readonly byte[] REQUEST_CODE_SYNC_PLAY_PAUSE = { 0x06, 0x03 };

        public static readonly byte[] REQUEST_CODE_SYNC_CLIPBOARD = { 0x06, 0x04 };
        /// <summary>
        /// 鼠标拖拽
        /// </summary>
        public static readonly byte[] REQUEST_CODE_SYNC_DRAG_EVENT = { (byte)0x06, (byte)0x05 };
        /// <summary>
        /// 内存信息
        /// </summary>
        public static readonly byte[] REQUEST_CODE_SYNC_MEMORY_SPACE = { (byte)0x06, (byte)0x14 };

        /// <summary>
        /// 自定义open notification
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_OPEN_NOTIFICATION = { (byte)0x07, (byte)0x00 };

        /// <summary>
        /// 自定义file transmit
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_FILE_TRANSMIT = { (byte)0x07, (byte)0x01 };

        /// <summary>
        /// 自定义clear notification
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_CLEAR_NOTIFICATION = { (byte)0x07, (byte)0x02 };

        /// <summary>
        /// 自定义open activity
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_OPEN_ACTIVITY = { 0x07, 0x03 };
        /// <summary>
        /// 自定义窗口分离
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_DETACH_WINDOW = { 0x07, 0x04 };

        /// <summary>
        /// 自定义手机传输文件
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_PHONETOPC_FILE = { 0x07, 0x05 };

        /// <summary>
        /// 自定义PC传输文件
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_PCTOPHONE_FILE = { 0x07, 0x07 };
        /// <summary>
        /// 自定义内存
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CUSTOM_MEMORY_SPACE = { 0x07, 0x09 };

        /// <summary>
        /// Teardown stands alone as family 0x08, between the custom family 0x07 and the 0x09
        /// family.
        /// </summary>
        public static readonly byte[] REQUEST_CODE_TEARDOWN = { (byte)0x08, (byte)0x00 };

        /// <summary>
        /// 附加端口
        /// </summary>
        public static readonly byte[] REQUEST_CODE_EX_PORT = { (byte)0x09, (byte)0x00 };

        public static readonly byte[] REQUEST_CODE_OPEN_AP = { (byte)0x09, (byte)0x01 };

        public static readonly byte[] REQUEST_CODE_DISPLAY_LOCK = { (byte)0x09, (byte)0x02 };

        public static readonly byte[] REQUEST_CODE_DISPLAY_SECURE = { (byte)0x09, (byte)0x03 };

        public static readonly byte[] REQUEST_CODE_NAVIGATIONSTATE = { (byte)0x09, (byte)0x04 };

        /// <summary>
        /// Items in family 0x09 are hex literals, so the item after 0x09 is 0x10 (decimal 16), not
        /// decimal 10; the last item in the group is 0x17.
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CONNECT_CONFIRM = { (byte)0x09, (byte)0x05 };
        /// <summary>
        /// 配置能力值
        /// </summary>
        public static readonly byte[] REQUEST_CODE_EX_ABILITY = { (byte)0x09, (byte)0x06 };

        /// <summary>
        /// sdk 端口配置
        /// </summary>
        public static readonly byte[] REQUEST_CODE_SDK_PORT = { (byte)0x09, (byte)0x07 };
        /// <summary>
        /// SOCKET 是否断连
        /// </summary>
        public static readonly byte[] REQUEST_CODE_SOCKET_DISCONNECT = { (byte)0x09, (byte)0x08 };
        /// <summary>
        /// P2P和SOCKET一起断连
        /// </summary>
        public static readonly byte[] REQUEST_CODE_P2PANDSOCKET_DISCONNECT = { (byte)0x09, (byte)0x09 };

        /// <summary>
        /// 互投
        /// </summary>
        public static readonly byte[] REQUEST_CODE_CONNECT_MIRROR = { (byte)0x09, (byte)0x10 };

        /// <summary>
        /// Socket心跳
        /// </summary>
        public static readonly byte[] REQUEST_CODE_SOCKET_HEARTBEAT = { (byte)0x09, (byte)0x11 };
        /// <summary>
        /// socket 互投断开
        /// </summary>
        public static readonly byte[] REQUEST_CODE_SCEEN_DISPLAY = { (byte)0x09, (byte)0x12 };
        /// <summary>
        /// 热点状态
        /// </summary>
        public static readonly byte[] REQUEST_CODE_NETSHARE_OPERATE = { (byte)0x09, (byte)0x13 };

        /// <summary>
        /// 手机网络改变时通知端上结束重新链接
        /// </summary>
        public static readonly byte[] REQUEST_CODE_PHONE_NETWORKCHANGE = { (byte)0x09, (byte)0x15 };

        /// <summary>
        /// 断开连接
        /// </summary>
        public static readonly byte[] REQUEST_DISCONNECT = { (byte)0x09, (byte)0x16 };

        /// <summary>
        /// 获取手机设备名
        /// </summary>
        public static readonly byte[] REQUEST_GETDEVICENAME = { (byte)0x09, (byte)0x17 };

    }
}
