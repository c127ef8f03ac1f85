namespace Velvirex.Dictionary.Constant
{
    public class IPCSocketConstant
    {
        /// <summary>
        /// Five bytes long where LocalSocketConstant uses four, so a parser must take the header
        /// length from the array it uses.
        /// </summary>
        public static readonly byte[] HEADER = new byte[] { (byte)'T', (byte)'e', (byte)'c', (byte)'n', (byte)'o' };
        #region 公共部分
        /// <summary>
        /// 请求建立连线
        /// </summary>
        public const int CMD_C2S_HELLO = 10000;
        /// <summary>
        /// 储存连接信息
        /// </summary>
        public const int CMD_C2S_STOREAGE = 10001;
        /// <summary>
        /// 断开连接
        /// </summary>
        public const int CMD_C2S_TEARDOWN = 10002;
        #endregion

        #region TWS专属部分
        /// <summary>
        /// 向PC发起Hello
        /// </summary>
        public const int CMD_TWS_HELLO = 110000;
        /// <summary>
        /// 向PC发起连接请求
        /// </summary>
        public const int CMD_TWS_SEARCHED = 110001;
        /// <summary>
        /// 向PC发起PC端显示
        /// </summary>
        public const int CMD_TWS_SHOWING = 110002;
        /// <summary>
        /// 向PC发起PC端消失通知
        /// </summary>
        public const int CMD_TWS_DISMISS = 110003;
        #endregion

        #region PC广播及用户选择后
        /// <summary>
        /// 通知PC开启，关闭和搜索BLE     
        /// 开启廣播 PSN == 1  格式：PSN,
        /// 关闭廣播 PSN == 0  格式：PSN,
        /// 搜索藍牙设备  PSN == 2  格式：PSN
        /// BLE分頻到目标手機設備時，停止搜索BLE  PSN == 3  格式：PSN​
        /// </summary>
        public const int CMD_C2S_STARTBLE = 20001;
        /// <summary>
        /// The 20001 to 20004 codes reuse numbers from LocalSocketConstant, so they are told apart
        /// only by the channel they arrive on.
        /// </summary>
        public const int CMD_C2S_STOPEBLE = 20002;
        public const int CMD_C2S_START_ADVERTISMENT = 20003;
        public const int CMD_C2S_STOP_ADVERTISMENT = 20004;
        /// <summary>
        /// Each acceptance source (BLE, NFC, USB) takes the next value in its thousand block: 40001
        /// to 40003 and 41001 to 41003.
        /// </summary>
        public const int CMD_C2S_BLE_SEARCH = 30001;
        /// <summary>
        /// 點擊投射后通知PC進行ble接收 json參數：Name, isTwo(是否在5G信道 是为true 否为false), Mac, ModelId
        /// </summary>
        public const int CMD_C2S_BLE_ACCEPT = 40001; //PC端启用监测BLE传输数据
        public const int CMD_C2S_NFC_ACCEPT = 40002; //PC端启用监测NFC传输数据

        public const int CMD_C2S_USB_ACCEPT = 40003;

        /// <summary>
        /// 彈窗接受選項
        /// </summary>
        public const int CMD_C2S_CONFIRM_BLE_ACCEPT = 41001;

        public const int CMD_C2S_CONFIRM_NFC_ACCEPT = 41002;

        public const int CMD_C2S_CONFIRM_USB_ACCEPT = 41003;
        /// <summary>
        /// 收到手机发送的WIFI P2P信息
        /// </summary>
        public const int CMD_C2S_BLE_RECIRVE = 90001;

        /// <summary>
        /// PC端请求断开链接已经连接的手机设备
        /// </summary>
        public const int CMD_C2S_DISCONNECT = 99999;

        /// <summary>
        /// 等待手机扫描
        /// </summary>
        public const int CMD_C2S_P2PSTART = 88888;

        /// <summary>
        /// 拒绝设备连接
        /// 发送用户实际点击的设备信息。
        /// 但是如果传0的话，代表对前一个连接设备的拒绝处理无效。仅等待新设备进行连接。
        /// </summary>
        public const int CMD_C2S_TARGETDEVICE = 50001;

        /// <summary>
        /// 同意连接
        /// </summary>
        public const int CMD_C2S_REQUESTAGREE = 50101;

        /// <summary>
        /// 拒绝连接
        /// </summary>
        public const int CMD_C2S_REQUESTREJECT = 50102;


        /// <summary>
        /// The USB agree and reject codes 50011 and 50012 sit apart from the 50101 and 50102 pair.
        /// </summary>
        public const int CMD_C2S_USB_REQUESTAGREE = 50011;


        public const int CMD_C2S_USB_REQUESTREJECT = 50012;
        /// <summary>
        /// 收到手机发送的1.0.0.3版本的通知信息
        /// </summary>
        public const int CMD_C2S_TARGETDEVICE_0003 = 50201;

        /// <summary>
        /// 收到手机发送的1.0.0.2版本的通知信息
        /// </summary>
        public const int CMD_C2S_TARGETDEVICE_0002 = 50202;

        /// <summary>
        /// Must stay distinct from the 50xxx codes around it, since dispatch is done on the value
        /// alone.
        /// </summary>
        public const int CMD_C2S_NFC_WIRECTNFC = 50013;

        /// <summary>
        /// p2p启动摄像头流程，接近设备中途夭折了，进入重置流程，包括关闭下面的p2p，然后开启等待BLE传输数据的行为
        /// </summary>
        public const int CMD_C2S_P2PABORT_RESETBLE = 50203;
        #endregion
    }
}
