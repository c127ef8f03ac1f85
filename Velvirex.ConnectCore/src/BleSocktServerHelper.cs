using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Velvirex.Dictionary;
using Velvirex.Dictionary.Constant;
using Velvirex.Dictionary.Entity;
using Velvirex.Helper;

namespace Velvirex.ConnectCore
{
    public class BleSocktServerHelper : IDisposable
    {
        /// <summary>
        /// Message type codes carried in BleScoketModel.Type; the client-to-server codes are
        /// matched in ReceiveMessage, and SendHello also sends CMD_C2S_HELLO to clients.
        /// </summary>
        private const int CMD_C2S_HELLO = 10000;
        private const int CMD_C2S_STARTBLE = 20001;
        private const int CMD_C2S_STOPEBLE = 20002;
        private const int CMD_C2S_START_ADVERTISMENT = 20003;
        private const int CMD_C2S_STOP_ADVERTISMENT = 20004;
        private const int CMD_C2S_TARGETDEVICE = 50001;
        private const int CMD_C2S_USB_REQUESTAGREE = 50011;
        private const int CMD_C2S_USB_REQUESTREJECT = 50012;
        private const int CMD_C2S_REQUESTAGREE = 50101;
        private const int CMD_C2S_REQUESTREJECT = 50102;
        private const int CMD_C2S_NOTIFY_AUTHENTICATOR = 50201;
        private const int CMD_C2S_NOTIFY_TRANSMITTER = 50202;

        /// <summary>
        /// Values compared against the Data of a hello message; each one selects exactly one of the
        /// three response codes below.
        /// </summary>
        private const int NFC_Data_Case1 = 40001;
        private const int NFC_Data_Case2 = 40002;
        private const int NFC_Data_Case3 = 40003;

        /// <summary>
        /// Response types that SendConnectConfirmResponse wraps into a message, which is then
        /// broadcast through ClientSendMsg.
        /// </summary>
        private const int CMD_S2C_CONNECT_CONFIRM_RESPONSE_SUCCESS = 41001;
        private const int CMD_S2C_CONNECT_CONFIRM_RESPONSE_FAIL = 41002;
        private const int CMD_S2C_CONNECT_CONFIRM_RESPONSE_TIMEOUT = 41003;

        /// <summary>
        /// Listening socket, null until CreateSorcketServerClient runs; closing it makes the
        /// blocked Accept throw, which is how WatchConnecting exits.
        /// </summary>
        Socket socketWatch = null;
        bool isConnect = false;
        /// <summary>
        /// Accepted clients, read and changed by the accept thread, every receive thread and every
        /// sender, so it is only touched inside lock (LockObj).
        /// </summary>
        List<SocketClientModel> clientConnectionItems = new List<SocketClientModel>();
        static BleSocktServerHelper instance = null;
        static readonly object obj = new object();

        /// <summary>
        /// The getter computes its answer from the client list under the lock, true as soon as any
        /// tracked client reports IsConnect; the setter only stores isConnect.
        /// </summary>
        public bool IsConnectSuccess
        {
            get
            {
                lock (LockObj)
                {
                    return clientConnectionItems.Any(t => t.IsConnect);
                }
            }
            set { isConnect = value; }
        }

        /// <summary>
        /// Holds the most recently accepted socket and is overwritten on each Accept, so each
        /// receive thread gets its socket as the thread argument rather than reading this field.
        /// </summary>
        public Socket Connection;
        public Thread ThreadWatch;
        public string P2PLocalIp = string.Empty;
        public string P2PRemoteIp = string.Empty;
        /// <summary>
        /// Static, so the same lock guards the client list no matter which instance is used.
        /// </summary>
        static readonly object LockObj = new object();

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static BleSocktServerHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (obj)
                    {
                        if (instance == null)
                        {
                            instance = new BleSocktServerHelper();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 构造创建SocketClient
        /// </summary>
        public void CreateSorcketServerClient()
        {
            //Socket
            socketWatch = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            //ip地址
            IPAddress ip = IPAddress.Parse("127.0.0.1");
            // The port is whatever DeviceUtil.GetFirstAvailablePort returns for 25000, so it can
            // change between runs.
            int Port = DeviceUtil.GetFirstAvailablePort(25000);
            var port = RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, "");
            // The registry is written only when the stored port is empty or differs, e.g. stored
            // "25000" and chosen 25001 rewrites it to "25001"; this keeps the registry value
            // matching the port actually bound.
            if (string.IsNullOrEmpty(port) || !port.Equals(Port.ToString()))
            {
                RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, Port.ToString());
            }
            IPEndPoint P2PIpEndPoint = new IPEndPoint(ip, Port);
            socketWatch.Bind(P2PIpEndPoint);
            // Up to 20 pending connections can queue before Accept takes them.
            int backlogNum = 20;
            socketWatch.Listen(backlogNum);
            ThreadWatch = new Thread(WatchConnecting);
            // Background, so this accept thread does not keep the process alive on exit.
            ThreadWatch.IsBackground = true;
            ThreadWatch.Start();
            Log.D(string.Format("开启监听。。。Port :{0}", Port));
        }

