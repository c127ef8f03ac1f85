/*
 * Finds the phone's USB-type NSD service and connects a TCP socket to it. NsdSearchTask runs a
 * search that reports the first USB-type result to UsbShareService as the remote IP and port,
 * together with the host's first IPv4 address, and then stops searching. SocketConnectTask
 * separately runs a connect loop of up to 10 attempts with a 100 ms timeout and a 300 ms pause
 * between attempts, and passes a connected client to TccpClientHelper with the type recorded from
 * the search. Both paths share _nsdHelper, which the constructor creates once and later searches
 * reuse.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.ConnectCore.USB;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;

namespace Velvirex.ConnectCore.NSD
{
    public class NsdUSBHelper {
        private static NsdUSBHelper _instance = null;
        private static readonly object obj = new Object();

        /// <summary>
        /// Shared instance built with double-checked locking; NewInstance returns a separate
        /// instance with its own search helper.
        /// </summary>
        public static NsdUSBHelper Instance {
            get {
                if (null == _instance) {
                    lock (obj) {
                        if (null == _instance) {
                            _instance = new NsdUSBHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        public static NsdUSBHelper NewInstance() {
            return new NsdUSBHelper();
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
        /// Set on the first USB result, so the rest of that search is ignored; cleared at the start
        /// of each search.
        /// </summary>
        private bool _hasSearchTargetNsd = false;

        private int _port = 0;

        /// <summary>
        /// Target used by timeout retries, so a later SocketConnectTask call redirects the next
        /// retry of a loop that is already running.
        /// </summary>
        private string _ip = "";

        /// <summary>
        /// Stays NSD_CONNECT_NONE until a USB result arrives; Stop and the socket handoff both read
        /// it.
        /// </summary>
        private Velvirex.Dictionary.Constant.TCCPConstant.NSD_CONNECT_TYPE _connectType = Velvirex.Dictionary.Constant.TCCPConstant.NSD_CONNECT_TYPE.NSD_CONNECT_NONE;

        /// <summary>
        /// Worst case is about 10 × (100 + 300) ms = 4 s before the loop gives up.
        /// </summary>
        private const int SOCKET_CONNECT_MAX_RETRY = 10; // retry 10 times
        private const int SOCKET_CONNECT_TIMEOUT = 100; // wait 100 milliseconds each time
        private NsdHelper _nsdHelper = null;


        public int SDKport = 9452;
        /// <summary>
        /// A caller setting this to true stops the loop at its next attempt; SocketConnectTask
        /// clears it.
        /// </summary>
        public bool _connectSocketThreadStop = false;
        public delegate void PhoneConnectRequestEvent(string localIp, string RemoteIp, int port, string brandName, string deviceName, string mac, int screenSelector);

        public delegate void ScanQrCodeSuccessEvent();

        public event PhoneConnectRequestEvent PhoneConnectRequest;
        public event ScanQrCodeSuccessEvent ScanQrCodeSuccess;

        /// <summary>
        /// The search handler is subscribed at construction. After ReleaseNsd unsubscribes
        /// it, NsdSearchStartRun subscribes it again for each later search on this instance.
        /// </summary>
        private NsdUSBHelper() {
            _nsdHelper = NsdHelper.NewInstantce();
            _nsdHelper.OnNsdSearchedSuccess += Instance_OnNsdSearchedSuccess;
        }

        /// <summary>
        /// Stops the search only when the last match was USB; before any USB result _connectType is
        /// NONE, and the call does nothing.
        /// </summary>
        public void Stop()
        {
            Log.DTag("NSD", "stop search nsd and try to connect socket");
            if (_connectType == Velvirex.Dictionary.Constant.TCCPConstant.NSD_CONNECT_TYPE.NSD_CONNECT_USB)
            {
                _nsdHelper?.SearchStop();
            }
        }
        public void NsdSearchTask() {
            Thread nsdThread = new Thread(NsdSearchStartRun);
            nsdThread.Start();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void NsdSearchStartRun()
        {
            // 连接新的才置位
            _hasSearchTargetNsd = false;
            // Removing the handler first keeps exactly one subscription whether or not ReleaseNsd
            // ran before, since removing a handler that is not subscribed does nothing.
            _nsdHelper.OnNsdSearchedSuccess -= Instance_OnNsdSearchedSuccess;
            _nsdHelper.OnNsdSearchedSuccess += Instance_OnNsdSearchedSuccess;
            _nsdHelper.Search("meldaria_interconnect_service");
        }

        /// <summary>
        /// Synchronized locks on this instance, so only one result is handled at a time and the
        /// _hasSearchTargetNsd check cannot be raced.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Instance_OnNsdSearchedSuccess(string ip, int port, Velvirex.Dictionary.Constant.TCCPConstant.NSD_CONNECT_TYPE connectType) {
            if (!_hasSearchTargetNsd
                && connectType == Velvirex.Dictionary.Constant.TCCPConstant.NSD_CONNECT_TYPE.NSD_CONNECT_USB
            )
            {
                Log.DTag("NSD", "USBNsdSocketHelper Instance_OnNsdSearchedSuccess ip:{0}, port:{1}, connectType:{2}, hasSearchTargetNsd:{3}", ip, port, connectType, _hasSearchTargetNsd);

                _hasSearchTargetNsd = true;
                _connectType = connectType;
                _port = port;

                System.Net.IPAddress address;

                // Takes the first IPv4 address of the host name; if the host has none,
                // FirstOrDefault returns null and the ToString call below throws
                // NullReferenceException.
                address = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList
                        .FirstOrDefault(t => t.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                UsbShareService.Instance.P2PLocalIp = address.ToString();
                UsbShareService.Instance.P2PRemoteIp = ip;
                UsbShareService.Instance.P2PPort = port;
                ReleaseNsd(); // NSD 搜到手机IP就断开
                Log.DTag("NSD", String.Format("NsdSocketHelper USB IP:{0} PORT:{1}", ip, port));
            }
        }

        /// <summary>
        /// Leaves _nsdHelper in place, so NsdSearchStartRun can subscribe again and search with the
        /// same helper.
        /// </summary>
        public void ReleaseNsd() {
            if (null != _nsdHelper) {
                _nsdHelper.SearchStop();
                _nsdHelper.OnNsdSearchedSuccess -= Instance_OnNsdSearchedSuccess;
            }
        }


        #region Socket连接


        /// <summary>
        /// The fields are stored before the thread starts so timeout retries can read them, and the
        /// stop flag is cleared so the loop does not return at once.
        /// </summary>
        public void SocketConnectTask(string ip, int port) {
            _port = port;
            _ip = ip;

            _connectSocketThreadStop = false;

            ConnectInfo connectInfo = new ConnectInfo(ip, port);
            Thread connectThread = new Thread(SocketConnectStartRun);
            connectThread.Start(connectInfo);
        }

        private void SocketConnectStartRun(Object obj) {
            ConnectInfo conn = (ConnectInfo)obj;
            SocketConnectStart(conn.ip, conn.port, 0);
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

            // On failure the search is only stopped; no status is reported.
            if (retryCount >= SOCKET_CONNECT_MAX_RETRY) {
                Log.E("----- 连接失败，走失败流程 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                ReleaseNsd();
                return;
            }

            Log.DTag("Performance", "----- 开始连接 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);

            TcpClient client = new TcpClient();
            try {
                // ConnectAsync sits inside the try here, so an exception thrown while starting the
                // connect is retried as well.
                Task conTask = client.ConnectAsync(ip, port);
                if (!conTask.Wait(SOCKET_CONNECT_TIMEOUT)) {
                    Log.DTag("Performance", "----- 连接超时 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                    client.Close();
                    ReleaseConnectTask(conTask);
                    Thread.Sleep(300);
                    // Timeout retries read _ip and _port, while exception retries keep the passed
                    // values; both pause 300 ms first.
                    SocketConnectStart(_ip, _port, ++retryCount);
                    return;
                }

                Log.DTag("Performance", "----- 连接成功 ip:{0}, port:{1}, retryCount:{2} -----", ip, port, retryCount);
                ReleaseConnectTask(conTask);
                // The search stops once connected, and the client goes to ReadAfterConnect with
                // the last recorded type, which is NONE if no USB result has arrived.
                ReleaseNsd();

                SupplyProperties.Instance.currentPhone.phoneIp = ip;
                TccpClientHelper.Instance.ReadAfterConnect(client, _connectType);
            }
            catch (Exception e)
            {
                Log.E("----- 连接异常 ip:{0}, port:{1}, retryCount:{2} e:{3} -----", ip, port, retryCount, e.Message);
                Log.DTag("Performance", "----- 连接异常 ip:{0}, port:{1}, retryCount:{2} e:{3} -----", ip, port, retryCount, e.Message);
                Thread.Sleep(300);
                SocketConnectStart(ip, port, ++retryCount);
            }
        }

        /// <summary>
        /// Disposes only canceled or faulted tasks; a pending or completed task is left as it is.
        /// </summary>
        private void ReleaseConnectTask(Task conTask) {
            if (conTask.IsCanceled || conTask.IsFaulted) {
                conTask.Dispose();
            }
        }
        #endregion
    }
}
