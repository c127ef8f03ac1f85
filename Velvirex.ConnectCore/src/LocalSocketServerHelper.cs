using CommonLib.Constant;
using Google.Protobuf;
using System;
using System.Diagnostics;
using System.IO;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Runtime;
using System.Text;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using Velvirex.ConnectCore.gRpc;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary;
using Velvirex.Dictionary.Cast;
using Velvirex.Dictionary.Common;
using Velvirex.Dictionary.DataReport;
using Velvirex.Dictionary.FileControl;
using Velvirex.Helper;
using Velvirex.Helper.Config;
using Velvirex.Helper.Enums;
using Velvirex.Helper.Socket.Models;
using Velvirex.Helper.TCCP.Models;
using SupplyProperties = Velvirex.Helper.TCCP.Models.SupplyProperties;

namespace Velvirex.ConnectCore
{
    /// <summary>
    /// This is a singleton loopback server for the screen-casting helper. Outgoing frames are
    /// HEADER, then an Int32 SocketCode, then fields in the order the helper reads them. Writes are
    /// locked per frame, so callers on different threads do not interleave frames.
    /// </summary>
    public class LocalSocketServerHelper : IDisposable
    {
        private const int DISCONNECT_CMD_RETRY_MAX = 5;
        private const int DISCONNECT_CMD_RETRY_INTERVAL = 250;
        private static LocalSocketServerHelper _instance = null;
        private static readonly object obj = new object();
        /// <summary>
        /// The reader and writer wrap the single accepted client stream. The read loop assigns them
        /// once a client connects, and they are null before that, which is the state the send
        /// guards test for.
        /// </summary>
        private BinaryReader _reader;
        private BinaryWriter _writer;
        /// <summary>
        /// Every outgoing frame is written while this lock is held. Monitor locks are reentrant, so
        /// SendCast can call the other senders while it already holds the lock on the same thread.
        /// </summary>
        private readonly object _writeLock = new object();
        private Thread _serverThread;
        private TcpClient _client = null;
        /// <summary>
        /// Only ever set to true, and only by a CMD_C2S_DISCONNECT_ACK frame in the read loop.
        /// </summary>
        private bool _hasReceiveDisconnectAck = false;
        public bool HasReceiveDisconnectAck => _hasReceiveDisconnectAck;
        /// <summary>
        /// Port chosen in CreateServer; it keeps the int default of 0 until CreateServer runs.
        /// </summary>
        public int castIpcPort;
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each building an instance.
        /// </summary>
        public static LocalSocketServerHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new LocalSocketServerHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Written by StopServer and read by the loop on different threads, hence volatile. A false
        /// value during a read error marks that error as the result of a deliberate shutdown.
        /// </summary>
        private volatile bool _isRunning = false;