        /// <summary>
        /// 停止 CLent
        /// </summary>
        public void StopSorcketServerClient()
        {
            // The listener is closed first so no new client can be added while existing ones are
            // being shut down.
            if (socketWatch != null)
            {
                socketWatch.Close();
            }
            CloseAllClients();
        }

        /// <summary>
        /// Shuts down both directions of every tracked socket; a failure on one socket is logged
        /// and the loop continues with the rest, and entries stay in the list.
        /// </summary>
        private void CloseAllClients()
        {
            lock (LockObj)
            {
                foreach (var model in clientConnectionItems)
                {
                    try
                    {
                        model.Socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception ex)
                    {
                        Log.E("Shutdown Error :" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 监听客户端连接
        /// </summary>
        public void WatchConnecting()
        {
            // Only leaves the loop when Accept throws, typically after socketWatch has been
            // closed.
            while (true)  //持续不断监听客户端发来的请求
            {
                try
                {
                    Connection = socketWatch.Accept();
                }
                catch (Exception ex)
                {
                    Log.D(ex.Message);
                    break;
                }

                string str = Connection.RemoteEndPoint.ToString();
                Log.D("成功与" + str + "客户端建立连接！\t\n");

                // LastTime starts at the accept time and is refreshed by ReceiveMessage after each
                // read.
                SocketClientModel scoketModel = new SocketClientModel()
                {
                    Socket = Connection,
                    LastTime = GetCurrentTime(),
                };
                lock (LockObj)
                {
                    clientConnectionItems.Add(scoketModel);
                }
                // Broadcasts to every connected client in the list, not only the new one, with
                // BleDiscoveryService.isHaveNFC as the hello data.
                SendHello(BleDiscoveryService.isHaveNFC);
                Thread thr = new Thread(ReceiveMessage);
                thr.IsBackground = true;
                // The new socket is handed over as the thread argument, so later accepts cannot
                // change which socket this thread reads.
                thr.Start(Connection);
            }
        }

        /// <summary>
        /// 接收客户端发来的信息，客户端套接字对象
        /// </summary>
        /// <param name="socketclientpara"></param>
        public void ReceiveMessage(object socketclientpara)
        {
            Socket socketServer = socketclientpara as Socket;
            while (true)
            {
                // A fresh 10 KB buffer per read; each Receive result is decoded and parsed as one
                // whole message.
                byte[] arrServerRecMsg = new byte[1024 * 10];
                try
                {
                    if (socketServer.Connected)
                    {
                        //将接受到的数据存入到输入  arrServerRecMsg中
                        int length = socketServer.Receive(arrServerRecMsg);
                        // Zero bytes means the peer closed the connection; throwing routes it into
                        // the same cleanup as any other socket error.
                        if (length == 0)
                        {
                            throw new SocketException((int)SocketError.ConnectionReset);
                        }
                        //将机器接受到的字节数组转换为人可以读懂的字符串
                        string strSRecMsg = Encoding.UTF8.GetString(arrServerRecMsg, 0, length);
                        if (!string.IsNullOrWhiteSpace(strSRecMsg))
                        {
                            Log.D("收到连接交互信息: {0}", strSRecMsg);
                            // A null result skips dispatch, but LastTime is still refreshed below.
                            var scoketModel = strSRecMsg.Deserialize<BleScoketModel>();

                            if (scoketModel != null)
                            {
                                var type = scoketModel.Type;
                                switch (type)
                                {
                                    case CMD_C2S_STARTBLE:
                                        Log.D("receive CMD_C2S_STARTBLE");
                                        NFBD.NFBDHelper.Instance.StartScan();
                                        break;
                                    case CMD_C2S_STOPEBLE:
                                        Log.D("receive CMD_C2S_STOPEBLE");
                                        NFBD.NFBDHelper.Instance.StopScan();
                                        break;
                                    case CMD_C2S_START_ADVERTISMENT:
                                        Log.D("receive CMD_C2S_START_ADVERTISMENT");
                                        NFBD.NFBDHelper.Instance.StartAdvertisment();
                                        break;
                                    case CMD_C2S_STOP_ADVERTISMENT:
                                        Log.D("receive CMD_C2S_STOP_ADVERTISMENT");
                                        NFBD.NFBDHelper.Instance.StopAdvertisment();
                                        break;
                                    case CMD_C2S_HELLO:
                                        Log.D("receive CMD_C2S_HELLO");
                                        // Data must convert to an int, otherwise the exception
                                        // drops this client. Example: Data 40002 matches
                                        // NFC_Data_Case2, so a message with type 41002 is
                                        // broadcast.
                                        var clientData = Convert.ToInt32(scoketModel.Data);
                                        switch (clientData)
                                        {
                                            case NFC_Data_Case1:
                                                ClientSendMsg(SendConnectConfirmResponse(CMD_S2C_CONNECT_CONFIRM_RESPONSE_SUCCESS));
                                                break;
                                            case NFC_Data_Case2:
                                                ClientSendMsg(SendConnectConfirmResponse(CMD_S2C_CONNECT_CONFIRM_RESPONSE_FAIL));
                                                break;
                                            case NFC_Data_Case3:
                                                ClientSendMsg(SendConnectConfirmResponse(CMD_S2C_CONNECT_CONFIRM_RESPONSE_TIMEOUT));
                                                break;
                                            default:
                                                // Any other hello value sends nothing and only
                                                // pauses this client's thread for 200 ms.
                                                Thread.Sleep(200);
                                                break;
                                        }
                                        break;
                                    case CMD_C2S_TARGETDEVICE:
                                        Log.D("receive CMD_C2S_TARGETDEVICE");
                                        // Data arrives as a plain object, so it is serialized and
                                        // deserialized again to obtain the target type.
                                        var targetDevice = scoketModel.Data.Serialize().Deserialize<byte[]>();
                                        NFBD.NFBDHelper.Instance.SelectTargetDeviceAddress(targetDevice);
                                        break;
                                    case CMD_C2S_REQUESTAGREE:
                                        Log.D("receive CMD_C2S_REQUESTAGREE");
                                        var phoneAddress_ = scoketModel.Data.Serialize().Deserialize<NFBD.PhoneSearched>();
                                        NFBD.NFBDHelper.Instance.PhoneConnectRequestArgee(phoneAddress_);
                                        break;
                                    case CMD_C2S_REQUESTREJECT:
                                        Log.D("receive CMD_C2S_REQUESTREJECT");
                                        var phoneAddressReject_ = scoketModel.Data.Serialize().Deserialize<NFBD.PhoneSearched>();
                                        NFBD.NFBDHelper.Instance.PhoneConnectRequestReject(phoneAddressReject_);
                                        break;
                                    case CMD_C2S_USB_REQUESTAGREE:
                                        Log.D("receive CMD_C2S_USB_REQUESTAGREE");
                                        // USB agree and reject map to true and false for the same
                                        // TccpClientHelper call.
                                        TccpClientHelper.Instance.SendConnectConfirmResponse(true);
                                        break;
                                    case CMD_C2S_USB_REQUESTREJECT:
                                        Log.D("receive CMD_C2S_USB_REQUESTREJECT");
                                        TccpClientHelper.Instance.SendConnectConfirmResponse(false);
                                        break;
                                    case CMD_C2S_NOTIFY_AUTHENTICATOR:
                                        Log.D("receive CMD_C2S_REQUESTREJECT");
                                        // The status is read as a single byte before being passed
                                        // to Write0003; the transmitter case below does the same
                                        // for Write0002.
                                        var notifyStatus_ = scoketModel.Data.Serialize().Deserialize<byte>();
                                        NFBD.NFBDHelper.Instance.Write0003(notifyStatus_);
                                        break;
                                    case CMD_C2S_NOTIFY_TRANSMITTER:
                                        Log.D("receive CMD_C2S_REQUESTREJECT");
                                        var rejesNotifyStatus_ = scoketModel.Data.Serialize().Deserialize<byte>();
                                        NFBD.NFBDHelper.Instance.Write0002(rejesNotifyStatus_);
                                        break;
                                    // Unknown types are ignored, yet still count as activity for
                                    // LastTime.
                                    default:
                                        break;
                                }
                            }
                        }
                        lock (LockObj)
                        {
                            // The client entry is found by comparing socket handles.
                            var receive = clientConnectionItems.FirstOrDefault(t => t.Handle == socketServer.Handle);
                            if (receive != null)
                            {
                                receive.LastTime = GetCurrentTime();
                            }
                        }
                    }
                    else
                    {
                        // A socket that is no longer Connected ends this thread after NFBD is told
                        // to stop scanning and start advertising.
                        Log.E("Client Connect Fail : Begin To Stop Scan And StartAdvertisment");
                        NFBD.NFBDHelper.Instance.StopScan();
                        NFBD.NFBDHelper.Instance.StartAdvertisment();
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the zero-length read above, removes this client from
                    // the list so later broadcasts skip it.
                    lock (LockObj)
                    {
                        var receive = clientConnectionItems.FirstOrDefault(t => t.Handle == socketServer.Handle);
                        if (receive != null)
                        {
                            clientConnectionItems.Remove(receive);
                        }
                    }
                    // The count is read after the removal.
                    Log.E("Client Count:" + clientConnectionItems.Count);
                    Log.E("客户端" + socketServer.RemoteEndPoint + "已经中断连接" + "\r\n" + ex.Message + "\r\n" + ex.StackTrace + "\r\n");
                    // The socket is closed only after RemoteEndPoint has been read for the log
                    // line.
                    socketServer.Close();

                    // As in the disconnected branch, losing a client sends NFBD back from scanning
                    // to advertising.
                    NFBD.NFBDHelper.Instance.StopScan();
                    NFBD.NFBDHelper.Instance.StartAdvertisment();
                    break;
                }
            }
        }

        /// <summary>
        /// Local time as text in the "yyyy-MM-dd HH:mm:ss" format, used for LastTime and log lines.
        /// </summary>
        private static string GetCurrentTime()
        {
            DateTime mSenTime;
            mSenTime = DateTime.Now;
            return mSenTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Data defaults to 0 when called without an argument; WatchConnecting passes the NFC flag.
        /// </summary>
        public void SendHello(int data = 0)
        {
            var mode = new BleScoketModel()
            {
                Type = CMD_C2S_HELLO,
                Data = data,
            };
            var msg = mode.Serialize();
            ClientSendMsg(msg);
        }

        /// <summary>
        /// Only builds the serialized message and returns it; the caller decides where it goes,
        /// here always through ClientSendMsg.
        /// </summary>
        public String SendConnectConfirmResponse(int type, object data = null)
        {
            var mode = new BleScoketModel()
            {
                Type = type,
                Data = data,
            };
            var msg = mode.Serialize();
            return msg;
        }

        /// <summary>
        /// Broadcasts to each listed client whose IsConnect is true. The try wraps the whole loop,
        /// so an exception from one Send ends the broadcast and clients after it in the list do not
        /// get this message.
        /// </summary>
        public void ClientSendMsg(string sendMsg)
        {
            try
            {
                lock (LockObj)
                {
                    foreach (var model in clientConnectionItems)
                    {
                        if (model.IsConnect)
                        {
                            // The message is encoded again for each client, so every Send gets the
                            // same UTF-8 bytes.
                            byte[] arrClientSendMsg = Encoding.UTF8.GetBytes(sendMsg);
                            model.Socket.Send(arrClientSendMsg);
                            Log.D("ClientSendMsg....: " + GetCurrentTime() + "\r\n" + sendMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.E("ClientSendMsg Error :" + ex.Message);
            }
        }

        /// <summary>
        /// Stops NFBD first, then closes the listener, shuts down every client socket and finally
        /// clears the list, so no stale entries remain for a later broadcast.
        /// </summary>
        public void Dispose()
        {
            NFBD.NFBDHelper.Instance.StopNFBD();
            if (socketWatch != null)
            {
                socketWatch.Close();
            }
            CloseAllClients();
            lock (LockObj)
            {
                clientConnectionItems.Clear();
            }
        }
    }
}
