/*
 * Runs the PC side of a TCCP socket session with a phone. A process-wide singleton owns one
 * TcpClient and a BinaryReader and BinaryWriter over its stream. A receive loop parses each
 * incoming message with TccpReceiverUtil and dispatches on its request code, and small Send
 * methods write replies through TccpSenderUtil. A session starts in one of three ways: Connect
 * dials out, ReadAfterConnect takes an already accepted socket (both run TccpClientRun on a new
 * thread), and ReadAfterReConnect runs a similar loop on the caller's thread. The handlers cover
 * ability exchange, SDK port, connect confirmation, socket disconnect and heartbeat, and each
 * writes its results into SupplyProperties.Instance.currentPhone so later handlers and other
 * components can read them; a one-second timer counts down a heartbeat deadline that incoming
 * messages reset.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;
using Velvirex.Helper.TCCP;
using Velvirex.Helper.TCCP.Models;
using Velvirex.Helper.TCCP.Models.Local;
using static Velvirex.Helper.TCCP.Models.SupplyProperties;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.ConnectCore.gRpc;
using gSystemService.Protos;
using Velvirex.ConnectCore.mDNS;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary.Entity;
using Velvirex.Dictionary.NFBD;

namespace Velvirex.ConnectCore
{
    /// <summary>
    /// Single instance reached through Instance; its fields describe one socket session at a time,
    /// and starting a new session replaces the client, stream, reader, writer and thread references
    /// in place.
    /// </summary>
    public class TccpClientHelper
    {
        /// <summary>
        /// Created lazily by Instance; obj below is the lock used only for that creation.
        /// </summary>
        static private TccpClientHelper _instance = null;
        static readonly object obj = new object();

        /// <summary>
        /// Current socket, replaced by each Connect or ReadAfter call; null until the first one,
        /// which IsTccpClientConnect reports as not connected.
        /// </summary>
        private TcpClient _tcpClient;
        private NetworkStream _networkStream;
        /// <summary>
        /// Reader and writer wrap the same NetworkStream; the reader feeds the receive loops, the
        /// writer every Send method, which all skip sending while it is null.
        /// </summary>
        private BinaryReader _reader;
        private BinaryWriter _writer;

        /// <summary>
        /// Thread running TccpClientRun for sessions started by Connect or ReadAfterConnect;
        /// StopReceivMessage aborts it.
        /// </summary>
        private Thread _clientRunThread;

        /// <summary>
        /// Ability list from the phone's most recent ability exchange; null until one arrives, and
        /// set back to null if that parse returns null. While it names the heartbeat service, every
        /// parsed message restarts the watchdog countdown.
        /// </summary>
        public TccpExAbilityModel exAbilityModel;

        /// <summary>
        /// Tag put on phones whose confirmation goes through the agree dialog;
        /// SendConnectConfirmResponseByDialog acts only when given this same value back.
        /// </summary>
        private const string TccpdeviceId = "5m9ft4P4mdq8";

        /// <summary>
        /// Carries the port the phone reported in its SDK port message, raised as the last step of
        /// that handler.
        /// </summary>
        public delegate void OnTccpSdkPortEvent(int sdkPort);
        public event OnTccpSdkPortEvent OnTccpSdkPort; //手机端的sdk服务端口

        /// <summary>
        /// Raised with AGREE or REFUSE from the confirm handlers; brand and device name come from
        /// what the SDK port step stored on currentPhone.
        /// </summary>
        public delegate void OnConnectConfirmEvent(TCCPConstant.CONNECT_CHECK accept, TCCPConstant.NSD_CONNECT_TYPE connectType,
            string brandName, string deviceName, string mac, int screenSelector);
        public event OnConnectConfirmEvent OnConnectConfirm; //连接确认事件

        /// <summary>
        /// Raised after the SDK port step when the connect type reported by the phone maps to SCAN.
        /// </summary>
        public delegate void OnScanQrCodeSuccessEvent();
        public event OnScanQrCodeSuccessEvent OnScanQrCodeSuccess;
        /// <summary>
        /// Cleared by SendNetWorkShareOperateRequest and set by the reader thread when the phone's
        /// operate response arrives; volatile because GetReceivedNetWorkShareOperateResponse polls
        /// it from another thread.
        /// </summary>
        private volatile bool receivedNetWorkShareOperateResponse = false;
        /// <summary>
        /// Success value carried by that response; only meaningful once the flag above is true.
        /// </summary>
        private volatile bool isNetWorkShareOpenSuccess = false;

        /// <summary>
        /// Session direction. Connect and the ReadAfter methods set it, the phone's SDK port
        /// message then overwrites it, and it picks the confirm behaviour and is sent with every
        /// confirm response.
        /// </summary>
        private TCCPConstant.NSD_CONNECT_TYPE _connectType = TCCPConstant.NSD_CONNECT_TYPE.UNKNOW;

        /// <summary>
        /// Heartbeat deadline in seconds that KickDog loads; static, so a value changed by a
        /// heartbeat message carries over into later sessions.
        /// </summary>
        static private int SECONDTIME = 22;
        /// <summary>
        /// Seconds left before a heartbeat timeout is logged. Only the timer tick that finds
        /// exactly 0 logs and sets -1; below zero the value just keeps falling, so no further
        /// timeout is logged until KickDog loads it again.
        /// </summary>
        static private int DogbarkTime = -1;
        static readonly object Dogobj = new object();
        /// <summary>
        /// Ticks once per second for the singleton's lifetime, calling HeartbeatOvertime.
        /// </summary>
        private System.Threading.Timer WatchDog;

        public static TccpClientHelper Instance
        {
            get
            {
                // Double-checked creation: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both saw null from creating
                // two instances.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TccpClientHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private TccpClientHelper()
        {
            // Due time zero makes the first tick run at once; with DogbarkTime starting at -1,
            // ticks only decrement it until the first KickDog.
            WatchDog = new Timer(HeartbeatOvertime, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Dials the phone synchronously and starts the reader thread. If connecting or opening the
        /// stream throws, the error is logged and no thread starts; _tcpClient is left holding the
        /// unconnected client, so IsTccpClientConnect returns false. Unlike the ReadAfter methods,
        /// it does not close a previously connected socket first.
        /// </summary>
        public void Connect(string ip, int port, TCCPConstant.NSD_CONNECT_TYPE connectType)
        {
            Log.DTccp("Connect ip:{0}, port:{1}, connectType:{2}", ip, port, connectType);
            // Set before dialing so handlers see the requested direction until the phone's SDK
            // port message replaces it.
            this._connectType = connectType;

            this._tcpClient = new TcpClient();
            try
            {
                this._tcpClient.Connect(ip, port);
                _networkStream= this._tcpClient.GetStream();

                this._writer = new BinaryWriter(this._networkStream);
                this._reader = new BinaryReader(this._networkStream);

                this._clientRunThread = new Thread(this.TccpClientRun);
                // The reader travels as the thread argument; TccpClientRun casts it back to
                // BinaryReader.
                this._clientRunThread.Start(_reader);
            }
            catch (Exception e)
            {
                Log.E("connect socket failed: {0} {1}", e.Message, e.StackTrace);
            }

        }
        /*
         * 正常情况下，先由C 发起，所以read方法在Connect里面
         * 但是少数手机nsdmanager
         * 会同时握手，导致的失败情况，所以可能是C扫描，但发起方是手机。
         */
        public void ReadAfterConnect(TcpClient tcpClient, TCCPConstant.NSD_CONNECT_TYPE connectType)
        {
            // Adopts a TcpClient the caller already holds instead of dialing, then starts reading
            // on a new thread exactly as Connect does.
            Log.DTccp("ReadAfterConnect connectType:{0}", connectType);
            Log.DTag("Performance", "start socket exchange with phone");
            this._connectType = connectType;

            // A still-connected earlier socket is closed first so only one session stays open;
            // Disconnect also resets the watchdog so the old deadline does not carry over.
            if (_tcpClient != null && _tcpClient.Connected) 
            {
                Disconnect();
            }
            this._tcpClient = tcpClient;
            try
            {
                this._networkStream = this._tcpClient.GetStream();
                this._writer = new BinaryWriter(this._networkStream);
                this._reader = new BinaryReader(this._networkStream);

                this._clientRunThread = new Thread(this.TccpClientRun);
                this._clientRunThread.Start(_reader);
            } catch (Exception e) {
                Log.E("connect socket failed: {0} {1}", e.Message, e.StackTrace);
            }

        }

        /// <summary>
        /// Maps the phone's device type code to a form factor; any other code, null included, falls
        /// to the discard arm and yields NONE. The SDK port step uses it only while phoneType is
        /// still NONE after the ability exchange.
        /// </summary>
        public PCConnectDeviceType GetPCConnectDeviceType(string deviceType) 
        {
            return deviceType switch 
            {
                "0F" => PCConnectDeviceType.POCKET,
                "13" => PCConnectDeviceType.ROLLABLE,
                "12" => PCConnectDeviceType.FOLD,
                _ => PCConnectDeviceType.NONE,
            };
        }

        /// <summary>
        /// Maps the phone's connect type, an integer in decimal text, onto both _connectType and
        /// the name stored on currentPhone. For example an SDK port value of 4 becomes "4" and
        /// selects PC_2_PHONE, while a value such as 3 matches no case and gives UNKNOW.
        /// </summary>
        public void SetCurrentPhoneConnectType(string connectType) {
            switch (connectType) 
            {
                case "2":
                    this._connectType = TCCPConstant.NSD_CONNECT_TYPE.PHONE_2_PC;
                    SupplyProperties.Instance.currentPhone.connectType = "PHONE_2_PC";
                    break;
                case "4":
                    this._connectType = TCCPConstant.NSD_CONNECT_TYPE.PC_2_PHONE;
                    SupplyProperties.Instance.currentPhone.connectType = "PC_2_PHONE";
                    break;
                case "8":
                    this._connectType = TCCPConstant.NSD_CONNECT_TYPE.SCAN;
                    SupplyProperties.Instance.currentPhone.connectType = "SCAN";
                    break;
                case "16":
                    this._connectType = TCCPConstant.NSD_CONNECT_TYPE.USB;
                    SupplyProperties.Instance.currentPhone.connectType = "USB";
                    break;
                default:
                    this._connectType = TCCPConstant.NSD_CONNECT_TYPE.UNKNOW;
                    SupplyProperties.Instance.currentPhone.connectType = "UNKNOW";
                    break;
            }
        }

        /// <summary>
        /// Reads a session on the calling thread; it starts no thread and returns only when the
        /// connection stops reporting connected or a read throws. Compared with TccpClientRun:
        /// confirm requests are always agreed without the dialog path, a confirm response without
        /// remember does not clear a saved choice, socket disconnect messages do not start casting,
        /// network change messages are only logged, and device name requests are not answered.
        /// </summary>
        public void ReadAfterReConnect(TcpClient tcpClient, TCCPConstant.NSD_CONNECT_TYPE connectType)
        {
            Log.DTccp("ReadAfterReConnect connectType:{0}", connectType);
            Log.DTag("Performance", "start socket exchange with phone");
            this._connectType = connectType;

            if (_tcpClient != null && _tcpClient.Connected) {
                Disconnect();
            }
            this._tcpClient = tcpClient;
            try
            {
                this._networkStream = tcpClient.GetStream();
                this._writer = new BinaryWriter(this._networkStream);
                this._reader = new BinaryReader(tcpClient.GetStream());
                Log.DTccp("TccpClientRun 等待手机socket消息");

                // Held in a local so the loop keeps using this reader even if a later session
                // replaces _reader.
                var reader = this._reader;

                // Connected reflects the last socket operation, so the loop notices a drop only
                // after a read or close has revealed it.
                while (tcpClient.Connected)
                {

                    // Reads one message from the stream; a null result is passed over without any
                    // action.
                    TccpCommonRequestParseResult tccpCommonRequestParseResult = TccpReceiverUtil.TccpCommonProtocolParser(reader);

                    if (tccpCommonRequestParseResult != null)
                    {
                        // Any parsed message counts as a sign of life, but only after the phone
                        // has advertised the heartbeat service in an earlier ability exchange.
                        if (exAbilityModel != null)
                        {
                            if (exAbilityModel.contents.Exists(t => t.servicename == "com.meldaria.heartbeat"))
                            {
                                KickDog();
                            }
                        }
                        // Ability exchange: the list replaces exAbilityModel, sets phoneType from
                        // the folding video service, restarts the watchdog if heartbeat is listed,
                        // is stored on currentPhone, and is answered.
                        if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_EX_ABILITY))
                        {
                            Log.ETccp("交换能力: {0}", tccpCommonRequestParseResult.payloadJson);
                            TccpExAbilityModel tccpExAbilityModel = TccpModelParseUtil.ParseExAbilityModel(tccpCommonRequestParseResult.payloadJson);
                            exAbilityModel = tccpExAbilityModel;
                            // POCKET is chosen here, before the SDK port step, which only fills
                            // phoneType from the device type code while it is still NONE, so the
                            // ability list wins over the code.
                            if (tccpExAbilityModel != null && tccpExAbilityModel.contents.Exists(t => t.servicename == "com.meldaria.video_support_folding"))
                            {
                                SupplyProperties.Instance.currentPhone.phoneType = PCConnectDeviceType.POCKET;
                            }
                            else 
                            {
                                SupplyProperties.Instance.currentPhone.phoneType = PCConnectDeviceType.NONE;
                            }
                            if (tccpExAbilityModel != null)
                            {
                                if (tccpExAbilityModel.contents.Exists(t => t.servicename == "com.meldaria.heartbeat"))
                                {
                                    KickDog();
                                }
                            }
                            if (tccpExAbilityModel != null)
                            {
                                SupplyProperties.Instance.currentPhone.contents = tccpExAbilityModel.contents;
                            }
                            // The response goes out even when the ability payload did not parse.
                            SendExAbilityResponse();

                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SDK_PORT))
                        {
                            Log.ETccp("sdk端口: {0}", tccpCommonRequestParseResult.payloadJson);
                            TccpSdkPortModel tccpSdkPortModel = TccpModelParseUtil.ParseSdkPortModel(tccpCommonRequestParseResult.payloadJson);
                            // Identity fields are stored before anything else because the confirm
                            // event and the remember handling later read brand, device name and
                            // mac from currentPhone.
                            SupplyProperties.Instance.currentPhone.brandName = tccpSdkPortModel.brandName;
                            SupplyProperties.Instance.currentPhone.deviceName = tccpSdkPortModel.deviceName;
                            SupplyProperties.Instance.currentPhone.port = tccpSdkPortModel.port;
                            SupplyProperties.Instance.currentPhone.mac = tccpSdkPortModel.mac;
                            SupplyProperties.Instance.currentPhone.modelId = tccpSdkPortModel.modelId;
                            AppModel.connectType = tccpSdkPortModel.connectType;
                            if (SupplyProperties.Instance.currentPhone.phoneType == PCConnectDeviceType.NONE) 
                            {
                                SupplyProperties.Instance.currentPhone.phoneType = GetPCConnectDeviceType(tccpSdkPortModel.deviceType);
                            }
                            int sdkConnectType = tccpSdkPortModel.connectType;
                            // Replaces the direction passed in by the caller with the one the
                            // phone reports, so the checks below follow the phone's value.
                            SetCurrentPhoneConnectType(sdkConnectType.ToString());
                            SendSdkPortResponse();
                            // For PC_2_PHONE and SCAN sessions the PC asks the phone to confirm;
                            // the phone's answer later arrives as a confirm response and is
                            // handled in the non-request branch below.
                            if (_connectType == TCCPConstant.NSD_CONNECT_TYPE.PC_2_PHONE || _connectType == TCCPConstant.NSD_CONNECT_TYPE.SCAN)
                            {
                                SendConnectConfirmRequest();
                            }

                            if (_connectType == TCCPConstant.NSD_CONNECT_TYPE.SCAN) 
                            { 
                                OnScanQrCodeSuccess?.Invoke();
                            }

                            // Raised last, after the SDK port response and any confirm request
                            // have been written.
                            OnTccpSdkPort?.Invoke(tccpSdkPortModel.port);

                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_CONNECT_CONFIRM))
                        {
                            //连接确认请求/响应
                            if (tccpCommonRequestParseResult.isRequest)
                            {
                                // Confirm request from the phone, agreed at once here: the state
                                // moves to Agree then Success on both the gRPC client and
                                // currentPhone, and the event carries the mac and screen selector
                                // from the request.
                                Log.ETccp("收到连接确认请求: {0}", tccpCommonRequestParseResult.payloadJson);
                                TccpConnectConfirmModel tccpConnectConfirmModel = TccpModelParseUtil.ParseConnectConfirmModel(tccpCommonRequestParseResult.payloadJson);
                                SendConnectConfirmResponse(true);
                                gRpcClient.Instance.UpdateConnectState("Agree");
                                SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                                gRpcClient.Instance.UpdateConnectState("Success");
                                SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                                OnConnectConfirm?.Invoke(TCCPConstant.CONNECT_CHECK.AGREE, _connectType,
                                    SupplyProperties.Instance.currentPhone.brandName, SupplyProperties.Instance.currentPhone.deviceName,
                                    tccpConnectConfirmModel.mac, tccpConnectConfirmModel.screenSelector);
                            }
                            else
                            {
                                Log.ETccp("收到连接确认响应: {0}", tccpCommonRequestParseResult.payloadJson);
                                TccpConnectConfirmResponseModel tccpConnectConfirmResponseModel = TccpModelParseUtil.ParseConnectConfirmResponseModel(tccpCommonRequestParseResult.payloadJson);
                                // AGREE asks the phone to keep the socket with heartbeats
                                // (disconnect false, heartbeat true); any other answer asks it to
                                // drop the socket (true, false).
                                if (tccpConnectConfirmResponseModel.connectCheck == (int)TCCPConstant.CONNECT_CHECK.AGREE)
                                {
                                    SendSocketDisconnectRequest(false, true);
                                }
                                else
                                {
                                    SendSocketDisconnectRequest(true, false);
                                }

                                if (tccpConnectConfirmResponseModel.isRemember)
                                {
                                    // The remember choice is stored against the mac saved by the
                                    // SDK port step.
                                    SavePhoneRememberOrRefuse(SupplyProperties.Instance.currentPhone.mac);
                                }

                                // Only REFUSE and AGREE update state and raise the event; any
                                // other value stops after the disconnect request and remember
                                // handling.
                                switch (tccpConnectConfirmResponseModel.connectCheck)
                                {
                                    case (int)TCCPConstant.CONNECT_CHECK.REFUSE:
                                        gRpcClient.Instance.UpdateConnectState("Refuse");
                                        SupplyProperties.Instance.currentPhone.connectStatus = "Refuse";
                                        OnConnectConfirm?.Invoke(TCCPConstant.CONNECT_CHECK.REFUSE, _connectType,
                                            SupplyProperties.Instance.currentPhone.brandName, SupplyProperties.Instance.currentPhone.deviceName,
                                            SupplyProperties.Instance.currentPhone.mac, tccpConnectConfirmResponseModel.screenSelector);
                                        break;
                                    case (int)TCCPConstant.CONNECT_CHECK.AGREE:
                                        gRpcClient.Instance.UpdateConnectState("Agree");
                                        SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                                        gRpcClient.Instance.UpdateConnectState("Success");
                                        SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                                        OnConnectConfirm?.Invoke(TCCPConstant.CONNECT_CHECK.AGREE, _connectType,
                                            SupplyProperties.Instance.currentPhone.brandName, SupplyProperties.Instance.currentPhone.deviceName,
                                            SupplyProperties.Instance.currentPhone.mac, tccpConnectConfirmResponseModel.screenSelector);
                                        break;
                                }
                            }
                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT))
                        {
                            // Request from the phone: the reply echoes both flags. If it asks to
                            // disconnect, StopReceivMessage is called; otherwise the loop moves on
                            // to the next message.
                            if (tccpCommonRequestParseResult.isRequest)
                            {
                                Log.ETccp("收到Socket Disconnect request: {0}", tccpCommonRequestParseResult.payloadJson);
                                Log.DTag("Performance", "last socket message");
                                TccpSocketDisconnectModel tccpSocketDisconnectModel = TccpModelParseUtil.ParseSocketDisconnectModel(tccpCommonRequestParseResult.payloadJson);
                                SendSocketDisconnectResponse(tccpSocketDisconnectModel.isDisconnect, tccpSocketDisconnectModel.isStartHeartbeat);
                                if (tccpSocketDisconnectModel.isDisconnect)
                                {
                                    StopReceivMessage();
                                } else if (!tccpSocketDisconnectModel.isStartHeartbeat) {
                                    continue;
                                }
                            }
                            else
                            {
                                // Response to a disconnect request this side sent earlier; a
                                // positive isDisconnect closes the socket through Disconnect.
                                Log.ETccp("收到Socket Disconnect response: {0}", tccpCommonRequestParseResult.payloadJson);
                                Log.DTag("Performance", "last socket message");
                                TccpSocketDisconnectModel tccpSocketDisconnectModel = TccpModelParseUtil.ParseSocketDisconnectModel(tccpCommonRequestParseResult.payloadJson);
                                if (tccpSocketDisconnectModel.isDisconnect)
                                {
                                    Disconnect();
                                } else if (!tccpSocketDisconnectModel.isStartHeartbeat) {
                                    continue;
                                }

                            }
                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SOCKET_HEARTBEAT))
                        {
                            //心跳，如果手机端发送time interval过来，则修改
                            Log.ETccp("收到Socket 心跳");
                            // The reply is written before the payload is parsed, so the phone gets
                            // an answer even if the interval cannot be read.
                            SendHeartbeat(true);
                            // The interval arrives in milliseconds, and the cast applies before
                            // the integer division, so 15000 gives 15 seconds and anything under
                            // 1000 gives 0. The new value takes effect at the next KickDog.
                            SECONDTIME = (int)TccpModelParseUtil.HeartbeatInterval(tccpCommonRequestParseResult.payloadJson).heartbeatInterval / 1000;
                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SCEEN_DISPLAY))
                        {
                            if (tccpCommonRequestParseResult.isRequest)
                            {
                                // Receipt is acknowledged before parsing; the lock state is then
                                // stored on currentPhone and handed to TccpCastUtil.
                                SendReceiveSuccess(true);
                                TccpDisplayModel tccpDisplayModel = TccpModelParseUtil.ONOFFStateIntModel(tccpCommonRequestParseResult.payloadJson);
                                Log.ETccp("收到锁屏模块请求--{0}", tccpDisplayModel.lockScreen.ToString());
                                SupplyProperties.Instance.currentPhone.isRecDisplaylock = tccpDisplayModel.lockScreen;
                                TccpCastUtil.AutoSendDisplayLock(tccpDisplayModel.lockScreen);
                            }
                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_PHONE_NETWORKCHANGE))
                        {
                            TccpNetWorkShareChangeModel tccpNetWorkShareChangeModel = TccpModelParseUtil.NetWorkShareChangeModel(tccpCommonRequestParseResult.payloadJson);
                            Log.ETccp("收到手机端告知网络共享状态发生变化--{0}", tccpNetWorkShareChangeModel.HotspotStatus.ToString());
                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE))
                        {
                            // Only the phone's response is handled; setting these flags ends the
                            // wait in GetReceivedNetWorkShareOperateResponse.
                            if (!tccpCommonRequestParseResult.isRequest)
                            {
                                NetWorkShareOperateModel tccpNetOperateResponse = TccpModelParseUtil.NetWorkShareOperateModel(tccpCommonRequestParseResult.payloadJson);
                                Log.ETccp("手机网络共享打开状态 {0}", tccpNetOperateResponse.isSuccess);
                                receivedNetWorkShareOperateResponse = true;
                                isNetWorkShareOpenSuccess = tccpNetOperateResponse.isSuccess;
                            }
                        }
                        else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_DISCONNECT))
                        {
                            if (tccpCommonRequestParseResult.isRequest)
                            {
                                // Phone-initiated disconnect: local discovery and the local socket
                                // server are told to disconnect, advertising restarts only while
                                // the PC manager shows its QR page, and the hotspot is turned off
                                // through the system service.
                                DiscoverLocalNetHelper.Instance.DisconnectAsync();
                                LocalSocketServerHelper.Instance.SendDisconnect(0);
                                if (SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage)
                                {
                                    NFBDHelper.Instance.SecularStartAdvertisment();
                                }
                                gRpcClient.Instance.SystemServiceClient.TurnOffHotspot(new TurnOffHotspotRequest());
                            }
                        }
                    }
                }

                // Reached when the socket stops reporting connected; exceptions go to the catch
                // below instead, which logs them and also ends reading.
                Log.DTccp("TccpClientRun thread end");
            }
            catch (Exception e)
            {
                Log.E("connect socket failed: {0} {1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Aborts the reader thread started by Connect or ReadAfterConnect without closing the
        /// socket; when called from TccpClientRun, that thread is the current one.
        /// </summary>
        public void StopReceivMessage()
        {
            Log.D("TccpClientHelper StopReceivMessage");
            this._clientRunThread?.Abort();
        }

        /// <summary>
        /// Closes the current socket and sets the watchdog counter to -1 so no timeout is logged
        /// for the closed session. The stream, reader and writer fields keep their objects, so a
        /// later Send through the old writer can raise ObjectDisposedException, which the Send
        /// methods catch and log.
        /// </summary>
        public void Disconnect()
        {
            Log.D("TccpClientHelper Disconnect");
            try 
            { 
                Log.DTccp("Dispose WatchDog");
                DogbarkTime = -1;
                _tcpClient?.Close();
            } catch (Exception e) 
            {
                Log.D("TccpClientHelper disconnect exception: {0}", e.Message);
            }
        }

        void TestRun()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(2000);
                Log.D("连接状态: {0}", _tcpClient.Connected);
                SendConnectConfirmRequest();
            }
        }
        /// <summary>
        /// False when no socket has been created yet; otherwise Socket.Connected rules apply, so
        /// the answer reflects the state as of the last I/O.
        /// </summary>
        public bool IsTccpClientConnect()
        {
            if (this._tcpClient == null)
            {
                return false;
            }
            else
            {
                return this._tcpClient.Connected;
            }
        }

        /// <summary>
        /// Thread body for sessions started by Connect or ReadAfterConnect, receiving its
        /// BinaryReader as the argument. Its handlers share state with the rest of the class: they
        /// update exAbilityModel, _connectType, SECONDTIME, the watchdog and the network share
        /// flags, and write SupplyProperties.Instance.currentPhone for other components.
        /// </summary>
        private void TccpClientRun(object obj)
        {
            Log.DTccp("TccpClientRun 等待手机socket消息");

            var reader = (BinaryReader)obj;
            // Captured once so the loop watches the socket this thread was started for, even after
            // a new session replaces _tcpClient.
            var tcpClient = this._tcpClient;

            while (tcpClient.Connected)
            {
                
                TccpCommonRequestParseResult tccpCommonRequestParseResult = TccpReceiverUtil.TccpCommonProtocolParser(reader);

                if (tccpCommonRequestParseResult != null)
                {
                    if (exAbilityModel != null)
                    {
                        // As in ReadAfterReConnect, any parsed message restarts the countdown once
                        // heartbeat has been advertised.
                        if (exAbilityModel.contents.Exists(t => t.servicename == "com.meldaria.heartbeat"))
                        {
                            KickDog();
                        }
                    }
                    if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_EX_ABILITY))
                    {
                        Log.ETccp("交换能力: {0}", tccpCommonRequestParseResult.payloadJson);
                        TccpExAbilityModel tccpExAbilityModel = TccpModelParseUtil.ParseExAbilityModel(tccpCommonRequestParseResult.payloadJson);
                        exAbilityModel = tccpExAbilityModel;
                        // The folding video service marks the phone as POCKET; the SDK port step
                        // below only overrides NONE.
                        if (tccpExAbilityModel != null && tccpExAbilityModel.contents.Exists(t => t.servicename == "com.meldaria.video_support_folding"))
                        {
                            SupplyProperties.Instance.currentPhone.phoneType = PCConnectDeviceType.POCKET;
                        }
                        else 
                        {
                            SupplyProperties.Instance.currentPhone.phoneType = PCConnectDeviceType.NONE;
                        }

                        if (tccpExAbilityModel != null)
                        {
                            if (tccpExAbilityModel.contents.Exists(t => t.servicename == "com.meldaria.heartbeat"))
                            {
                                KickDog();
                            }
                        }
                        if (tccpExAbilityModel != null)
                        {
                            SupplyProperties.Instance.currentPhone.contents = tccpExAbilityModel.contents;
                        }
                        SendExAbilityResponse();
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SDK_PORT))
                    {
                        Log.ETccp("sdk端口: {0}", tccpCommonRequestParseResult.payloadJson);
                        // The stored brand, device name and mac feed the confirm event and the
                        // remember handling in later messages.
                        TccpSdkPortModel tccpSdkPortModel = TccpModelParseUtil.ParseSdkPortModel(tccpCommonRequestParseResult.payloadJson);
                        SupplyProperties.Instance.currentPhone.brandName = tccpSdkPortModel.brandName;
                        SupplyProperties.Instance.currentPhone.deviceName = tccpSdkPortModel.deviceName;
                        SupplyProperties.Instance.currentPhone.port = tccpSdkPortModel.port;
                        SupplyProperties.Instance.currentPhone.mac = tccpSdkPortModel.mac;
                        SupplyProperties.Instance.currentPhone.modelId = tccpSdkPortModel.modelId;
                        AppModel.connectType = tccpSdkPortModel.connectType;
                        if (SupplyProperties.Instance.currentPhone.phoneType == PCConnectDeviceType.NONE) 
                        {
                            SupplyProperties.Instance.currentPhone.phoneType = GetPCConnectDeviceType(tccpSdkPortModel.deviceType);
                        }
                        int connectType = tccpSdkPortModel.connectType;
                        // Worked cases: a reported 8 maps to SCAN, so a confirm request is sent
                        // and OnScanQrCodeSuccess fires; a reported 2 maps to PHONE_2_PC, where
                        // neither happens.
                        SetCurrentPhoneConnectType(connectType.ToString());
                        SendSdkPortResponse();
                        if (_connectType == TCCPConstant.NSD_CONNECT_TYPE.PC_2_PHONE || _connectType == TCCPConstant.NSD_CONNECT_TYPE.SCAN)
                        {
                            SendConnectConfirmRequest();
                        }

                        if (_connectType == TCCPConstant.NSD_CONNECT_TYPE.SCAN)
                        {
                            OnScanQrCodeSuccess?.Invoke();
                        }

                        OnTccpSdkPort?.Invoke(tccpSdkPortModel.port);

                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_CONNECT_CONFIRM))
                    {
                        //连接确认请求/响应
                        if (tccpCommonRequestParseResult.isRequest)
                        {

                            // Confirm request from the phone. For PHONE_2_PC sessions the reply
                            // depends on what is known about the phone; other directions are
                            // agreed at once.
                            Log.DTccp("收到连接确认请求: {0}", tccpCommonRequestParseResult.payloadJson);
                            TccpConnectConfirmModel tccpConnectConfirmModel = TccpModelParseUtil.ParseConnectConfirmModel(tccpCommonRequestParseResult.payloadJson);
                            if (_connectType == TCCPConstant.NSD_CONNECT_TYPE.PHONE_2_PC)
                            {
                                Log.DTccp("TccpConnectConfirmModel mac: {0}", tccpConnectConfirmModel.mac);
                                // Looks up the phone recorded over Bluetooth by the mac in the
                                // request; null when no record exists.
                                PhoneSearched phone = NFBDHelper.Instance.GetBlePhoneSearched(tccpConnectConfirmModel.mac);
                                // A Bluetooth record with a non-empty version whose encrypt
                                // request is "accept" goes to the agree dialog. No confirm
                                // response is written on this path;
                                // SendConnectConfirmResponseByDialog writes it when called with
                                // the deviceId set here.
                                if (phone != null && phone?.version != "" && phone?.encrypt?.Request == "accept")
                                {
                                    phone.deviceId = TccpdeviceId;
                                    // Run on the thread pool so the gRPC dialog call does not hold
                                    // up the reader loop.
                                    Task.Run(() =>
                                    {
                                        gRpcClient.Instance.ShowAgreeConnectDialog(phone);
                                    });
                                }
                                else if (!AppUtil.IsPhoneConnectedThisBoot() && SupplyProperties.Instance.currentPhone.phoneIp.ToUpper().Contains("192.168.137."))
                                {
                                    // Reached on a phone not yet connected this boot whose IP
                                    // contains the given prefix: with no Bluetooth record it is
                                    // agreed at once, otherwise the dialog is shown and the first
                                    // connection time is recorded.
                                    if (phone == null)
                                    {
                                        gRpcClient.Instance.UpdateConnectState("Agree");
                                        SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                                        gRpcClient.Instance.UpdateConnectState("Success");
                                        SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                                        SendConnectConfirmResponse(true);
                                    }
                                    else
                                    {
                                        phone.deviceId = TccpdeviceId;

                                        Task.Run(() =>
                                        {
                                            gRpcClient.Instance.ShowAgreeConnectDialog(phone);
                                        });
                                        AppUtil.RecordFirstPhoneConnectionTime();
                                    }
                                }
                                else
                                {
                                    // Any other PHONE_2_PC request is agreed at once.
                                    gRpcClient.Instance.UpdateConnectState("Agree");
                                    SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                                    gRpcClient.Instance.UpdateConnectState("Success");
                                    SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                                    SendConnectConfirmResponse(true);
                                }
                            }
                            else
                            {
                                gRpcClient.Instance.UpdateConnectState("Agree");
                                SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                                gRpcClient.Instance.UpdateConnectState("Success");
                                SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                                SendConnectConfirmResponse(true);
                            }
                                
                            // Raised with AGREE on every path above, including those that only
                            // opened the dialog and have not yet written a response.
                            OnConnectConfirm?.Invoke(TCCPConstant.CONNECT_CHECK.AGREE, _connectType,
                                    SupplyProperties.Instance.currentPhone.brandName, SupplyProperties.Instance.currentPhone.deviceName,
                                    tccpConnectConfirmModel.mac, tccpConnectConfirmModel.screenSelector);

                        }
                        else
                        {
                            Log.ETccp("收到连接确认响应: {0}", tccpCommonRequestParseResult.payloadJson);
                            TccpConnectConfirmResponseModel tccpConnectConfirmResponseModel = TccpModelParseUtil.ParseConnectConfirmResponseModel(tccpCommonRequestParseResult.payloadJson);
                            if (tccpConnectConfirmResponseModel.connectCheck == (int)TCCPConstant.CONNECT_CHECK.AGREE)
                            {
                                SendSocketDisconnectRequest(false, true);
                            } else
                            {
                                SendSocketDisconnectRequest(true, false);
                            }

                            // With remember set the choice is stored for this mac; without it any
                            // stored entry for the mac is removed.
                            if (tccpConnectConfirmResponseModel.isRemember)
                            {
                                SavePhoneRememberOrRefuse(SupplyProperties.Instance.currentPhone.mac);
                            }
                            else
                            {
                                UnSavePhoneRememberOrRefuse(SupplyProperties.Instance.currentPhone.mac);
                            }

                            // Only REFUSE and AGREE update state and raise the event; other values
                            // stop after the disconnect request and remember handling.
                            switch (tccpConnectConfirmResponseModel.connectCheck)
                            {
                                case (int)TCCPConstant.CONNECT_CHECK.REFUSE:
                                    gRpcClient.Instance.UpdateConnectState("Refuse");
                                    SupplyProperties.Instance.currentPhone.connectStatus = "Refuse";
                                    OnConnectConfirm?.Invoke(TCCPConstant.CONNECT_CHECK.REFUSE, _connectType,
                                        SupplyProperties.Instance.currentPhone.brandName, SupplyProperties.Instance.currentPhone.deviceName,
                                        SupplyProperties.Instance.currentPhone.mac, tccpConnectConfirmResponseModel.screenSelector);
                                    break;
                                case (int)TCCPConstant.CONNECT_CHECK.AGREE:
                                    gRpcClient.Instance.UpdateConnectState("Agree");
                                    SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                                    gRpcClient.Instance.UpdateConnectState("Success");
                                    SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                                    OnConnectConfirm?.Invoke(TCCPConstant.CONNECT_CHECK.AGREE, _connectType,
                                        SupplyProperties.Instance.currentPhone.brandName, SupplyProperties.Instance.currentPhone.deviceName,
                                        SupplyProperties.Instance.currentPhone.mac, tccpConnectConfirmResponseModel.screenSelector);
                                    break;
                            }
                        }
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT))
                    {
                        // Started before the flags are examined and not awaited, so casting setup
                        // runs alongside the reply below. It acts only when the confirm step left
                        // the status at Success, and then saves the phone by mac, marks the PC
                        // busy and starts casting.
                        Task.Factory.StartNew(() =>
                        {
                            if (SupplyProperties.Instance.currentPhone.connectStatus.Equals("Success"))
                            {
                                ulong mac = 0;

                                try
                                {
                                    // Mac text such as 01:23:45:67:89:AB splits into six hex parts
                                    // that fill the six bytes in order; fewer parts leave the
                                    // remaining bytes at zero, and more than six, or a part that
                                    // is not a hex byte, throws and is logged.
                                    string[] macAddressSplit = SupplyProperties.Instance.currentPhone.mac.Split(':');
                                    byte[] macAddressBytes = new byte[6];
                                    for (int i = 0; i < macAddressSplit.Length; i++)
                                    {
                                        byte macPart = Convert.ToByte(macAddressSplit[i], 16);
                                        macAddressBytes[i] = macPart;
                                    }
                                    mac = ByteUtil.Bytes6ToULong(macAddressBytes);
                                }
                                catch (Exception e)
                                {
                                    Log.E("parse mac exception: {0}", e.Message);
                                }

                                Log.D("保存最近连接的手机");
                                NFBDHelper.Instance.SaveConnectedPhone(mac);
                                Log.D("isPCBusy: true");
                                SupplyProperties.Instance.pcConnectStatus.isPCBusy = true;
                                Log.D("投屏启动");
                                TccpCastUtil.StartCast();
                            }
                        });
                        // Request from the phone: the reply echoes both flags; a positive
                        // isDisconnect calls StopReceivMessage, which aborts this same thread.
                        if (tccpCommonRequestParseResult.isRequest)
                        {
                            Log.ETccp("收到Socket Disconnect request: {0}", tccpCommonRequestParseResult.payloadJson);
                            Log.DTag("Performance", "last socket message");
                            TccpSocketDisconnectModel tccpSocketDisconnectModel = TccpModelParseUtil.ParseSocketDisconnectModel(tccpCommonRequestParseResult.payloadJson);
                            SendSocketDisconnectResponse(tccpSocketDisconnectModel.isDisconnect, tccpSocketDisconnectModel.isStartHeartbeat);
                            if (tccpSocketDisconnectModel.isDisconnect)
                            {
                                StopReceivMessage();
                            } else if (!tccpSocketDisconnectModel.isStartHeartbeat) {
                                continue;
                            }
                        }
                        else
                        {
                            // Response to this side's disconnect request; a positive isDisconnect
                            // closes the socket, after which the Connected check ends the loop.
                            Log.ETccp("收到Socket Disconnect response: {0}", tccpCommonRequestParseResult.payloadJson);
                            Log.DTag("Performance", "last socket message");
                            TccpSocketDisconnectModel tccpSocketDisconnectModel = TccpModelParseUtil.ParseSocketDisconnectModel(tccpCommonRequestParseResult.payloadJson);
                            if (tccpSocketDisconnectModel.isDisconnect)
                            {
                                Disconnect();
                            } else if (!tccpSocketDisconnectModel.isStartHeartbeat) {
                                continue;
                            }
                        }
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SOCKET_HEARTBEAT))
                    {
                        //心跳，如果手机端发送time interval过来，则修改
                        Log.ETccp("收到Socket 心跳");
                        // The reply goes out before the interval is parsed.
                        SendHeartbeat(true);
                        // Milliseconds to whole seconds by integer division, for example 30000
                        // gives 30; the value applies from the next KickDog.
                        SECONDTIME = (int)TccpModelParseUtil.HeartbeatInterval(tccpCommonRequestParseResult.payloadJson).heartbeatInterval / 1000;
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_SCEEN_DISPLAY))
                    {
                        if (tccpCommonRequestParseResult.isRequest)
                        {
                            SendReceiveSuccess(true);
                            TccpDisplayModel tccpDisplayModel = TccpModelParseUtil.ONOFFStateIntModel(tccpCommonRequestParseResult.payloadJson);
                            Log.ETccp("收到锁屏模块请求--{0}", tccpDisplayModel.lockScreen.ToString());
                            SupplyProperties.Instance.currentPhone.isRecDisplaylock = tccpDisplayModel.lockScreen;
                            TccpCastUtil.AutoSendDisplayLock(tccpDisplayModel.lockScreen);
                        }
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_PHONE_NETWORKCHANGE))
                    {
                        // Unlike the operate handler below, this is a request the phone sends on
                        // its own initiative.
                        if (tccpCommonRequestParseResult.isRequest)
                        {
                            TccpNetWorkShareChangeModel tccpNetWorkShareChangeModel = TccpModelParseUtil.NetWorkShareChangeModel(tccpCommonRequestParseResult.payloadJson);
                            // The null-conditional keeps this log line from throwing when the
                            // model is null.
                            Log.ETccp("收到手机端告知网络共享状态发生变化请求--{0}", tccpNetWorkShareChangeModel?.HotspotStatus.ToString());

                            NetworkShareState hotspotStatus;
                            if (tccpNetWorkShareChangeModel != null)
                            {
                                // The hotspot flag maps to Open or Close; a null model is reported
                                // as Error rather than dropped, and all three states go to
                                // NotifyPhoneNetworkShareClosed.
                                hotspotStatus = tccpNetWorkShareChangeModel.HotspotStatus ? NetworkShareState.Open : NetworkShareState.Close;
                            }
                            else
                            {
                                Log.E("Model is null, unable to determine hotspot status.");
                                hotspotStatus = NetworkShareState.Error;
                            }
                            GRpcServiceStreamManager.Instance.NotifyPhoneNetworkShareClosed(hotspotStatus);
                        }
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE))
                    {
                        // Handled only as a response; together with SendNetWorkShareOperateRequest
                        // and GetReceivedNetWorkShareOperateResponse this forms a send-then-wait
                        // exchange.
                        if (!tccpCommonRequestParseResult.isRequest)
                        {
                            NetWorkShareOperateModel tccpNetOperateResponse = TccpModelParseUtil.NetWorkShareOperateModel(tccpCommonRequestParseResult.payloadJson);
                            Log.ETccp("手机网络共享打开状态 {0}", tccpNetOperateResponse.isSuccess);
                            receivedNetWorkShareOperateResponse = true;
                            isNetWorkShareOpenSuccess = tccpNetOperateResponse.isSuccess;
                        }
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_DISCONNECT))
                    {
                        if (tccpCommonRequestParseResult.isRequest)
                        {
                            DiscoverLocalNetHelper.Instance.DisconnectAsync();
                            LocalSocketServerHelper.Instance.SendDisconnect(0);
                            if (SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage)
                            {
                                NFBDHelper.Instance.SecularStartAdvertisment();
                            }
                            gRpcClient.Instance.SystemServiceClient.TurnOffHotspot(new TurnOffHotspotRequest());
                        }
                    }
                    else if (TccpReceiverUtil.IsRequestCodeMatch(tccpCommonRequestParseResult.requestCode, TCCPConstant.REQUEST_GETDEVICENAME))
                    {
                        // Answered only when it arrives as a request.
                        if (tccpCommonRequestParseResult.isRequest)
                        {
                            SendSocketDeviceName();
                        }
                    }
                }

            }

            Log.DTccp("TccpClientRun thread end");
        }
        /// <summary>
        /// Timer callback, once per second. Worked example with SECONDTIME at 22: KickDog sets 22,
        /// twenty-two ticks bring it to 0, and the next tick logs the timeout and sets -1; from
        /// there it keeps decreasing and never hits 0 again before the next kick. The log line is
        /// its only effect.
        /// </summary>
        private void HeartbeatOvertime(object state)
        {
            if (DogbarkTime == 0)
            {
                Log.DTccp("HeartbeatOvertime");
                DogbarkTime = -1;
            }
            else
            {
                DogbarkTime--;
            }
        }

        /// <summary>
        /// Restarts the countdown. Called by the reader loops for each parsed message once
        /// heartbeat is advertised, and during the ability exchange that advertises it.
        /// </summary>
        private void KickDog()
        {
            // 将SECONDTIME秒钟赋值给DogbarkTime作为死亡判定时长
            DogbarkTime = SECONDTIME;
            Log.D("DogbarkTime{0}", DogbarkTime);
        }

        /// <summary>
        /// Parses the colon-separated hex mac into six bytes, packs them with
        /// ByteUtil.Bytes6ToULong and records the remember choice under that number. A malformed or
        /// null mac is logged and nothing is stored.
        /// </summary>
        private void SavePhoneRememberOrRefuse(string macInString) 
        {
            try
            {
                string[] macAddressSplit = macInString.Split(':');
                byte[] macAddressBytes = new byte[6];
                for (int i = 0; i < macAddressSplit.Length; i++)
                {
                    byte macPart = Convert.ToByte(macAddressSplit[i], 16);
                    macAddressBytes[i] = macPart;
                }

                ulong mac = ByteUtil.Bytes6ToULong(macAddressBytes);
                NFBDUtil.SetPhoneAcceptOrRefuseRemember(mac);
            }
            catch (Exception e)
            {
                Log.E("parse mac exception: {0}", e.Message);
            }
        }
        /// <summary>
        /// Removes the stored accept or refuse entry for this mac from the JSON list kept in the
        /// registry. The mac is packed the same way as in SavePhoneRememberOrRefuse, then compared
        /// with each entry's mac.
        /// </summary>
        private void UnSavePhoneRememberOrRefuse(string macInString)
        {
            try
            {
                string[] macAddressSplit = macInString.Split(':');
                byte[] macAddressBytes = new byte[6];
                for (int i = 0; i < macAddressSplit.Length; i++)
                {
                    byte macPart = Convert.ToByte(macAddressSplit[i], 16);
                    macAddressBytes[i] = macPart;
                }

                ulong currentMac = ByteUtil.Bytes6ToULong(macAddressBytes);

                string phoneKey = RegistryConstant.REGISTRY_APP_DATA_PHONE_ACCEPT_REFUSE_REMEMBER;
                string value = (string)RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, phoneKey, "");

                // A missing or empty registry value means there is nothing to remove.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                List<PhoneAcceptOrRefuseRemember> phoneAcceptOrRefuseRememberModel = JsonUtil.Deserialize<List<PhoneAcceptOrRefuseRemember>>(value);
                PhoneAcceptOrRefuseRemember acceptOrRefuseRemember = null;

                // Only the first matching entry is removed; any later duplicate stays.
                foreach (PhoneAcceptOrRefuseRemember item in phoneAcceptOrRefuseRememberModel)
                {
                    if (item.mac == currentMac)
                    {
                        acceptOrRefuseRemember = item;
                        break;
                    }
                }
                // The registry is rewritten only when an entry was actually removed.
                if (acceptOrRefuseRemember != null)
                {
                    phoneAcceptOrRefuseRememberModel.Remove(acceptOrRefuseRemember);
                    value = JsonUtil.Serialize(phoneAcceptOrRefuseRememberModel);
                    RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, phoneKey, value);
                }
            }
            catch (Exception e)
            {
                // Any failure, including unreadable JSON, is logged under the same parse message.
                Log.E("parse mac exception: {0}", e.Message);
            }
        }
        /// <summary>
        /// The Send wrappers in this class share one pattern: they write only while _writer is set
        /// and catch ObjectDisposedException from a socket already closed, logging that the message
        /// was not sent. Any other exception, such as an IOException from a broken connection,
        /// propagates to the caller.
        /// </summary>
        private void SendExAbilityResponse()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendExAbilityResponse(_writer);
                }
            }catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
           
        }

        private void SendSdkPortResponse()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendSdkPortResponse(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// Public so a confirmation can be answered outside the reader loop; the current
        /// _connectType is sent with the answer.
        /// </summary>
        public void SendConnectConfirmResponse(bool accept)
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendConnectConfirmResponse(_writer, accept, _connectType);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
           
        }

        /// <summary>
        /// Asks the phone to confirm; sent after the SDK port step for PC_2_PHONE and SCAN
        /// sessions.
        /// </summary>
        private void SendConnectConfirmRequest()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendConnectConfirmRequest(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// disconnect asks the phone to drop the socket, isStartHeartbeat asks it to keep the
        /// socket alive with heartbeats; the confirm response handlers pass (false, true) on agree
        /// and (true, false) otherwise.
        /// </summary>
        private void SendSocketDisconnectRequest(bool disconnect, bool isStartHeartbeat)
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendSocketDisconnectRequest(_writer, disconnect, isStartHeartbeat);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// Echoes the two flags from the phone's disconnect request.
        /// </summary>
        private void SendSocketDisconnectResponse(bool disconnect, bool isStartHeartbeat)
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendSocketDisconnectResponse(_writer, disconnect, isStartHeartbeat);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// Called with true in reply to each heartbeat message.
        /// </summary>
        private void SendHeartbeat(bool isNextHearBeat)
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendHeartbeat(_writer, isNextHearBeat);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// Acknowledges a screen display request before its payload is processed.
        /// </summary>
        private void SendReceiveSuccess(bool isReceiveSuccess)
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendReceiveSuccess(_writer, isReceiveSuccess);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// Not called within this class; it writes through the current writer and does nothing
        /// while no writer exists.
        /// </summary>
        public void SendSocketMirrorTransfer()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendTransferMirrorResponse(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// Not called within this class; it writes through the current writer and does nothing
        /// while no writer exists.
        /// </summary>
        public void SendSocketExpandScreen()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendTransferExpandResponse(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }
        /// <summary>
        /// Not called within this class; it writes through the current writer and does nothing
        /// while no writer exists.
        /// </summary>
        public void SendOpenExpandRequest()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendOpenExpandResponse(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }

        /// <summary>
        /// First half of the network share exchange. Returns true when the request was written, and
        /// false when there is no writer or it was disposed; the phone's answer is then awaited
        /// with GetReceivedNetWorkShareOperateResponse.
        /// </summary>
        public bool SendNetWorkShareOperateRequest(bool isEnable)
        {
            bool result = false;
            try
            {
                if (_writer != null)
                {
                    // Cleared before writing, because clearing it after the write could wipe out a
                    // response that arrived in between.
                    receivedNetWorkShareOperateResponse = false;
                    TccpSenderUtil.SendNetWorkShareOperateRequest(_writer, isEnable);
                    result = true;
                }
            }catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }

            return result;
        }

        /// <summary>
        /// Answers a confirm request left pending by the dialog path in TccpClientRun. Only a
        /// deviceId equal to TccpdeviceId is handled; any other value returns false and sends
        /// nothing. On accept the state moves to Agree then Success; on refuse a PC manager
        /// disconnect request is sent first. Either way the confirm response carries isAccept.
        /// </summary>
        public bool SendConnectConfirmResponseByDialog(string deviceId, bool isAccept) 
        {
            if (deviceId == TccpdeviceId)
            {
                if (isAccept)
                {
                    gRpcClient.Instance.UpdateConnectState("Agree");
                    SupplyProperties.Instance.currentPhone.connectStatus = "Agree";
                    gRpcClient.Instance.UpdateConnectState("Success");
                    SupplyProperties.Instance.currentPhone.connectStatus = "Success";
                }
                else
                {
                    TccpClientHelper.Instance.SendPCManagerDisConnnectRequest();
                }
                SendConnectConfirmResponse(isAccept);
                return true;
            }
            else 
            {
                return false;
            }
        }

        /// <summary>
        /// Polls every 5 ms, for up to 3 seconds, for the flag set by the reader thread. It returns
        /// the phone's success value if the response came in time, otherwise false, so the caller
        /// cannot tell a timeout from a failed operation. Without a fresh
        /// SendNetWorkShareOperateRequest the flag may still be true from an earlier response, and
        /// the old result is returned at once.
        /// </summary>
        public async Task<bool> GetReceivedNetWorkShareOperateResponse() 
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (!receivedNetWorkShareOperateResponse) 
            {
                if (stopwatch.Elapsed >= TimeSpan.FromSeconds(3))
                {
                    break; 
                }

                await Task.Delay(5); 
            }

            // Checked again because the loop ends either on arrival or on timeout; the flag, not
            // the elapsed time, decides the result.
            if (receivedNetWorkShareOperateResponse)
            {
                Log.D("GetReceivedNetWorkShareOperateResponse Response received. Operation success status: " + isNetWorkShareOpenSuccess);
                return isNetWorkShareOpenSuccess; 
            }
            else
            {
                Log.D("GetReceivedNetWorkShareOperateResponse Response not received. Returning false.");
                return false; // 3 seconds timeout, return false
            }
        }

        /// <summary>
        /// Also sent on the refuse path of SendConnectConfirmResponseByDialog, ahead of the confirm
        /// response.
        /// </summary>
        public void SendPCManagerDisConnnectRequest() 
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendPCManagerDisConnnectRequest(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }
        /// <summary>
        /// Reply to a device name request; only TccpClientRun sends it.
        /// </summary>
        private void SendSocketDeviceName()
        {
            try
            {
                if (_writer != null)
                {
                    TccpSenderUtil.SendSocketDeviceName(_writer);
                }
            }
            catch (ObjectDisposedException e)
            {
                Log.ETccp("Tccp Socket连接已关闭,对象已被释放但不为null 报文发送失败");
            }
        }
    }
}
