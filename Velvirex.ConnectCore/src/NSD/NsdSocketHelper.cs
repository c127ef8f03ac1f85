/*
 * Connects to the phone over TCP after a QR code scan, using the IP handed to Start and, in
 * parallel, addresses found by an NSD search for meldaria_interconnect_service. Start runs a
 * direct connect loop on one thread and the search on another. A search result with a 192.168.137
 * address and a non-USB type can arm a one-second countdown whose expiry retries with the found
 * IP. A separate reconnect path, started by ReConnectSocket, runs its own timed search and spawns
 * one connect loop per result. Both loops retry recursively with 250 ms timeouts, coordinate
 * through the _connectSocketThreadStop and _ReconnectSocketThreadStop flags, and pass a connected
 * TcpClient to TccpClientHelper.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.ConnectCore.NFBD;
using Velvirex.ConnectCore.USB;
using Velvirex.ConnectCore.gRpc;
using Velvirex.Dictionary.Constant;
using Velvirex.Dictionary.Entity;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using static Velvirex.Dictionary.Constant.TCCPConstant;

namespace Velvirex.ConnectCore.NSD {
    class NsdSocketHelper {
        /// <summary>
        /// Shared instance built lazily with double-checked locking on obj; NewInstance returns an
        /// unshared one, and each constructed instance adds its own handler to TccpClientHelper's
        /// scan event.
        /// </summary>
        private static NsdSocketHelper _instance = null;
        private static readonly object obj = new Object();

        /// <summary>
        /// Serializes the success check in ReConnectSocketStart, so only one of several racing
        /// reconnect threads keeps its socket.
        /// </summary>
        private static object NSDLock = new Object(); //互斥锁

        public static NsdSocketHelper Instance {
            get {
                if (null == _instance) {
                    lock (obj) {
                        if (null == _instance) {
                            _instance = new NsdSocketHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        public static NsdSocketHelper NewInstance() {
            return new NsdSocketHelper();
        }

        class ConnectInfo {
            public string ip { get; set; }
            public int port { get; set; }

            public ConnectInfo(string ip, int port) {
                this.ip = ip;
                this.port = port;
            }
        }

        /// <summary>
        /// Set once the NSD handler sees P2P_REMOTE_IP, so later results for that IP in the same
        /// search are ignored; NsdSearchStartRun clears it.
        /// </summary>
        private bool _hasSearchTargetNsd = false;

        /// <summary>
        /// Port used by timeout retries in SocketConnectStart; Start sets it, and the NSD handler
        /// overwrites it on a P2P_REMOTE_IP match.
        /// </summary>
        private int _port = 0;

        /// <summary>
        /// Connection type passed to TccpClientHelper with the connected socket; taken from the NSD
        /// result that triggered the attempt, otherwise it keeps its last value.
        /// </summary>
        private NSD_CONNECT_TYPE _connectType = NSD_CONNECT_TYPE.NSD_CONNECT_NONE;

        private const int SOCKET_CONNECT_MAX_RETRY = 100; // retry 100 times per 250 milliseconds, total 25 seconds
        private const int SOCKET_CONNECT_TIMEOUT = 250; // wait 250 milliseconds each time
        /// <summary>
        /// Search helper for the Start and NSDConnectSocket path; _ReleasensdHelper is a separate
        /// helper for the reconnect path, so stopping one leaves the other searching.
        /// </summary>
        private NsdHelper _nsdHelper = null;

        private NsdHelper _ReleasensdHelper = null;


        /// <summary>
        /// While true, SocketConnectStart returns at once. StopConnectSocket and a successful
        /// connect set it; Start and the countdown fallback clear it before launching a loop.
        /// </summary>
        public bool _connectSocketThreadStop = true;

        /// <summary>
        /// True stops reconnect loops at their next attempt; it also decides whether a failed
        /// direct connect releases NSD and drops P2P.
        /// </summary>
        public bool _ReconnectSocketThreadStop = false;

        private System.Threading.Timer timer;
        /// <summary>
        /// Seconds left for the reconnect search; StopNSDCallback counts it down once per second
        /// from SECONDTIME.
        /// </summary>
        private int barkTime = 60;
        private const int MOMENT = 15;

        public delegate void ScanQrCodeSuccessEvent();

        public event ScanQrCodeSuccessEvent ScanQrCodeSuccess;

        private const int SECONDTIME = 60;

        private bool ismainConneting = false;

        private System.Threading.Timer ThreadTimer;
        /// <summary>
        /// Ticks left before the countdown fallback fires; StopTimer resets it to 7.
        /// </summary>
        private int CountDownCount = 7;

        private NsdSocketHelper() {
            TccpClientHelper.Instance.OnScanQrCodeSuccess += Instance_OnScanQrCodeSuccess;
        }

        /// <summary>
        /// Timer callback, called once per second while armed. Starting from 7, the count is 0 on
        /// the eighth tick, about 8 seconds after arming; only then, and only if
        /// _connectSocketThreadStop is set, is NFBD stopped and a connect to the NSD-found IP
        /// started. The count keeps going negative afterwards, so the fallback fires at most once
        /// per arming.
        /// </summary>
        private void ThreadMethod(Object state) {
            if (CountDownCount == 0) {
                if (_connectSocketThreadStop) {
                    Log.D("超时尝试用NSD拿到的IP去连");
                    NFBDHelper.Instance.StopNFBD();
                    // Must be cleared before the thread starts, or SocketConnectStart would return
                    // immediately.
                    _connectSocketThreadStop = false;
                    ConnectInfo connectInfo = (ConnectInfo)state;
                    AppModel.P2P_REMOTE_IP = connectInfo.ip;
                    AppModel.isNSDConnect = true;
                    ConnectInfo con = new ConnectInfo(connectInfo.ip, connectInfo.port);
                    Thread connectThread = new Thread(SocketConnectStartRunByNSD);
                    connectThread.Start(con);
                }
                else {
                    Log.D("直连触发");
                }
            }
            CountDownCount--;
        }

        /// <summary>
        /// Arms an existing timer with its first tick after 1 s and then one every second; does
        /// nothing if no timer has been created yet.
        /// </summary>
        private void StartTimer() {
            if (ThreadTimer != null) {
                ThreadTimer.Change(1000, 1000);
            }
        }

        /// <summary>
        /// A due time of -1 disarms the timer without disposing it, and resetting the count lets
        /// the next arming start again from 7.
        /// </summary>
        private void StopTimer() {
            if (ThreadTimer != null) {
                ThreadTimer.Change(-1, 1000);
            }
            CountDownCount = 7;
        }

        /**
         * 停止连接
         */
        public void StopConnectSocket() {
            // Running loops see the flags at the start of their next attempt, not in the middle of
            // a connect; the countdown is disarmed as well.
            Log.D("StopConnectSocket");
            _connectSocketThreadStop = true;
            _ReconnectSocketThreadStop = true;

            StopTimer();

        }

        /// <summary>   
        /// 扫码成功之后搜索和尝试连接
        /// </summary>
        /// <param name="ip">Ip.</param>
        /// <param name="port">Port.</param>
        public void Start(string ip, int port) {
            // The call is skipped once if it arrives while an NSD-started connect is underway and
            // TCCP is already connected; the flag is then cleared, so the next call proceeds.
            Log.DTag("NSD", "start search nsd and try to connect socket");
            if (isByNSDSocketConnect && TccpClientHelper.Instance.IsTccpClientConnect()) {
                isByNSDSocketConnect = false;
                return;
            }
            _port = port;
            // 断开以前搜索
            ReleaseNsd();

            // The old search was released before the helper is replaced, so the previous helper no
            // longer calls the handler; an armed countdown from an earlier search is disarmed
            // here.
            StopTimer();

            // 创建新的NSD搜索类
            _nsdHelper = NsdHelper.NewInstantce();

            // Stops any running reconnect loop; clearing _connectSocketThreadStop before the
            // thread starts lets SocketConnectStart proceed.
            _ReconnectSocketThreadStop = true;

            _connectSocketThreadStop = false;

            // 用传过来的IP地址直接去连接
            ConnectInfo connectInfo = new ConnectInfo(ip, port);
            Thread connectThread = new Thread(SocketConnectStartRun);
            connectThread.Start(connectInfo);

            // Marks this attempt as direct; ThreadMethod sets the flag to true when the NSD
            // fallback takes over.
            AppModel.isNSDConnect = false;
            // nsd
            Thread nsdThread = new Thread(NsdSearchStartRun);
            nsdThread.Start();
        }

        /// <summary>
        /// Acts only when no direct connect loop is running: it re-enables reconnect loops and
        /// starts a fresh search of about 60 seconds.
        /// </summary>
        public void ReConnectSocket() {
            if (_connectSocketThreadStop) {
                _ReconnectSocketThreadStop = false;
                barkTime = SECONDTIME;
                StopNSDTimedTask();
            }
        }

        /// <summary>
        /// Restarts the main search without touching the connect flags; the search thread starts
        /// only when no direct connect loop is running.
        /// </summary>
        public void NSDConnectSocket() {
            ReleaseNsd();
            StopTimer();
            _nsdHelper = NsdHelper.NewInstantce();
            if (_connectSocketThreadStop) {
                Thread nsdThread = new Thread(NsdSearchStartRun);
                nsdThread.Start();
            }
        }

        public void USBConnectSocket() {
            UsbShareService.Instance.SocketConnect();
        }

        /// <summary>
        /// Stops and replaces the reconnect helper, subscribes the reconnect handler, and replaces
        /// the timer; with TimeSpan.Zero the first tick comes at once.
        /// </summary>
        private void StopNSDTimedTask() {
            // 关闭以前的搜索
            if (null != _ReleasensdHelper) {
                _ReleasensdHelper.SearchStop();
            }
            _ReleasensdHelper = NsdHelper.NewInstantce();
            _ReleasensdHelper.OnNsdSearchedSuccess += ReConnect_OnNsdSearchedSuccess;
            _ReleasensdHelper.Search("meldaria_interconnect_service");
            if (timer != null) {
                timer.Dispose();
            }
            timer = new System.Threading.Timer(StopNSDCallback, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Trace from barkTime 60: ticks at 0..59 s count it down to 0, and the tick at 60 s stops
        /// the search, resets barkTime and disposes the timer, so the search runs about 60 seconds.
        /// </summary>
        private void StopNSDCallback(object state) {
            if (barkTime == 0) {
                Log.D("StopNSDCallback 关闭NSD");
                if (null != _ReleasensdHelper) {
                    _ReleasensdHelper.OnNsdSearchedSuccess -= ReConnect_OnNsdSearchedSuccess;
                    _ReleasensdHelper.SearchStop();
                }
                barkTime = SECONDTIME;
                timer?.Dispose();
            } else {
                barkTime--;
            }
        }

        private void SocketConnectStartRun(Object obj) {
            ConnectInfo conn = (ConnectInfo)obj;
            SocketConnectStart(conn.ip, conn.port, 0);
        }

        /// <summary>
        /// 直接用NSD拿到的IP去连接
        /// </summary>
        /// <param name="obj"></param>
        private void SocketConnectStartRunByNSD(Object obj) {
            isByNSDSocketConnect = true;
            ConnectInfo conn = (ConnectInfo)obj;
            // Starts at retry 90, so against the limit of 100 this path makes at most 10 attempts,
            // about 2.5 s of timeouts.
            SocketConnectStart(conn.ip, conn.port, 90);
            isByNSDSocketConnect = false;
        }

        private void StartReConnectThreadByNSD(string ip, int port) {
            ConnectInfo con = new ConnectInfo(ip, port);
            Thread connectThread = new Thread(ReConnectSocketStartRunByNSD);
            connectThread.Start(con);
        }

        /// <summary>
        /// 连接SocketServer
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private void SocketConnectStart(string ip, int port, int retryCount) {
            if (_connectSocketThreadStop) {
                Log.D("----- 连接线程已请求终止, skip -----");
                return;
            }

            // Attempts count up from retryCount, so a call with 0 allows 100 attempts, up to 25 s
            // of timeouts; refused connections fail faster because Wait throws and the catch
            // retries without delay. On exhaustion the phone status becomes Fail, and NSD and P2P
            // are torn down only when no reconnect loop is active.
            if (retryCount >= SOCKET_CONNECT_MAX_RETRY) {
                Log.E("----- 连接失败，走失败流程 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                Log.E("_ReconnectSocketThreadStop {0}", _ReconnectSocketThreadStop);
                SupplyProperties.Instance.currentPhone.connectStatus = "Fail";
                if (_ReconnectSocketThreadStop) {
                    ReleaseNsd();
                    NFBDHelper.Instance.DisconnectP2P();
                }
                return;
            }

            Log.E("----- 开始连接 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
            Log.DTag("Performance", "----- 开始连接 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);

            TcpClient client = new TcpClient();
            Task conTask = client.ConnectAsync(ip, port);
            try {
                // Wait returns false after 250 ms while the connect is still pending; a faulted
                // connect instead throws AggregateException into the catch.
                if (!conTask.Wait(SOCKET_CONNECT_TIMEOUT)) {
                    Log.E("----- 连接超时 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                    Log.DTag("Performance", "----- 连接超时 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                    client.Close();
                    ReleaseConnectTask(conTask);
                    // Timeout retries use _port rather than port, so a port taken from an NSD
                    // match on P2P_REMOTE_IP applies from the next attempt; exception retries keep
                    // the passed port.
                    SocketConnectStart(ip, _port, ++retryCount);
                    return;
                }

                Log.E("----- 连接成功 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                Log.DTag("Performance", "----- 连接成功 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                // After the client is passed on, setting _connectSocketThreadStop marks the direct
                // loop as finished, so further SocketConnectStart calls return until a caller
                // clears the flag.
                ReleaseConnectTask(conTask);
                ReleaseNsd();
                Log.D("启动正常广播");
                NFBDHelper.Instance.StartAdvertisment();
                 
                SupplyProperties.Instance.currentPhone.phoneIp = ip;
                TccpClientHelper.Instance.ReadAfterConnect(client, _connectType);
                _connectSocketThreadStop = true;
            } catch (Exception e) {
                Log.E("----- 连接异常 ip:{0}, port:{1}, retryCount:{2} e:{3} -----", ip, port, retryCount, e.Message);
                Log.DTag("Performance", "----- 连接异常 ip:{0}, port:{1}, retryCount:{2} e:{3} -----", ip, port, retryCount, e.Message);
                SocketConnectStart(ip, port, ++retryCount);
            }
        }

        /// <summary>
        /// Disposes only canceled or faulted tasks; a task that is still pending cannot be disposed
        /// (Dispose throws), and completed tasks are left alone.
        /// </summary>
        private void ReleaseConnectTask(Task conTask) {
            if (conTask.IsCanceled || conTask.IsFaulted) {
                conTask.Dispose();
            }
        }


        /// <summary>
        /// 搜索
        /// </summary>
        private void NsdSearchStartRun() {
            if (null != _nsdHelper) {
                // 连接新的才置位
                _hasSearchTargetNsd = false;

                _nsdHelper.OnNsdSearchedSuccess += Instance_OnNsdSearchedSuccess;

                _nsdHelper.Search("meldaria_interconnect_service");
            }
        }

        private bool isByNSDSocketConnect = false;


        /// <summary>
        /// Synchronized locks on this instance, so results arriving together are handled one at a
        /// time. Only addresses containing 192.168.137 with a type other than NONE or USB pass.
        /// Both blocks below can run for one result: the first replaces the countdown timer with
        /// one carrying this IP and port when no direct loop is running, and the second records
        /// port and type on the first match of P2P_REMOTE_IP. Either block stops this search.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Instance_OnNsdSearchedSuccess(string ip, int port, NSD_CONNECT_TYPE connectType) {
            Log.DTag("NSD", "NsdSocketHelper Instance_OnNsdSearchedSuccess ip:{0}, port:{1}, connectType:{2}, hasSearchTargetNsd:{3}", ip, port, connectType, _hasSearchTargetNsd);
            if (!ip.Contains("192.168.137")) {
                Log.D("非P2P IP");
                return;
            }
            switch (connectType) {
                case NSD_CONNECT_TYPE.NSD_CONNECT_NONE:
                    return;
                case NSD_CONNECT_TYPE.NSD_CONNECT_USB:
                    return;
                default:
                    if (_connectSocketThreadStop) {
                        ConnectInfo connectInfo = new ConnectInfo(ip, port);
                        //连不上就开定时器
                        StopTimer();
                        // Created disarmed with (-1, -1) and then armed by StartTimer, after
                        // StopTimer has disarmed any earlier timer and reset the count to 7.
                        ThreadTimer = new Timer(ThreadMethod, connectInfo, -1, -1);
                        StartTimer();
                        _connectType = connectType;
                        ReleaseNsd();
                    }
                    if (ip.Equals(AppModel.P2P_REMOTE_IP) && !_hasSearchTargetNsd) {
                        Log.DTag("NSD", "nsd search success");
                        _hasSearchTargetNsd = true;
                        _connectType = connectType;
                        _port = port;
                        ReleaseNsd(); // NSD 搜到手机IP就断开
                    }
                    break;
            }
        }

        /// <summary>
        /// Each qualifying result starts its own reconnect thread, so several can run at once; the
        /// lock in ReConnectSocketStart lets only the first to connect keep its socket.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ReConnect_OnNsdSearchedSuccess(string ip, int port, NSD_CONNECT_TYPE connectType) {
            Log.DTag("NSD", "NsdSocketHelper ReConnect_OnNsdSearchedSuccess ip:{0}, port:{1}, connectType:{2}, _ReconnectSocketThreadStop:{3}", ip, port, connectType, _ReconnectSocketThreadStop);
            if (!ip.Contains("192.168.137")) {
                Log.D("非P2P IP");
                return;
            }
            switch (connectType) {
                case NSD_CONNECT_TYPE.NSD_CONNECT_NONE:
                    return;
                case NSD_CONNECT_TYPE.NSD_CONNECT_USB:
                    return;
                default:
                    StartReConnectThread(ip, port);
                        _connectType = connectType;
                    break;
            }
        }

        /// <summary>
        /// Clears _ReconnectSocketThreadStop before starting, so a loop that was stopped earlier
        /// can run again.
        /// </summary>
        public void StartReConnectThread(string ip, int port) {
            ConnectInfo connectInfo = new ConnectInfo(ip, port);
            _ReconnectSocketThreadStop = false;
            Thread reconnectThread = new Thread(ReConnectSocketStartRun);
            reconnectThread.Start(connectInfo);
        }

        private void ReConnectSocketStartRun(Object obj) {
            ConnectInfo conn = (ConnectInfo)obj;
            ReConnectSocketStart(conn.ip, conn.port, 0);
        }

        private void ReConnectSocketStartRunByNSD(Object obj) {
            Log.D("StartReConnectThreadByNSD");
            if (_connectSocketThreadStop && !_ReconnectSocketThreadStop) {
                _connectSocketThreadStop = false;
                Log.D("StartReConnectThreadByNSD Do CS{0} RS{1}", _connectSocketThreadStop, _ReconnectSocketThreadStop);
                ConnectInfo conn = (ConnectInfo)obj;
                ReConnectSocketStart(conn.ip, conn.port, 0);
            }
        }

        /// <summary>
        /// 重新连接Socket
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="retryCount"></param>
        private void ReConnectSocketStart(string ip, int port, int retryCount) {
            if (_ReconnectSocketThreadStop) {
                Log.D("----- Port{0}连接线程已请求终止, skip -----", port);
                return;
            }

            // On exhaustion the reconnect search is stopped, Fail is reported through gRpc and in
            // the phone status, and P2P is disconnected.
            if (retryCount >= SOCKET_CONNECT_MAX_RETRY) {
                Log.E("----- Port{0}连接失败，走失败流程 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                if (null != _ReleasensdHelper) {
                    _ReleasensdHelper.OnNsdSearchedSuccess -= ReConnect_OnNsdSearchedSuccess;
                    _ReleasensdHelper.SearchStop();
                }
                gRpcClient.Instance.UpdateConnectState("Fail");
                SupplyProperties.Instance.currentPhone.connectStatus = "Fail";
                NFBDHelper.Instance.DisconnectP2P();
                return;
            }

            Log.E("----- 开始连接 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
            Log.DTag("Performance", "----- 开始连接 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);

            TcpClient client = new TcpClient();
            Task conTask = client.ConnectAsync(ip, port);
            try {
                if (!conTask.Wait(SOCKET_CONNECT_TIMEOUT)) {
                    Log.E("----- 连接超时 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                    Log.DTag("Performance", "----- 连接超时 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                    client.Close();
                    ReleaseConnectTask(conTask);
                    ReConnectSocketStart(ip, port, ++retryCount);
                    return;
                }

                Log.E("----- 连接成功 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                Log.DTag("Performance", "----- 连接成功 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                ReleaseConnectTask(conTask);

                // The check and the set happen under one lock: the first thread to connect sets
                // the flag and keeps its client, and any thread that connects later sees the flag
                // and closes its socket. The flag also stops the remaining loops at their next
                // attempt.
                lock (NSDLock) {
                    if (_ReconnectSocketThreadStop) {
                        client.Close();
                        return;
                    }
                    _ReconnectSocketThreadStop = true;
                }

                //连上之后关掉NSD
                if (null != _ReleasensdHelper) {
                    _ReleasensdHelper.OnNsdSearchedSuccess -= ReConnect_OnNsdSearchedSuccess;
                    _ReleasensdHelper.SearchStop();
                }

                SupplyProperties.Instance.currentPhone.phoneIp = ip;
                TccpClientHelper.Instance.ReadAfterReConnect(client, _connectType);

            } catch (Exception e) {
                Log.E("----- 连接异常 ip:{0}, port:{1} e:{2} -----", ip, port, e.Message);
                Log.DTag("Performance", "----- 连接异常 ip:{0}, port:{1}, e:{2} -----", ip, port, e.Message);
                // Unlike SocketConnectStart, every retry here, whether after a timeout or an
                // exception, keeps the passed port.
                ReConnectSocketStart(ip, port, ++retryCount);
            }
        }

        /// <summary>
        /// Unsubscribes first, so this helper stops calling Instance_OnNsdSearchedSuccess; does
        /// nothing while no helper has been created.
        /// </summary>
        private void ReleaseNsd() {
            if (null != _nsdHelper) {
                _nsdHelper.OnNsdSearchedSuccess -= Instance_OnNsdSearchedSuccess;
                _nsdHelper.SearchStop();
            }
        }
         

        /// <summary>
        /// 手机扫到了码
        /// </summary>
        private void Instance_OnScanQrCodeSuccess() {
            Log.D("NsdSocketHelper 扫码成功");
            ScanQrCodeSuccess?.Invoke();
        }

    }
}
