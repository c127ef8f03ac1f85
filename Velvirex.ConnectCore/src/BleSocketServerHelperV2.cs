/*
 * Runs a TCP server on the loopback address that local clients connect to, and turns their JSON
 * messages into scan, advertising, device-selection and connect-confirm calls on NFBDHelper,
 * TccpClientHelper and NFCTPHelper. CreateSorcketServerClient must run first: it binds a port,
 * saves that port in the registry and starts the asynchronous accept chain. Accept registers each
 * client socket and its reassembly buffer under the remote endpoint string, broadcasts a hello,
 * and posts the first receive. Receive posts itself again after each read until the peer closes or
 * a socket error occurs. LockObj guards both dictionaries and every broadcast through
 * ClientSendMsg.
 */
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Log = Velvirex.Helper.Log;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;
using Velvirex.Helper.Socket;
using Velvirex.Dictionary.Cmd;
using System.Linq;

namespace Velvirex.ConnectCore
{
    /// <summary>
    /// V2 版本建连依赖此类
    /// </summary>
    class BleSocketServerHelperV2
    {
        /// <summary>
        /// is connect success
        /// </summary>
        public bool IsConnectSuccess
        {
            get
            {
                // Connected means at least one accepted client is still in the dictionary; entries
                // are removed when a receive fails or the peer closes.
                return ClientSocketList.Any();
            }
        }
        /// <summary>
        /// The listening socket kept by CreateSorcketServerClient so StopSorcketServerClient can
        /// close it; Accept reads the listener from the async state instead.
        /// </summary>
        private Socket socketWatch;
        /// <summary>
        /// 线程
        /// </summary>
        public Thread ThreadWatch;
        /// <summary>
        /// Lazily created singleton behind Instance; the constructor is implicit, so other code can
        /// still call new directly.
        /// </summary>
        private static BleSocketServerHelperV2 instance = null;
        /// <summary>
        /// Lock used only while creating the singleton. It is separate from LockObj, which guards
        /// the client dictionaries.
        /// </summary>
        private static readonly object obj = new object();

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static BleSocketServerHelperV2 Instance
        {
            get {
                if (instance == null)
                {
                    lock (obj)
                    {
                        if (instance == null)
                        {
                            instance = new BleSocketServerHelperV2();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 连接客户端的缓存
        /// </summary>
        public Dictionary<string, Socket> ClientSocketList = new Dictionary<string, Socket>();
        /// <summary>
        /// Per-client SocketTcpPack, keyed by the same endpoint string as ClientSocketList. Receive
        /// looks it up on every callback, so it must exist before the first BeginReceive is posted.
        /// </summary>
        public Dictionary<string, SocketTcpPack> ReceiveBufferDic = new Dictionary<string, SocketTcpPack>();
        /// <summary>
        /// Static, so it is shared by every instance, although Instance creates only one.
        /// </summary>
        private static readonly object LockObj = new object();
        /// <summary>
        ///启动监听
        /// </summary>
        public void CreateSorcketServerClient()
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress ip = IPAddress.Parse("127.0.0.1");
            // The port comes from DeviceUtil with 25000 passed as the start value; it is not
            // fixed, which is why it is saved to the registry next.
            int port = DeviceUtil.GetFirstAvailablePort(25000);
            string localPort = (string)RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, "");
            // The registry value is written only when it is missing or differs from the chosen
            // port, e.g. stored "25000" and chosen 25001 causes a rewrite, stored "25001" does
            // not.
            if (string.IsNullOrEmpty(localPort) || !localPort.Equals(port.ToString()))
                RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, port.ToString());
            IPEndPoint endPoint = new IPEndPoint(ip, port);
            socket.Bind(endPoint);
            // Stored before listening starts, so StopSorcketServerClient can close it even if no
            // client ever connects.
            socketWatch = socket;
            // The second Listen call replaces the backlog with 10.
            socket.Listen(20);
            socket.Listen(10);
            // The socket is passed as async state so Accept can end the operation and re-arm it on
            // the same listener.
            socket.BeginAccept(new AsyncCallback(Accept), socket);
            Log.D($"开启监听。。。Port :{port}");
        }

        /// <summary>
        /// 关闭监听
        /// </summary>
        public void StopSorcketServerClient()
        {
            // ThreadWatch is never assigned in this class, so this branch runs only if other code
            // sets it.
            if (ThreadWatch != null)
                ThreadWatch.Abort();//关闭监听
            // Closing the listener makes the pending EndAccept throw ObjectDisposedException,
            // which Accept catches to end the accept chain quietly.
            if (socketWatch != null)
                socketWatch.Close();

        }

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="result"></param>
        private void Accept(IAsyncResult result)
        {
            // Every accepted client shares one handler; the next accept is started only at the
            // end, so an exception thrown earlier in this method stops all further accepts.
            Socket socketWatch = (Socket)result.AsyncState;
            Socket socketSend;
            try
            {
                // EndAccept returns the new connected socket for this client; the listener itself
                // stays open.
                socketSend = socketWatch.EndAccept(result);
            }
            catch (ObjectDisposedException)
            {
                // Returning here without calling BeginAccept again ends the accept chain after the
                // listener is closed.
                return;
            }
            // The remote endpoint string (address and port) identifies the client in both
            // dictionaries; Receive and Close use the same text.
            string endPointKey = socketSend.RemoteEndPoint.ToString();
            // Keyed by remote endpoint string; Dictionary.Add throws if the same key is already
            // present.
            lock (LockObj)
            {
                ClientSocketList.Add(endPointKey, socketSend);
            }
            Log.D("连接成功: " + endPointKey);

            //发送消息
            SendHello();

            // Each client gets its own 1024-byte pack, so partial frames from different clients
            // never mix.
            SocketTcpPack socketTcpPack = new SocketTcpPack(1024);
            lock (LockObj)
            {
                ReceiveBufferDic.Add(endPointKey, socketTcpPack);
            }

            // Buffer, Offset and Size come from the pack, so the pack decides where incoming bytes
            // are written. Receive gets the socket back through the async state.
            socketSend.BeginReceive(
                ReceiveBufferDic[endPointKey].Buffer,
                ReceiveBufferDic[endPointKey].Offset,
                ReceiveBufferDic[endPointKey].Size,
                SocketFlags.None,
                new AsyncCallback(Receive),
                socketSend);

            // Re-arms accept so the listener keeps taking new clients after each connection.
            socketWatch.BeginAccept(new AsyncCallback(Accept), socketWatch);

        }

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="result"></param>
        private void Receive(IAsyncResult result)
        {
            // Runs on a thread-pool callback for one client, found again by the same endpoint key
            // used in Accept.
            Socket socket = (Socket)result.AsyncState;
            string endPointKey = socket.RemoteEndPoint.ToString();
            try
            {
                // EndReceive returns the number of bytes read into the pack's buffer by this read.
                int length = socket.EndReceive(result);
                // A zero-length read means the peer closed; the client is removed and no new
                // receive is posted.
                if (length > 0)
                {
                    //解包
                    ReceiveBufferDic[endPointKey].UntiePack(length);
                    // Messages are dispatched only once the pack reports a complete frame; partial
                    // data stays buffered until later reads finish it.
                    if (ReceiveBufferDic[endPointKey].IsComplete)
                    {
                        // A single read can finish several messages; each one in DataList is
                        // decoded and handled in order.
                        foreach (ReceiveDataModel item in ReceiveBufferDic[endPointKey].DataList)
                        {
                            // Only the first DataLength bytes of Content are decoded, so spare
                            // space in the content array is ignored.
                            string receiveContent = System.Text.Encoding.UTF8.GetString(item.Content, 0, item.DataLength);
                            try
                            {
                                // Each message is handled in its own try, so one bad message is
                                // logged and the rest of the batch still runs.
                                ShowReceiveDataWithDelegate(receiveContent);
                            }
                            catch (Exception ex)
                            {
                                Log.E("处理消息失败： " + ex.Message);
                            }
                        }

                        // Cleared after dispatch so the next frame starts with an empty buffer.
                        ReceiveBufferDic[endPointKey].Clear();
                    }

                }
                else
                {
                    // Removes the dictionary entries before closing the socket; returning skips
                    // the BeginReceive below, which would otherwise look up a removed key.
                    Close(endPointKey);
                    socket.Close();
                    return;
                }
                //继续下一次远程连接  服务器是在不断接受中的 
                socket.BeginReceive(
                    ReceiveBufferDic[endPointKey].Buffer,
                    ReceiveBufferDic[endPointKey].Offset,
                    ReceiveBufferDic[endPointKey].Size,
                    SocketFlags.None,
                    new AsyncCallback(Receive),
                    socket);
            }
            catch (SocketException e)
            {
                // On a socket error the client entries are dropped, the scan stops and advertising
                // restarts, and no new receive is posted, so this client gets no more reads.
                Log.E("远程服务器已经中断连接： " + e.Message);
                // 各种组件退出
                NFBDHelper.Instance.StopScan();
                NFBDHelper.Instance.StartAdvertisment();
                Close(endPointKey);
            }
        }

        /// <summary>
        /// 在主线程显示信息
        /// </summary>
        /// <param name="msgContent"></param>
        private void ShowReceiveDataWithDelegate(string msgContent)
        {
            // An empty or whitespace message is handled like a lost client: scan stops and
            // advertising restarts.
            if (!string.IsNullOrWhiteSpace(msgContent))
            {
                Log.D("收到连接交互信息: {0}", msgContent);
                // The text is parsed into a BleScoketModel; a null result skips dispatch and
                // nothing else happens.
                var serviceModel = JsonUtil.Deserialize<BleScoketModel>(msgContent);
                if (serviceModel != null)
                { 
                    // Type picks the action. Any unknown type falls through to the empty default
                    // and is ignored.
                    switch (serviceModel.Type)
                    {
                        case IPCSocketConstant.CMD_C2S_STARTBLE:
                            Log.D("receive CMD_C2S_STARTBLE");
                            NFBDHelper.Instance.StartScan();
                            break;
                        case IPCSocketConstant.CMD_C2S_STOPEBLE:
                            Log.D("receive CMD_C2S_STOPEBLE");
                            NFBDHelper.Instance.StopScan();
                            break;
                        case IPCSocketConstant.CMD_C2S_START_ADVERTISMENT:
                            Log.D("receive CMD_C2S_START_ADVERTISMENT");
                            NFBDHelper.Instance.StartAdvertisment();
                            break;
                        case IPCSocketConstant.CMD_C2S_STOP_ADVERTISMENT:
                            Log.D("receive CMD_C2S_STOP_ADVERTISMENT");
                            NFBDHelper.Instance.StopAdvertisment();
                            break;
                        case IPCSocketConstant.CMD_C2S_HELLO:
                            // Convert.ToInt32 throws for a non-numeric Data value; the per-message
                            // catch in Receive logs it.
                            var fromData = Convert.ToInt32(serviceModel.Data);
                            Log.D("receive CMD_C2S_HELLO {0}", fromData);
                            // Hello carries a code in Data; 40001 to 40003 are each answered with
                            // the matching 41001 to 41003 response, broadcast to all clients.
                            switch (fromData)
                            {
                                case IPCSocketConstant.CMD_C2S_BLE_ACCEPT:
                                    ClientSendMsg(SendConnectConfirmResponse(IPCSocketConstant.CMD_C2S_CONFIRM_BLE_ACCEPT));
                                    break;
                                case IPCSocketConstant.CMD_C2S_NFC_ACCEPT:
                                    ClientSendMsg(SendConnectConfirmResponse(IPCSocketConstant.CMD_C2S_CONFIRM_NFC_ACCEPT));
                                    break;
                                case IPCSocketConstant.CMD_C2S_USB_ACCEPT:
                                    ClientSendMsg(SendConnectConfirmResponse(IPCSocketConstant.CMD_C2S_CONFIRM_USB_ACCEPT));
                                    break;
                                default:
                                    // An unknown hello code waits 200 ms on the receive thread
                                    // before it logs, which also delays the next read for this
                                    // client.
                                    System.Threading.Thread.Sleep(200);
                                    Log.D("[WARRING] hello can't find key");
                                    break;
                            }
                            break;
                        case IPCSocketConstant.CMD_C2S_TARGETDEVICE:
                            Log.D("receive CMD_C2S_TARGETDEVICE");
                            // Data arrives as an untyped JSON value, so it is serialised again and
                            // deserialised into the target type.
                            var targetAddress = JsonUtil.Deserialize<byte[]>(JsonUtil.Serialize(serviceModel.Data));
                            // The byte array rebuilt from the JSON value is handed to NFBDHelper
                            // as the selected device address.
                            NFBDHelper.Instance.SelectTargetDeviceAddress(targetAddress);
                            break;
                        case IPCSocketConstant.CMD_C2S_REQUESTAGREE:
                            Log.D("receive CMD_C2S_REQUESTAGREE");
                            // Data is rebuilt as a PhoneSearched in the same way as the target
                            // address and passed on for acceptance; the reject case below does the
                            // same.
                            var phoneSearch = JsonUtil.Deserialize<PhoneSearched>(JsonUtil.Serialize(serviceModel.Data));
                            NFBDHelper.Instance.PhoneConnectRequestArgee(phoneSearch);
                            break;
                        case IPCSocketConstant.CMD_C2S_REQUESTREJECT:
                            Log.D("receive CMD_C2S_REQUESTREJECT");
                            var connetRejectPN = JsonUtil.Deserialize<PhoneSearched>(JsonUtil.Serialize(serviceModel.Data));
                            NFBDHelper.Instance.PhoneConnectRequestReject(connetRejectPN);
                            break;
                        case IPCSocketConstant.CMD_C2S_USB_REQUESTAGREE:
                            Log.D("receive CMD_C2S_USB_REQUESTAGREE");
                            // USB confirm answers go to TccpClientHelper with true here and false
                            // in the reject case, instead of to NFBDHelper.
                            TccpClientHelper.Instance.SendConnectConfirmResponse(true);
                            break;
                        case IPCSocketConstant.CMD_C2S_USB_REQUESTREJECT:
                            Log.D("receive CMD_C2S_USB_REQUESTREJECT");
                            TccpClientHelper.Instance.SendConnectConfirmResponse(false);
                            break;
                        case IPCSocketConstant.CMD_C2S_TARGETDEVICE_0003:
                            Log.D("receive CMD_C2S_TARGETDEVICE_0003");
                            // Data must hold a single value that fits in a byte; out-of-range
                            // values throw, and Receive's per-message catch logs them.
                            var node3 = JsonUtil.Deserialize<byte>(JsonUtil.Serialize(serviceModel.Data));
                            NFBDHelper.Instance.Write0003(node3);
                            break;
                        case IPCSocketConstant.CMD_C2S_TARGETDEVICE_0002:
                            Log.D("receive CMD_C2S_TARGETDEVICE_0002");
                            var node2 = JsonUtil.Deserialize<byte>(JsonUtil.Serialize(serviceModel.Data));
                            NFBDHelper.Instance.Write0002(node2);
                            break;
                        case IPCSocketConstant.CMD_C2S_NFC_WIRECTNFC:
                            Log.D("receive CMD_C2S_NFC_WIRECTNFC");
                            var nfcSendmsg = JsonUtil.Deserialize<byte>(JsonUtil.Serialize(serviceModel.Data));
                            // NFC messages take the same single-byte path as the 0002 and 0003
                            // writes, but go to NFCTPHelper.
                            NFC.NFCTPHelper.Instance.NfcMsgGoChannelInject(nfcSendmsg);
                            break;
                        case IPCSocketConstant.CMD_C2S_P2PABORT_RESETBLE:
                            Log.D("receive CMD_C2S_P2PABORT_RESETBLE");
                            // Asks NFBDHelper to reject the phone after a peer-to-peer abort.
                            NFBDHelper.Instance.P2perrorReposToRejectPhone();
                            break;
                        default:                  
                            break;
                    }
                    
                }
            }
            else
            {
                // This branch is reached for empty text, e.g. a frame whose content is only
                // spaces.
                Log.E("Client Connect Fail : Begin To Stop Scan And StartAdvertisment");
                NFBDHelper.Instance.StopScan();
                NFBDHelper.Instance.StartAdvertisment();
            }
            
        }

        /// <summary>
        /// 关闭单个连接
        /// </summary>
        /// <param name="ip"></param>
        private void Close(string ip)
        {
            // Called both on a clean close and on a socket error; removing a key that is already
            // gone does nothing.
            Log.D("客户端： " + ip + " 断开连接");
            // Only the dictionaries are updated; the socket itself is not closed here.
            lock (LockObj)
            {
                ClientSocketList.Remove(ip);
                ReceiveBufferDic.Remove(ip);
            }
        }

        /// <summary>
        /// Sends the hello to every connected client. Accept calls it with Data 0 right after
        /// adding the new socket, so clients that were already connected get it too.
        /// </summary>
        public void SendHello(int data = 0)
        {
            var sendModel = new BleScoketModel() { Type = IPCSocketConstant.CMD_C2S_HELLO, Data = data };
            var sendMsg = JsonUtil.Serialize(sendModel);
            ClientSendMsg(sendMsg);
        }

        /// <summary>
        /// Builds the JSON text only; sending is up to the caller.
        /// </summary>
        public string SendConnectConfirmResponse(int type, object data = null)
        {
            // Only Type and Data are set; data defaults to null when the caller omits it.
            BleScoketModel sendmodel = new BleScoketModel()
                { Type = type, Data = data };
            var sendMsg = JsonUtil.Serialize(sendmodel);
            return sendMsg;
        }

        /// <summary>
        /// Sends the message to every connected client in turn. Because it holds LockObj, it also
        /// waits for any dictionary add or remove running in Accept or Close.
        /// </summary>
        public void ClientSendMsg(string sendMsg)
        {
            // Serialises sends so frames from different threads do not interleave on a socket.
            lock (LockObj)
            {
                // Logs how many entries the dictionary holds, including any whose socket is no
                // longer connected.
                Log.D("[ClientSocketList] : {0}", ClientSocketList.Count );
                // The same payload goes to every connected client; a send failure is logged and
                // the loop continues with the next client.
                foreach (var socket in ClientSocketList)
                {
                    // Sockets that report not connected are skipped but stay in the dictionary
                    // until Receive or Close removes them.
                    if (socket.Value.Connected)
                    {
                        try
                        {
                            // The framed buffer is built again for each client from the same text,
                            // so every client gets the same bytes.
                            byte[] buffer = SerializeSocketData.GetSendData(sendMsg);
                            socket.Value.Send(buffer);
                            Log.D($"ClientSendMsg : " + sendMsg);
                        }
                        catch (Exception e)
                        {
                            // RemoteEndPoint is read inside the catch, so if it throws, that
                            // exception leaves the loop and later clients get nothing.
                            Log.E(socket.Value.RemoteEndPoint.ToString() + " ClientSendMsg Error :" + e.Message);
                        }
                    }
                }
            }
        }
    }
}
