/*
 * Runs the client end of a loopback TCP link to a local service, reading framed commands on a
 * dedicated thread and writing framed replies. Connect starts a thread that connects, sends a
 * hello frame and loops on 4-byte headers. Frames with the header "CAST" carry an int command code
 * and then fields read straight from the shared BinaryReader, so each case must read exactly its
 * own fields or the next frame is misaligned. Commands update static App state, call other
 * helpers, or run work on the UI thread. Once the loop ends with the socket unconnected, the
 * library is torn down and the process killed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommonLib.Constant;
using GalaSoft.MvvmLight.Messaging;
using ObreRen.Constant.UI;
using VelroRen.Module.TCCP.FileTransfer;
using ObreRen.Module.TCCP.Models;
using JsonUtil = Velvirex.Helper.JsonUtil;
using ObreRen.Utils;
using System.Collections.Generic;

namespace VelroRen.Module.IPC
{
    internal class LocalSocketClientHelper
    {
        private static LocalSocketClientHelper _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// Built lazily under a lock; the null test is repeated inside the lock so two threads
        /// racing on first access do not both construct an instance.
        /// </summary>
        public static LocalSocketClientHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new LocalSocketClientHelper();
                        }
                    }
                }

                return _instance;
            }
        }


        /// <summary>
        /// These connection objects are created by the run thread after connecting and closed by
        /// Disconnect, which may run on another thread.
        /// </summary>
        private TcpClient _tcpClient;
        private NetworkStream _networkStream;
        private BinaryReader _reader;
        private BinaryWriter _writer;
        private Thread _clientRunThread;
        /// <summary>
        /// Volatile, so the run loop sees a stop set by Disconnect from another thread.
        /// </summary>
        private volatile bool _isRunning;

        /// <summary>
        /// Handlers receive the reader positioned just after the command code, before the switch
        /// reads that command's fields. Anything a handler reads shifts what the switch then reads.
        /// </summary>
        public event Action<int, BinaryReader> OnCommandReceived;

        public LocalSocketClientHelper()
        {
        }

        /// <summary>
        /// Called on the UI thread when a cast command is accepted, in this fixed order, before the
        /// SDK port is connected.
        /// </summary>
        private void init()
        {
            TccpLibHelper.Instance.TccpLibInstance();
            ExtendScreenLibHelper.Instance.ExtendScreenLibInstance();
            PhoneWindowUtils.Instance.Init();
            ExtendScreenLibHelper.Instance.ExtendScreenLibInstanceCb();
        }

        /// <summary>
        /// Null until a CMD_S2C_EX_ABILITY frame arrives; each such frame replaces the whole model.
        /// </summary>
        private TccpExAbilityModel exAbilityModel = null;
        /// <summary>
        /// The ip variable is only logged; the run thread connects to the same loopback literal
        /// itself. The port is boxed into the thread start argument.
        /// </summary>
        public void Connect(int port)
        {
            string ip = "127.0.0.1";
            Log.DTccp("Connect ip:{0}, port:{1}", ip, port);
            _clientRunThread = new Thread(LocalSocketClientRun);
            _clientRunThread.Start(port);
        }

        /// <summary>
        /// Closing the stream makes a blocked read on the run thread fail, and the loop then exits
        /// on the cleared flag. If a Close throws, the flag is not cleared.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Log.DTccp("Disconnect");
                _reader?.Close();
                _writer?.Close();
                _networkStream?.Close();
                _tcpClient?.Close();
                _isRunning = false;
            }
            catch (Exception ex)
            {
                Log.E("StopServer Error {0}", ex);
            }
        }

        /// <summary>
        /// All reads happen on this thread, except the CAST fields, which are read on the UI thread
        /// while this thread waits in Dispatcher.Invoke.
        /// </summary>
        private void LocalSocketClientRun(object obj)
        {
            int port = (int)obj;
            _tcpClient = new TcpClient();
            // A failed connect is logged and ends this thread without starting the loop.
            try
            {
                _tcpClient.Connect("127.0.0.1", port);
            }
            catch (Exception ex)
            {
                Log.E("Connect Error {0}", ex);
                return;
            }
            _networkStream = _tcpClient.GetStream();
            _writer = new BinaryWriter(_networkStream);
            _reader = new BinaryReader(_networkStream);
            // The hello frame is sent before the loop starts, so it is the first frame the service
            // receives.
            SendHello();
            _isRunning = true; // 设置运行状态为true
            // Both the flag and the socket state must hold, so either Disconnect or a dropped
            // connection stops reading.
            while (_isRunning && (_tcpClient?.Connected ?? false))
            {
                try
                {
                    // ReadBytes returns fewer than 4 bytes at end of stream: the service closed its
                    // end, so this side disconnects and the loop ends.
                    byte[] headerBytes = _reader.ReadBytes(4);
                    if (headerBytes.Length < 4)
                    {
                        Disconnect();
                        break;
                    }
                    // A header other than "CAST" is dropped with nothing else read. The next 4
                    // bytes are then taken as a new header, so the frame's remaining bytes are
                    // scanned as headers until "CAST" lines up.
                    string header = Encoding.UTF8.GetString(headerBytes);
                    if ("CAST".Equals(header))
                    {
                        // ReadInt32 takes the next 4 bytes as a little-endian code.
                        int command = _reader.ReadInt32();
                        OnCommandReceived?.Invoke(command, _reader);
                        // A code with no case reads nothing further, so any payload it has is
                        // taken as the next header.
                        switch (command)
                        {
                            case LocalSocketConstant.CMD_BACKUPMSG:
                                Log.D("LocalSocketClientHelper receive CMD_BACKUPMSG");
                                {
                                    // ReadString expects a 7-bit-encoded length prefix followed by
                                    // UTF-8 bytes, as BinaryWriter.Write(string) produces.
                                    string msg = _reader.ReadString();
                                    Log.D("BACKUPMSG: " + msg);
                                    TccpLibHelper.Instance.SendBackupMsg(msg);
                                }
                                break;
                            case LocalSocketConstant.CMD_S2C_DISCONNECT:
                                Log.D(
                                    "LocalSocketClientHelper receive CMD_S2C_DISCONNECT");

                                // The acknowledgement and the casting=false notice go out before
                                // Disconnect closes the writer.
                                SendDisconnectAck();
                                SendIsCasting(false);
                                // Teardown runs on a pool thread, and the process is killed on the
                                // UI thread 0.5 s after it ends. After the break, the socket is no
                                // longer connected, so the check after the loop schedules the same
                                // teardown and kill again.
                                Task.Run(() =>
                                {
                                    TccpLibHelper.Instance.TearDown();
                                }).ContinueWith(async (t) =>
                                {
                                    await Task.Delay(TimeSpan.FromSeconds(0.5));
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Log.D("Kill cast process");
                                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                                    });
                                });
                                Messenger.Default.Send(
                                    PhoneWindowConstant.P2P_STATE.DISCONNECT,
                                    "p2p_state_change");
                                Thread.Sleep(15);
                                Disconnect();
                                break;
                            case LocalSocketConstant.CMD_S2C_CAST:
                                Log.D(
                                    "LocalSocketClientHelper receive CMD_S2C_CAST");

                                // The fields of this frame are read inside the UI-thread callback,
                                // and taken only when not already casting.
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    int sdkPort = _reader.ReadInt32();
                                    string remoteIp = _reader.ReadString();
                                    string localIp = _reader.ReadString();
                                    if (App.IS_CASTING)
                                    {
                                        Log.D("already cast, skip");
                                        return;
                                    }
                                    App.SDK_PORT = sdkPort;
                                    App.P2P_REMOTE_IP = remoteIp;
                                    App.P2P_LOCAL_IP = localIp;

                                    Log.D("SDK端口:" + App.SDK_PORT + "  手机P2P IP:" + App.P2P_REMOTE_IP + "  本地P2P IP端口:" + App.P2P_LOCAL_IP);

                                    // App.SDK_PORT, set just above, is the port handed to
                                    // TccpLibConnect after init.
                                    init();
                                    PhoneWindowUtils.Instance.TccpLibConnect(App.SDK_PORT);
                                });
                                break;
                            case LocalSocketConstant.CMD_S2C_RECAST:
                                Log.D(
                                    "LocalSocketClientHelper receive CMD_S2C_RECAST");

                                // Carries no payload. The casting flag is set and announced before
                                // the main screen opens.
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    if (App.IS_CASTING)
                                    {
                                        Log.D("already cast, skip");
                                        return;
                                    }
                                    SendIsCasting(true);
                                    PhoneWindowUtils.Instance.OpenMainScreen();
                                });
                                break;
                            case LocalSocketConstant.CMD_S2C_CLOSECASTWINDOW:
                                Log.D(
                                     "LocalSocketClientHelper receive CMD_S2C_CLOSECASTWINDOW");
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    // Goes on only while casting. The port sent with the key event
                                    // is the local IPC port this thread connected to.
                                    if (!App.IS_CASTING)
                                    {
                                        Log.D("already cast, skip");
                                        return;
                                    }
                                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> kvp = new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.CLOSEALLWINDOW, port);
                                    Messenger.Default.Send(
                                        kvp,
                                        "key_event");
                                });
                                break;
                            case LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_IN:
                                Log.D(
                                    "LocalSocketClientHelper receive CMD_S2C_CANCEL_FILE_TRANSFER_IN");

                                FileTransferInHelper.Instance.CancelFileTransfer();
                                break;
                            case LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_OUT:
                                Log.D(
                                    "LocalSocketClientHelper receive CMD_S2C_CANCEL_FILE_TRANSFER_OUT");

                                FileTransferOutHelper.Instance.CancelFileTransfer();
                                break;
                            // This code is handled exactly like CMD_S2C_CANCEL_FILE_TRANSFER_OUT
                            // and reads no payload.
                            case 70086:
                                Log.D(
                                    "LocalSocketClientHelper receive CMD_S2C_CANCEL_FILE_TRANSFER_OUT");

                                FileTransferOutHelper.Instance.CancelFileTransfer();
                                break;
                            case LocalSocketConstant.CMD_S2C_USERNAME:
                                // Fields are read in order: string, bool, then string.
                                App.UserName = _reader.ReadString();
                                Log.D("用户名" + App.UserName);
                                bool disPlayLock = _reader.ReadBoolean();
                                Log.D("isDisplayLock{0}", disPlayLock.ToString());
                                App.brandName = _reader.ReadString();
                                Log.D("brandName{0}", App.brandName);
                                // The flag is stored inverted: true becomes 0 and false becomes 1.
                                // It is not passed to SetSceenState here.
                                if (disPlayLock)
                                {
                                    App.isDisPlayLock = 0;
                                }
                                else
                                {
                                    App.isDisPlayLock = 1;
                                }
                                break;
                            case LocalSocketConstant.CMD_S2C_DISPLAY_LOCK:
                                Log.D("DISPLAY_LOCK");
                                // The raw int is stored and forwarded; SocketOperations treats 0
                                // as pause.
                                App.isDisPlayLock = _reader.ReadInt32();
                                SocketOperations.Instance.SetSceenState(App.isDisPlayLock);
                                break;
                            case LocalSocketConstant.CMD_S2C_DISPLAY_SECURE:
                                SocketOperations.Instance.SetSecureState(_reader.ReadInt32());
                                break;
                            case LocalSocketConstant.CMD_S2C_EX_ABILITY:
                                // The payload is one length-prefixed JSON string; GetAbility
                                // searches it later.
                                exAbilityModel = JsonUtil.Deserialize<TccpExAbilityModel>(_reader.ReadString());
                                break;
                            case LocalSocketConstant.CMD_S2C_AP_STATE:
                                App.isOpenAp = _reader.ReadBoolean();
                                SocketOperations.Instance.SetOpenApResult(App.isOpenAp);
                                break;
                            case LocalSocketConstant.CMD_S2C_SYN_CONNECT_TYPE:
                                App.connectType = _reader.ReadInt32();
                                Log.D("ConnectType {0}", App.connectType);
                                break;
                            case LocalSocketConstant.CMD_S2C_GET_STARTSTATE:
                                Log.D("receive CMD_S2C_GET_STARTSTATE");
                                // True when a remote P2P IP has been stored by a cast command. If
                                // the value is null, Equals throws, the catch logs it, and no
                                // reply is sent.
                                bool flag = !App.P2P_REMOTE_IP.Equals("");
                                SendStartState(flag);
                                break;
                            case LocalSocketConstant.CMD_INVOKE_RESTART:
                                // The reply uses the same restart code that was received.
                                SendServerRestart();
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the loop goes on; after Disconnect, the cleared
                    // flag or lost connection ends it.
                    Log.D("LocalSocketClientRun exception {0}", ex.StackTrace);
                }
            }
            // Skipped only if the loop ended while the socket still reports connected.
            if (_tcpClient?.Connected != true)
            {
                Task.Run(() =>
                {
                    TccpLibHelper.Instance.TearDown();
                }).ContinueWith(async (t) =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(0.5));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Log.D("Kill cast process");
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    });
                });
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on servicename; false before any ability frame arrives.
        /// </summary>
        public bool GetAbility(String ability)
        {
            if (exAbilityModel != null)
            {
                if (exAbilityModel.contents.Exists(t => t.servicename == ability))
                {
                    return true;
                }
            }
            return false;
        }


        public void SendHello()
        {
            Log.D("LocalSocketClientHelper send CMD_C2S_HELLO");
            if (_writer != null)
            {
                // Every frame starts with HEADER followed by an int command code, which mirrors
                // the framing that the read loop expects.
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_HELLO);
            }
        }

        /// <summary>
        /// Payload: two 8-byte longs, used size and then total size.
        /// </summary>
        public void SendStorage(long usedSize, long totalSize)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_STOREAGE");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_STOREAGE);
                _writer.Write(usedSize);
                _writer.Write(totalSize);
            }
        }

        public void SendServerRestart()
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_INVOKE_RESTART");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_INVOKE_RESTART);
            }
        }

        public void SendDisconnectAck()
        {
            Log.D(
                "LocalSocketClientHelper send CMD_C2S_DISCONNECT_ACK");
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_DISCONNECT_ACK);
            }
        }

        public void SendDisconnect()
        {
            Log.D(
                 "LocalSocketClientHelper send CMD_C2S_DISCONNECT");
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_DISCONNECT);
            }
        }

        /// <summary>
        /// Start and AddNewTask carry an int count, Progress an int, and NewRound and Finish
        /// nothing. The same layout holds for the inbound group further down.
        /// </summary>
        public void SendFileTransferOutStart(int totalCount)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_START");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_START);
                _writer.Write(totalCount);
            }
        }

        /// <summary>
        /// Only the finish senders, SendIsCasting and SendStartState catch write failures; the
        /// other senders let the exception reach their caller.
        /// </summary>
        public void SendFileTransferOutFinish()
        {
            try
            {
                if (_writer != null)
                {
                    Log.D(
                       "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_FINISH");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_FINISH);
                }
            }
            catch (Exception e)
            {
                Log.E("SendFileTransferOutFinish exception: {0}", e.StackTrace);
            }
        }

        public void SendFileTransferOutNewRound()
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND);
            }
        }

        public void SendFileTransferOutProgress(int progress)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_PROGRESS");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_PROGRESS);
                _writer.Write(progress);
            }
        }

        public void SendFileTransferOutAddNewTask(int totalCount)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK);
                _writer.Write(totalCount);
            }
        }

        public void SendFileTransferInStart(int totalCount)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_START");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_START);
                _writer.Write(totalCount);
            }
        }

        public void SendFileTransferInFinish()
        {
            try
            {
                if (_writer != null)
                {
                    Log.D(
                      "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_FINISH");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_FINISH);
                }
            }
            catch (Exception e)
            {
                Log.E("SendFileTransferInFinish exception: {0}", e.StackTrace);
            }
        }

        public void SendFileTransferInNewRound()
        {
            if (_writer != null)
            {
                Log.D(
                   "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND);
            }
        }

        public void SendFileTransferInProgress(int progress)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_PROGRESS");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_PROGRESS);
                _writer.Write(progress);
            }
        }

        public void SendFileTransferInAddNewTask(int totalCount)
        {
            if (_writer != null)
            {
                Log.D(
                    "LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK);
                _writer.Write(totalCount);
            }
        }

        /// <summary>
        /// Payload: two length-prefixed strings, SSID and then password.
        /// </summary>
        public void SendApSSID(string ssid, string pwd)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_AP_SSID");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_AP_SSID);
                _writer.Write(ssid);
                _writer.Write(pwd);
            }
        }

        public void SendUnSupportedFileType()
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_UNSUPPORTED");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_UNSUPPORTED);
            }
        }

        public void SendApOpenOrClose(bool isOpen)
        {
            if (_writer != null)
            {
                // The header is written once, and then exactly one of the two codes follows it.
                _writer.Write(LocalSocketConstant.HEADER);
                if (isOpen)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_AP_OPEN");
                    _writer.Write(LocalSocketConstant.CMD_C2S_AP_OPEN);
                }
                else
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_AP_CLOSE");
                    _writer.Write(LocalSocketConstant.CMD_C2S_AP_CLOSE);
                }
            }
        }


        /// <summary>
        /// App.IS_CASTING changes even when there is no writer or the write fails. The CAST, RECAST
        /// and close-window checks read this flag.
        /// </summary>
        public void SendIsCasting(bool isCasting)
        {
            App.IS_CASTING = isCasting;
            try
            {
                if (_writer != null)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_NOTIFY_IS_CASTING:{0}", isCasting);
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_NOTIFY_IS_CASTING);
                    _writer.Write(isCasting);
                }
            }
            catch (Exception e)
            {
                Log.E("SendIsCasting exception: {0}", e.StackTrace);
            }
        }



        public void SendStartState(bool isStarting)
        {
            try
            {
                if (_writer != null)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_GET_STARTSTATE_ACK:{0}", isStarting);
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_GET_STARTSTATE_ACK);
                    _writer.Write(isStarting);
                }
            }
            catch (Exception e)
            {
                Log.E("CMD_C2S_GET_STARTSTATE_ACK exception: {0}", e.StackTrace);
            }
        }

        /// <summary>
        /// Frame: the notification code, title, content and then the sound flag, with no try/catch
        /// around the writes.
        /// </summary>
        public void SendNotificationMessage(string title, string content, bool sound)
        {
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_S2C_NOTIFICATION_MESSAGE);
                _writer.Write(title);
                _writer.Write(content);
                _writer.Write(sound);
            }
        }

        /// <summary>
        /// Gated on the socket state rather than the writer. The payload is prefixed with its
        /// length, unlike the other senders: 3 bytes are sent as header, code, int 3, then those 3
        /// bytes. Null data throws inside the try and is logged. This is the only sender that
        /// flushes.
        /// </summary>
        public void SendCommand(int commandCode, byte[] data)
        {
            if (_tcpClient?.Connected ?? false)
            {
                try
                {
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(commandCode);
                    _writer.Write(data.Length);
                    _writer.Write(data);
                    _writer.Flush();
                }
                catch (Exception ex)
                {
                    Log.E("Error sending command: " + ex.Message);
                }
            }
        }



        /// <summary>
        /// Uses the same CMD_BACKUPMSG code that the read loop handles on receipt, with one
        /// length-prefixed string.
        /// </summary>
        public void SendTccpSyncBackupMsg(String msg)
        {
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_BACKUPMSG);
                _writer.Write(msg);
            }
        }
    }
}