        /// <summary>
        /// The same test the send methods run before writing: a client that reports connected and a
        /// writer the read loop has already created.
        /// </summary>
        public bool CanConnect()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                return true;
            }
            return false;
        }

        public void CreateServer()
        {
            Log.D($"LocalSocketServerHelper CreateServer");
            // Random.Next(10000, 30000) yields a seed from 10000 to 29999, and
            // DeviceUtil.GetFirstAvailablePort turns that seed into the port actually used.
            int port = DeviceUtil.GetFirstAvailablePort(new Random().Next(10000, 30000));
            castIpcPort = port;
            // The listener runs on its own thread and receives the port as its object argument,
            // which LocalSocketServerRun unboxes.
            _serverThread = new Thread(new ParameterizedThreadStart(LocalSocketServerRun));
            _serverThread.Start(port);
            // Raised as soon as the thread starts, not when a client connects. At this point
            // CanConnect can still be false, and castIpcPort is already set.
            OnServerReady?.Invoke();
        }

        public void StopServer()
        {
            try
            {
                Log.D("StopServer");
                // The flag is cleared before the closes below, so the read error they cause is
                // logged as a forced shutdown instead of triggering TccpClientHelper.Disconnect.
                _isRunning = false;
                _reader?.Close();
                _client?.Close();

            }
            catch (Exception e)
            {
                Log.E("StopServer Error {0}", e);
            }
        }

        /// <summary>
        /// Declared async void and started on a dedicated thread, so nothing awaits it and its
        /// exceptions are never returned to a caller. A new thread has no synchronization context,
        /// so code after an await that completes asynchronously continues on a thread-pool thread.
        /// </summary>
        private async void LocalSocketServerRun(object obj)
        {
            Log.D("LocalSocketServerRun");
            int port = (int)obj;
            // Awaits a client on the loopback address only. The returned TcpClient is the one
            // connection this loop serves.
            _client = await TcpUtil.CreateTcpServer(IPAddress.Parse("127.0.0.1"), port);
            // Set once a client exists. StopServer later clears it so that read errors caused by
            // the shutdown are treated as expected.
            _isRunning = true;
            // The three using blocks share one stream. When the loop ends by break, return or
            // disconnection, the writer, reader and stream are disposed together.
            using (var stream = _client.GetStream())
            using (_reader = new BinaryReader(stream))
            using (_writer = new BinaryWriter(stream))
            {
                Log.D("停止监听 此操作确保只有一个Client连接 且为第一个");
                Log.D("client connected");
                // Runs until the client reports disconnected. A short header read or the restart
                // reply leaves the loop earlier.
                while (_client?.Connected ?? false)
                {
                    try
                    {
                        // BinaryReader.ReadBytes returns fewer bytes than requested only at end of
                        // stream, so a short read here means the helper closed the connection.
                        byte[] headerBytes = _reader.ReadBytes(4);
                        if (headerBytes.Length < 4)
                        {
                            break;
                        }
                        var header = ByteUtil.Bytes2String(headerBytes);
                        // A mismatched header drops only these four bytes and tries the next four.
                        // Nothing after the header is consumed, so any payload that followed is
                        // then read as headers.
                        if (!"CAST".Equals(header))
                        {
                            continue;
                        }
                        // Read as a little-endian Int32, matching BinaryWriter. Codes not listed
                        // below fall through the switch, and the next header read starts right
                        // after the code, so any payload an unlisted code carries gets parsed as
                        // headers.
                        int code = _reader.ReadInt32();
                        Log.D("receive receive code:{0}", code);
                        switch (code)
                        {
                            case (int)SocketCode.CMD_C2S_BACKUPMESSAGE:
                                // ReadString expects BinaryWriter's 7-bit length prefix followed
                                // by that many UTF-8 bytes.
                                string msg = _reader.ReadString();
                                gRpcClient.Instance.SendBackupMessage(msg);
                                break;
                            case (int)SocketCode.CMD_C2S_HELLO:
                                Log.D("receive CMD_C2S_HELLO");
                                // A HELLO makes the server push the cast parameters at once.
                                // SendCast returns false and writes nothing if the phone port or
                                // IP is not set yet.
                                SendCast();
                                break;
                            case (int)SocketCode.CMD_C2S_STOREAGE:
                                Log.D("receive CMD_C2S_STOREAGE");
                                // Two Int64 values, used then total, in that order.
                                // gRpcClient.UpConnectDeviceInfo then reports the updated
                                // currentPhone.
                                long used = _reader.ReadInt64();
                                long total = _reader.ReadInt64();
                                SupplyProperties.Instance.currentPhone.usedSize = used;
                                SupplyProperties.Instance.currentPhone.totalSize = total;
                                gRpcClient.Instance.UpConnectDeviceInfo();
                                Log.D("receive CMD_C2S_STOREAGE size:{0}, total:{1}", used, total);
                                break;
                            case (int)SocketCode.CMD_C2S_AP_OPEN:
                                Log.D("receive CMD_C2S_AP_OPEN");
                                // AP open and AP close differ only in the bool passed to
                                // SendNetWorkShareOperateRequest.
                                TccpClientHelper.Instance.SendNetWorkShareOperateRequest(true);
                                break;
                            case (int)SocketCode.CMD_C2S_AP_CLOSE:
                                Log.D("receive CMD_C2S_AP_CLOSE");
                                TccpClientHelper.Instance.SendNetWorkShareOperateRequest(false);
                                break;
                            case (int)SocketCode.CMD_C2S_DISCONNECT:
                                // The CMD_S2C_DISCONNECT reply is written before the local
                                // teardown, while the connection to the helper can still carry it.
                                this.Disconnect();
                                this.CastSendTearDown();
                                break;
                            case (int)SocketCode.CMD_C2S_DISCONNECT_ACK:
                                Log.D("receive CMD_C2S_DISCONNECT_ACK");
                                this._hasReceiveDisconnectAck = true;
                                // DeleteFileForBat sleeps and polls for several seconds, and
                                // running it inline would stop frame reading for that long. As a
                                // background thread it also does not keep the process alive at
                                // exit.
                                Thread thread = new Thread(DeleteFileForBat);
                                thread.IsBackground = true;
                                thread.Start();
                                break;
                            case (int)SocketCode.CMD_C2S_NOTIFY_IS_CASTING:
                                Log.D("receive CMD_C2S_NOTIFY_IS_CASTING");
                                // One byte is read as a bool, and the value goes both into
                                // currentPhone and to gRPC.
                                bool isCasting = _reader.ReadBoolean();
                                SupplyProperties.Instance.currentPhone.isCasting = isCasting;
                                gRpcClient.Instance.UpdateCastState(isCasting);
                                break;
                            case (int)SocketCode.CMD_S2C_NOTIFICATION_MESSAGE:
                                Log.D("receive CMD_S2C_NOTIFICATION_MESSAGE");
                                // Title, text and a bool are read and then discarded. The reads
                                // are still needed, because skipping them would leave these fields
                                // to be parsed as the next header.
                                string title = _reader.ReadString();
                                string text = _reader.ReadString();
                                _reader.ReadBoolean();
                                break;
                            case (int)SocketCode.CMD_C2S_GET_STARTSTATE_ACK:
                                Log.D("receive CMD_C2S_GET_STARTSTATE_ACK");
                                // The state changes before the response flag is set, so a waiter
                                // polling the flag reads the answered state.
                                TccpCastUtil.ChangeReStartState(_reader.ReadBoolean());
                                TccpCastUtil.receivedGetStartStateResponse = true;
                                break;
                            case (int)SocketCode.CMD_C2S_SCREEN_RESULTEVENT:
                                Log.D("receive CMD_C2S_SCREEN_RESULTEVENT");
                                {
                                    // The braces scope size so the next case can declare its own.
                                    // The payload is an Int32 byte count followed by that many
                                    // UTF-8 JSON bytes; for a count of 120, exactly 120 bytes are
                                    // read. A negative count makes ReadBytes throw, and the catch
                                    // below handles it.
                                    int size = _reader.ReadInt32();
                                    byte[] resultEventBytes = _reader.ReadBytes(size);
                                    Velvirex.Helper.Socket.Models.ScreenResultEvent scnResultEvent = JsonUtil.Deserialize<Velvirex.Helper.Socket.Models.ScreenResultEvent>(Encoding.UTF8.GetString(resultEventBytes));
                                    // The JSON model is copied field by field into the stream
                                    // message. EventType is cast by number, so the two enums must
                                    // keep matching numeric values.
                                    ScreenResultEvent screenResultEvent = new ScreenResultEvent
                                    {
                                        EventType = (ScreenResultEvent.Types.ScreenEventType)scnResultEvent.EventType,
                                        Result = scnResultEvent.Result,
                                        Id = scnResultEvent.Id,
                                        Context = scnResultEvent.Context,
                                        ExtendMode = scnResultEvent.extendMode
                                    };
                                    Log.D($"CMD_C2S_SCREEN_RESULTEVENT extendMode={scnResultEvent.extendMode}");
                                    // Awaited inside the loop, so no further frame is read until
                                    // NotifyScreenResultEventStreams completes.
                                    await GRpcServiceStreamManager.Instance.NotifyScreenResultEventStreams(screenResultEvent);
                                    break;
                                }
                            case (int)SocketCode.CMD_C2S_SCREEN_TCCPEVENT:
                                Log.D("receive CMD_C2S_SCREEN_TCCPEVENT");
                                {
                                    // Same layout as the result event: an Int32 length, then that
                                    // many UTF-8 JSON bytes.
                                    int size = _reader.ReadInt32();
                                    byte[] tccpEventBytes = _reader.ReadBytes(size);
                                    Velvirex.Helper.Socket.Models.ScreenTccpEvent scnTccpEvent = JsonUtil.Deserialize<Velvirex.Helper.Socket.Models.ScreenTccpEvent>(Encoding.UTF8.GetString(tccpEventBytes));
                                    // EventType is cast by number, as for the result event, and
                                    // the extendMode check below may still replace it.
                                    ScreenTccpEvent screenTccpEvent = new ScreenTccpEvent
                                    {
                                        EventType = (ScreenTccpEvent.Types.ScreenTccpEventType)scnTccpEvent.EventType,
                                        Id = scnTccpEvent.Id,
                                        ResolutionWidth = scnTccpEvent.ResolutionWidth,
                                        ResolutionHeight = scnTccpEvent.ResolutionHeight,
                                        Orientation = scnTccpEvent.Orientation,
                                        ResolutionFps = scnTccpEvent.ResolutionFps,
                                        QualityMode = scnTccpEvent.QualityMode,
                                        Status = scnTccpEvent.Status,
                                        Reason = scnTccpEvent.Reason,
                                    };
                                    // An ExtendMode of 0 overrides whatever EventType the helper
                                    // reported, and the event is forwarded as RequestDestroyScreen.
                                    if (scnTccpEvent.ExtendMode == 0)
                                    {
                                        screenTccpEvent.EventType = ScreenTccpEvent.Types.ScreenTccpEventType.RequestDestroyScreen;
                                    }
                                    Log.D($"CMD_C2S_SCREEN_TCCPEVENT,eventType={screenTccpEvent.EventType}");
                                    // Awaited like the result event, so the next frame waits until
                                    // this notification completes.
                                    await GRpcServiceStreamManager.Instance.NotifyScreenTccpEventStreams(screenTccpEvent);
                                    break;
                                }
                            case (int)SocketCode.CMD_INVOKE_RESTART:
                                Log.D($"receive CMD_INVOKE_RESTART");
                                // Sets the flag that WaitForReceivedRestartResponse polls. The
                                // return then ends both the loop and the method, which disposes
                                // the stream, reader and writer.
                                receivedRestartResponse = true;
                                return;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any read or handler exception lands here, including end of stream from
                        // ReadInt32. Afterwards the loop carries on for as long as the client
                        // still reports connected.
                        if (_isRunning)
                        {
                            Log.ETccp("local socket server read error: {0}", e);
                            // While the server is running, a read error is treated as a lost
                            // helper, and the TCCP session is disconnected as well.
                            TccpClientHelper.Instance.Disconnect();
                        }
                        else
                        {
                            Log.D("local socket server forced shutdown log");
                        }
                    }
                }
            }
        }

        private void RunBat(string batPath)
        {
            // Runs the script and blocks until it exits. The working directory is the script's own
            // folder, so relative paths inside the script resolve there.
            Process p = new Process();
            FileInfo fi = new FileInfo(batPath);
            p.StartInfo.WorkingDirectory = fi.Directory.FullName;
            p.StartInfo.FileName = batPath;
            p.StartInfo.CreateNoWindow = false;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
        }

        private void DeleteFileForBat()
        {

            // Timing: a 200 ms pause, then up to 10 tries. While the named process runs, each try
            // waits 500 ms, so if the process never exits the loop ends after about 5 s, and the
            // script is deleted without running about 6.2 s after the start.
            Thread.Sleep(200);
            int retry = 10;
            for (int i = 0; i < retry; i++)
            {
                // Once the process is gone, the code waits 1 s, runs the script if it exists and
                // stops. If the script is absent, each remaining try repeats the 1 s wait.
                if (AppUtil.AlreadyProcessRunning("OneLeap_Cast"))
                {

                    Thread.Sleep(500);

                }
                else
                {
                    // Exceptions from starting or waiting on the script are swallowed, and the
                    // next try proceeds.
                    try
                    {
                        Thread.Sleep(1000);
                        string path = AppDomain.CurrentDomain.BaseDirectory + "Cast//dele.bat";
                        if (File.Exists(path))
                        {
                            RunBat(path);
                            break;
                        }
                    }
                    catch
                    {

                    }
                }
            }
            Thread.Sleep(1000);
            try
            {
                // The script is removed whether or not it ran. File.Delete does not throw for a
                // missing file, so errors logged here come from access or path problems.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Cast//dele.bat");
            }
            catch (Exception e)
            {
                Log.E("DeleteFileForBat Error {0}", e);
            }
        }

        private void CloseFileTransferDialog()
        {

        }
        /// <summary>
        /// Runs when the helper asks to disconnect. It always reports DisConnected to gRPC, but
        /// resets the session state only if the PC was marked busy.
        /// </summary>
        public void CastSendTearDown()
        {
            gRpcClient.Instance.UpdateConnectState("DisConnected");
            if (SupplyProperties.Instance.pcConnectStatus.isPCBusy)
            {
                SupplyProperties.Instance.pcConnectStatus.isPCBusy = false;
                TccpClientHelper.Instance.Disconnect();
                // currentPhone is replaced with a new empty instance instead of being left null,
                // so code that reads its fields afterwards still finds an object.
                SupplyProperties.Instance.currentPhone = null;
                SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone();
                NFBDHelper.Instance?.P2PStop();
            }

            // Runs whether or not the PC was busy.
            TccpCastUtil.StartCastProcess();

        }

        /// <summary>
        /// Only the default retryCount of 0 does anything. State is reset and DisConnected is
        /// reported at once, while the TCCP disconnect and the P2P stop run in a continuation about
        /// 200 ms later, after this method has returned.
        /// </summary>
        public void SendDisconnect(int retryCount = 0)
        {
            if (retryCount == 0)
            {
                SupplyProperties.Instance.pcConnectStatus.isPCBusy = false; // pc is idle after casting disconnect
                SupplyProperties.Instance.currentPhone = null;
                SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone();
                gRpcClient.Instance.UpdateConnectState("DisConnected");
                TccpCastUtil.StartCastProcess();
                // The ContinueWith lambda runs on a thread-pool thread, and this caller never
                // observes any exception it throws.
                Task.Delay(200).ContinueWith(t =>
                {
                    TccpClientHelper.Instance.Disconnect();
                    NFBDHelper.Instance?.P2PStop();
                });

            }
        }
        /// <summary>
        /// Writes a CMD_S2C_DISCONNECT frame with no payload, without a connection check first.
        /// With no writer or a closed stream, the resulting exception is caught and only its stack
        /// trace is logged.
        /// </summary>
        public void Disconnect()
        {
            // The lock covers the whole try/catch statement, so the catch also runs while the lock
            // is held.
            lock (_writeLock)
            try
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write((int)SocketCode.CMD_S2C_DISCONNECT);
            }
            catch (Exception e)
            {
                Log.D("send CMD_S2C_DISCONNECT error: {0}", e.StackTrace);
            }
        }
        /// <summary>
        /// Asks the helper for its start state and does not wait for the answer. The read loop sets
        /// TccpCastUtil.receivedGetStartStateResponse when CMD_C2S_GET_STARTSTATE_ACK arrives.
        /// Returns true once the frame is written.
        /// </summary>
        public bool SendGetStartState()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    // The flag is cleared under the lock and before the write, so a true seen
                    // afterwards can only come from an answer to this request or a later one.
                    TccpCastUtil.receivedGetStartStateResponse = false;
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_GET_STARTSTATE);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_GET_STARTSTATE error: {0}", e.StackTrace);
                    return false;
                }
            }
            else
            {
                Log.D("send CMD_S2C_GET_STARTSTATE fail: writer is null");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the CAST frame followed by USERNAME, EX_ABILITY and SYN_CONNECT_TYPE frames, all
        /// under one hold of _writeLock, so no other sender's frame can land between them.
        /// </summary>
        public bool SendCast()
        {
            Log.D("P2P_REMOTE_IP:{0}  SDK_PORT:{1}", SupplyProperties.Instance.currentPhone.phoneIp, SupplyProperties.Instance.currentPhone.port.ToString());
            bool result = false;
            // Requires a nonzero phone port, a writer, a connected client and a non-empty phone
            // IP. If any condition fails, the method returns false without writing.
            if (SupplyProperties.Instance.currentPhone.port != 0
            && _writer != null
            && _client.Connected
            && SupplyProperties.Instance.currentPhone.phoneIp != "")
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_CAST");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_CAST);
                    // Fields after the code: the port, the phone IP string, then a fixed address
                    // string. The helper has to read them in exactly this order.
                    _writer.Write(SupplyProperties.Instance.currentPhone.port);
                    _writer.Write(SupplyProperties.Instance.currentPhone.phoneIp);
                    _writer.Write("192.168.137.1");
                    // The nested senders take _writeLock again on this thread, which Monitor
                    // allows. They catch and log their own errors, so result stays true even if
                    // one of them fails to write.
                    SendPhoneName();
                    SendExAbility();
                    SendConnectType();
                    result = true;
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_CAST error: {0}", e.StackTrace);
                    result = false;
                }
            }
            else
            {
                Log.D("send CMD_S2C_CAST fail: writer is null");
                return false;
            }
            return result;
        }
        public void P2pConnected(bool state)
        {
            // The state argument is not used; every call resends the full set of cast frames.
            SendCast();
        }
        public void SendPhoneName()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {

                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_USERNAME);
                    _writer.Write(SupplyProperties.Instance.currentPhone.deviceName);
                    _writer.Write(SupplyProperties.Instance.currentPhone.isRecDisplaylock);
                    _writer.Write(SupplyProperties.Instance.currentPhone.brandName);
                    // isRecDisplaylock is one-shot: it is cleared only after all three writes
                    // succeed, so the next USERNAME frame carries false unless something sets the
                    // flag again.
                    SupplyProperties.Instance.currentPhone.isRecDisplaylock = false;
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_USERNAME error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_USERNAME fail: writer is null");
            }
        }
        public void SendExAbility()
        {


            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    // protocolVersion is fixed at 0 and contents comes from currentPhone. The
                    // whole model travels as one length-prefixed JSON string.
                    TccpExAbilityModel tccpExAbilityModel = new TccpExAbilityModel
                    {
                        protocolVersion = 0,
                        contents = SupplyProperties.Instance.currentPhone.contents
                    };
                    string json = JsonUtil.Serialize(tccpExAbilityModel);
                    Log.D("SendExAbility {0}", json);
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_EX_ABILITY);
                    _writer.Write(json);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_EX_ABILITY error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_EX_ABILITY fail: writer is null");
            }
        }

        public void SendConnectType()
        {
            Log.D("SendConnectType {0}", SupplyProperties.Instance.currentPhone.connectType);
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {

                    int connectTypeValue = 0;
                    // Maps connectType to a single bit value: PHONE_2_PC sends 2, PC_2_PHONE 4,
                    // SCAN 8 and USB 16. Any other string, including null, falls to default and
                    // sends 0. The match is case-sensitive, so "usb" also sends 0.
                    switch (SupplyProperties.Instance.currentPhone.connectType)
                    {
                        case "PHONE_2_PC":
                            connectTypeValue = 2;
                            break;
                        case "PC_2_PHONE":
                            connectTypeValue = 4;
                            break;
                        case "SCAN":
                            connectTypeValue = 8;
                            break;
                        case "USB":
                            connectTypeValue = 16;
                            break;
                        default:
                            connectTypeValue = 0;
                            break;
                    }
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_SYN_CONNECT_TYPE);
                    _writer.Write(connectTypeValue);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SYN_CONNECT_TYPE error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SYN_CONNECT_TYPE fail: writer is null");
            }
        }

        public void SendDisplayLock(int state)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_DISPLAY_LOCK");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_DISPLAY_LOCK);
                    // state goes out as a 4-byte Int32.
                    _writer.Write(state);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_DISPLAY_LOCK error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_DISPLAY_LOCK fail: writer is null");
            }
        }
        public void SendDisplaySecure(int state)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_DISPLAY_SECURE");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_DISPLAY_SECURE);
                    // Same Int32 layout as SendDisplayLock, under its own code.
                    _writer.Write(state);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_DISPLAY_SECURE error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_DISPLAY_SECURE fail: writer is null");
            }
        }
        /// <summary>
        /// Reuses CMD_S2C_CAST but writes nothing after the code, whereas SendCast follows that
        /// code with the port and two strings.
        /// </summary>
        public void SendDisconnectCast()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {

                    Log.D("send CMD_S2C_CAST");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_CAST);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_CAST error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_CAST fail: writer is null");
            }
        }
        public bool StopCastWindow()
        {
            bool res = false;
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_CLOSECASTWINDOW");

                    // The offset-and-count overload writes the whole HEADER array, which is the
                    // same output the one-argument form produces.
                    _writer.Write(LocalSocketConstant.HEADER, 0, LocalSocketConstant.HEADER.Length);
                    _writer.Write((int)SocketCode.CMD_S2C_CLOSECASTWINDOW);
                    // True only when both writes succeed. The helper's reaction is not awaited.
                    res = true;
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_CLOSECASTWINDOW error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_CLOSECASTWINDOW fail: writer is null");
            }
            return res;
        }

        public bool SendReCast()
        {
            bool result = false;
            Log.D($"SendReCast");
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_RECAST");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_RECAST);
                    // Like StopCastWindow, this reports only that the frame was written, not that
                    // the helper acted on it.
                    result = true;
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_RECAST error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_RECAST fail: writer is null");
            }
            return result;
        }
        /// <summary>
        /// The cancel-in and cancel-out frames carry no payload, so only the code tells them apart.
        /// </summary>
        public void SendCancelFileTransferIn()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_CANCEL_FILE_TRANSFER_IN");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_CANCEL_FILE_TRANSFER_IN);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_CANCEL_FILE_TRANSFER_IN error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_CANCEL_FILE_TRANSFER_IN fail: writer is null");
            }
        }
        public void SendCancelFileTransferOut()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_CANCEL_FILE_TRANSFER_OUT");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_CANCEL_FILE_TRANSFER_OUT);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_CANCEL_FILE_TRANSFER_OUT error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_CANCEL_FILE_TRANSFER_OUT fail: writer is null");
            }
        }
        #region Expand Mode
        /// <summary>
        /// The mode-switch frames here, expand, disconnect expand, MORRIR_TO_EXPAND and
        /// EXPAND_TO_MORRIR, carry nothing after the code.
        /// </summary>
        public void SendExpand()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_EXPAND");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_EXPAND);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_EXPAND error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_EXPAND fail: writer is null");
            }
        }

        public void SendDisconnectExpand()
        {

            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_EXPAND");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_DISCONNECT_EXPAND);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_EXPAND error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_EXPAND fail: writer is null");
            }
        }
        public void SendMorrirToExpand()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_MORRIR_TO_EXPAND);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_MORRIR_TO_EXPAND fail: writer is null");
            }
        }

        public void SendExpandToMorrir()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_EXPAND_TO_MORRIR);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_MORRIR_TO_EXPAND fail: writer is null");
            }
        }

        public void SendExpandSettingChangeImageQuality(long imageQuality)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_SETTING_CHANGE_IMAGE_QUALITY);
                    // imageQuality is a long, so 8 bytes follow the code. The frame-rate setting
                    // sends a 4-byte int instead, and the helper must read matching widths.
                    _writer.Write(imageQuality);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_MORRIR_TO_EXPAND fail: writer is null");
            }
        }
        public bool SendAPOPENButtonState(bool state)
        {
            bool res = false;
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_C2S_AP_STATE");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_AP_STATE);
                    // BinaryWriter writes the bool as one byte, 1 or 0, under the code
                    // CMD_S2C_AP_STATE.
                    _writer.Write(state);
                    res = true;
                }
                catch (Exception e)
                {
                    Log.D("send CMD_C2S_AP_STATE error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_C2S_AP_STATE fail: writer is null");
            }

            return res;
        }
        public void SendExpandSettingChangeFrameRate(int frameRate)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_SETTING_CHANGE_FRAME_RATE);
                    _writer.Write(frameRate);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_MORRIR_TO_EXPAND error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_MORRIR_TO_EXPAND fail: writer is null");
            }
        }
        /// <summary>
        /// Payload after the code: width, height and fps as Int32, quality as Int64, isfirstUse as
        /// a bool, ctx as Int64 and isExtendMode as a bool. That makes 4+4+4+8+1+8+1 = 30 bytes
        /// after the code.
        /// </summary>
        public void SendCreateScreen(int width, int height, int fps, long quality, bool isfirstUse, long ctx, bool isExtendMode)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_CREATESCREEN");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_UI_INVOKE_CREATESCREEN);
                    _writer.Write(width);
                    _writer.Write(height);
                    _writer.Write(fps);
                    _writer.Write(quality);
                    _writer.Write(isfirstUse);
                    _writer.Write(ctx);
                    _writer.Write(isExtendMode);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_CREATESCREEN error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SCREEN_INVOKE_CREATESCREEN fail: writer is null");
            }
        }
        /// <summary>
        /// Same fields as SendCreateScreen, but with a leading Int64 id and no isfirstUse:
        /// 8+4+4+4+8+8+1 = 37 bytes after the code.
        /// </summary>
        public void SendResetScreenConfig(long id, int width, int height, int fps, long quality, long ctx, bool isExtendMode)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_RESETSCREENCONFIG");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_UI_INVOKE_RESETSCREENCONFIG);
                    _writer.Write(id);
                    _writer.Write(width);
                    _writer.Write(height);
                    _writer.Write(fps);
                    _writer.Write(quality);
                    _writer.Write(ctx);
                    _writer.Write(isExtendMode);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_RESETSCREENCONFIG error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SCREEN_INVOKE_RESETSCREENCONFIG fail: writer is null");
            }
        }
        /// <summary>
        /// Two Int64 values, id then ctx, so 16 bytes follow the code. Pause and resume use this
        /// same layout under their own codes.
        /// </summary>
        public void SendDestroyScreen(long id, long ctx)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_DESTROYSCREEN");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_UI_INVOKE_DESTROYSCREEN);
                    _writer.Write(id);
                    _writer.Write(ctx);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_DESTROYSCREEN error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SCREEN_INVOKE_DESTROYSCREEN fail: writer is null");
            }
        }

        /// <summary>
        /// id as Int64, facing as Int32 and ctx as Int64: 20 bytes after the code.
        /// </summary>
        public void SendRotationScreen(long id, int facing, long ctx)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_ROTATIONSCREEN");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_UI_INVOKE_ROTATIONSCREEN);
                    _writer.Write(id);
                    _writer.Write(facing);
                    _writer.Write(ctx);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_ROTATIONSCREEN error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SCREEN_INVOKE_ROTATIONSCREEN fail: writer is null");
            }
        }
        public void SendPauseScreen(long id, long ctx)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_PAUSESCREEN");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_UI_INVOKE_PAUSESCREEN);
                    _writer.Write(id);
                    _writer.Write(ctx);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_PAUSESCREEN error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SCREEN_INVOKE_PAUSESCREEN fail: writer is null");
            }
        }
        public void SendResumeScreen(long id, long ctx)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                lock (_writeLock)
                try
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_RESUMESCREEN");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_UI_INVOKE_RESUMESCREEN);
                    _writer.Write(id);
                    _writer.Write(ctx);
                }
                catch (Exception e)
                {
                    Log.D("send CMD_S2C_SCREEN_INVOKE_RESUMESCREEN error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send CMD_S2C_SCREEN_INVOKE_RESUMESCREEN fail: writer is null");
            }
        }

        public void Dispose()
        {
            // Closes and disposes the client only when it still reports connected. A read in
            // progress then fails and lands in the loop's catch, where _isRunning is still true,
            // so that failure also disconnects TCCP.
            if (_client?.Connected ?? false)
            {
                _client?.Close();
                _client?.Dispose();
            }
        }
        #endregion
        #region Restart
        /// <summary>
        /// Static and volatile because the read loop sets it on its own thread while the caller of
        /// SendServerRestart polls it.
        /// </summary>
        public static volatile bool receivedRestartResponse = false;
        private void WaitForReceivedRestartResponse()
        {
            // Polls every 5 ms for at most 0.5 s, about 100 checks. It returns the same way on a
            // reply or on timeout, so the caller cannot tell which happened.
            var stopwatch = Stopwatch.StartNew();
            while (!receivedRestartResponse)
            {
                if (stopwatch.Elapsed >= TimeSpan.FromSeconds(0.5))
                {
                    break;
                }
                Thread.Sleep(5);
            }
        }
        public void SendServerRestart()
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                Log.D($"LocalSocketClientHelper send CMD_INVOKE_RESTART");
                // Cleared before the frame is written, so a reply to an earlier restart cannot end
                // this wait early.
                receivedRestartResponse = false;
                lock (_writeLock)
                {
                    // These writes are not inside a try/catch, so a write failure propagates to
                    // the caller instead of being logged.
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_INVOKE_RESTART);
                }
                // The wait runs outside the lock, so other senders can write while this thread
                // polls. The caller blocks for up to about 0.5 s, and a reply also ends the read
                // loop.
                WaitForReceivedRestartResponse();
            }
        }

        public bool SendBackUpMsg(string msg)
        {
            if (_client != null && _client.Connected && _writer != null)
            {
                // Returns true from inside the lock, which is released on return. False means the
                // client was not connected or the write threw.
                lock (_writeLock)
                try
                {
                    Log.D("send SendBackUpMsg");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write((int)SocketCode.CMD_S2C_BACKUPMESSAGE);
                    _writer.Write(msg);
                    return true;
                }
                catch (Exception e)
                {
                    Log.D("send SendBackUpMsg error: {0}", e.StackTrace);
                }
            }
            else
            {
                Log.D("send SendBackUpMsg fail: writer is null");
            }

            return false;
        }
        #endregion
        public delegate void OnServerReadyEvent();
        /// <summary>
        /// Raised by CreateServer right after the listener thread starts.
        /// </summary>
        public event OnServerReadyEvent OnServerReady;
    }


}
