/*
 * Watches USB network sharing and, when sharing turns on, prepares the PC side of a USB connection
 * to a phone; SocketConnect then finds the phone's IP address and opens a TCP connection to it. A
 * single shared instance holds the local and remote addresses and the port that SocketConnect
 * fills in. It also holds a flag that StopSocketConnect clears to end SocketConnect's polling loop
 * from another thread. Start must be called to hook the share-change handler. When sharing turns
 * off, the handler stops the polling and resets the current phone if it was connected over USB.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Velvirex.CommandProcessor;
using Velvirex.ConnectCore.NSD;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Cache;
using Velvirex.Helper.TCCP.Models;
using Windows.Storage.Streams;

namespace Velvirex.ConnectCore.USB
{
    public class UsbShareService : IDisposable
    {

        //Singleteon
        private static UsbShareService _instance = null;
        static readonly object obj = new object();
        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// building an instance.
        /// </summary>
        public static UsbShareService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new UsbShareService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Both addresses are cleared at the start of each SocketConnect; the polling loop rereads
        /// P2PRemoteIp on every pass.
        /// </summary>
        public string P2PLocalIp = string.Empty;
        public string P2PRemoteIp = string.Empty;
        // 端口号默认为 8613
        public int P2PPort = 8613;

        public event StopUSBEvent PhoneDisConnectRequest;
        public delegate void StopUSBEvent();

        public event UsbShareisOpenEvent UsbShareisOpen;
        public delegate void UsbShareisOpenEvent();

        #region UsbShare
        // USB共享状态改变事件处理
        public void Start() 
        {
            // Each call adds one more subscription, so calling Start twice runs the handler twice
            // per change.
            DirectMonitorManager.Instance.UsbShareChangedAction += Instance_UsbShareChanged;
        }

        private void Instance_UsbShareChanged(bool isOpen)
        {
            Log.D($"[网络共享]状态改变: {isOpen} ");
            // 启动PCManager 进程
            if (isOpen)
            {
                // A busy PC makes the whole open case a no-op: no socket setup and no process
                // launch.
                if (!SupplyProperties.Instance.pcConnectStatus.isPCBusy)
                {
                    // Usb share开启，用于处理电脑host机制
                    NsdSocketHelper.Instance.USBConnectSocket();

                    // The helper process is started only when no process of that name is running,
                    // so repeated share-on events do not start copies.
                    if (!AppUtil.AlreadyProcessRunning("VelvirexPcManager"))
                    {                        
                        Log.D("StartProcess");
                        string window = "Hide";
                        Log.D($"{window}");
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                        string exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                        // The default path is the registry fallback. It is derived from this
                        // service's own path by swapping the sibling folder and exe name, e.g.
                        // ...\QuavaTor\QuavaTor.exe becomes
                        // ...\VelvirexPcManager\VelvirexPcManager.exe.
                        string path = RegistryUtil.ReadByLocalMachine(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_START, exePath.Replace("QuavaTor\\QuavaTor.exe", "VelvirexPcManager\\VelvirexPcManager.exe"));
                        Log.D("SOFTWARE\\VelvirexPcManager: "+ RegistryConstant.REGISTRY_APP_DATA);
                        Log.D("AppLocation : " + RegistryConstant.REGISTRY_APP_START);
                        Log.D("App Location : " + path);
                        startInfo.FileName = path;
                        // Launch failures are logged and not rethrown.
                        startInfo.UseShellExecute = true;
                        try
                        {
                            System.Diagnostics.Process.Start(startInfo);
                        }
                        catch (Exception ex)
                        {
                            Log.E("启动PC Connection 进程异常: {0}", ex);
                        }
                    }

                } else
                {
                    Log.D("PC isBusy");
                    return;
                   
                }
                
            } else
            {
                // // USB断开时，判断当前是否由USB连接，如果是则需要释放资源
                if (DirectMonitorManager.Instance.IsUsbOpen) // 占用USB，关闭当前USB连接
                {
                    Log.D($"[USB网络共享] 释放当前USB连接");
                    // Clearing the flag ends a SocketConnect loop that is still polling for an
                    // address; it exits at its next check, after any current 500 ms sleep.
                    Instance.StopSocketConnect();
                    if (SupplyProperties.Instance.currentPhone.connectType.Equals("USB"))
                    {
                        if (SupplyProperties.Instance.pcConnectStatus.isPCBusy) {
                            LocalSocketServerHelper.Instance.SendDisconnect(0);
                        }
                        // The current phone is replaced with a fresh empty record only when it was
                        // a USB connection, so a phone connected another way is left as is. Before
                        // that, a busy PC is told to disconnect with code 0.
                        SupplyProperties.Instance.currentPhone = null;
                        SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone();
                    }
                    
                }
            }

        }

        public void StopSocketConnect()
        {
            Log.D("StopSocketConnect");
            this.continueFlag = false;
        }

        private bool continueFlag = false;
        // 建立socket
        public void SocketConnect()
        {
            // 清空离上个USB设备的连接地址
            P2PLocalIp = string.Empty;
            P2PRemoteIp = string.Empty;

            // P2PRemoteIp was just cleared, so any non-empty value the loop sees was set elsewhere
            // during the search, and it takes priority over the other sources.
            StartNSDSearch();

            // 系统直连地址
            var localIp = Dns.GetHostEntry(Dns.GetHostName())
                .AddressList.FirstOrDefault(t => t.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            // NSD 早AP模式下可以实现发现IP
            string IPAddress = string.Empty;
            if (string.IsNullOrWhiteSpace(IPAddress))//优先使用割点 NSD 的IP和端口，否则使用直连的IP和端口
            {
                continueFlag = true;
                // 尝试时长
                int num = 1;
                // Each failed pass sleeps 500 ms, and num passes 100 after 100 failures, so
                // polling gives up after about 50 seconds; a found address or StopSocketConnect
                // ends it sooner. Each pass tries P2PRemoteIp first, then the monitor's USB
                // address, then the Remote NDIS interface.
                while (continueFlag)
                {
                    if (num > 100)
                    {
                        Log.ETag("直连", "5s内连接超时");
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(P2PRemoteIp))
                    {
                        IPAddress = P2PRemoteIp;
                        Log.ETag("NSD", "跳出循环 NSD ip地址为: " + IPAddress);
                        continueFlag = false;
                        break;
                    }

                    var tuple =  DirectMonitorManager.Instance.GetUSBLocalIp();
                    if (!tuple.Item1)
                    {
                        Log.ETag("直连", $"通过 Remote NDIS based Internet Sharing Device 获取到IP地址为空，");

                        // 替代方法：直接检测 Remote NDIS Compatible Device
                        try
                        {
                            System.Net.IPAddress remoteNdisIp = GetRemoteNdisIpAddress();
                            if (remoteNdisIp != null)
                            {
                                IPAddress = remoteNdisIp.ToString();
                                Log.ETag("直连", "通过 Remote NDIS Compatible Device 获取到 IP 地址: " + IPAddress);
                                continueFlag = false;
                                break;
                            }
                            else
                            {
                                Log.ETag("直连", "未能通过 Remote NDIS Compatible Device 获取到 IP 地址");
                            }
                        }
                        catch(Exception e)
                        {
                            Log.ETag("直连", "尝试通过 Remote NDIS Compatible Device 获取 IP 地址失败: " + e.Message);
                        }
                        Log.ETag("直连", $" 尝试重新获取IP。当前重试次数：{num}");
                        System.Threading.Thread.Sleep(500);
                        num++;
                    } else
                    {
                        Log.ETag("直连", "当前IP地址为: " + tuple.Item2);
                        IPAddress = tuple.Item2;
                        // Success here clears the flag without a break, so the while condition
                        // ends the loop with no sleep and no retry count.
                        continueFlag = false;
                    }
                } 
            }
            // The address is still empty when StopSocketConnect ended the loop before any address
            // was found; in that case no connection is attempted.
            if (string.IsNullOrWhiteSpace(IPAddress))
            {
                Log.DTag("直连", "StopSocketConnect");
                return;
            }
            if (string.IsNullOrWhiteSpace(P2PLocalIp))
            {
                // localIp is the first IPv4 address from this host's name lookup, which need not
                // be the USB adapter's address; it can be null, which leaves P2PLocalIp null.
                P2PLocalIp = localIp != null ? localIp.ToString() : null;
            }
            if (string.IsNullOrWhiteSpace(P2PRemoteIp))
            {
                P2PRemoteIp = IPAddress;
            }

            Log.DTag("直连", $"直连 USB IP:{IPAddress} PORT:{P2PPort}");
            // USB 建立 TCP 连接
            NsdUSBHelper.Instance.SocketConnectTask(IPAddress, P2PPort);
        }

        private IPAddress GetRemoteNdisIpAddress()
        {
            NetworkInterface remoteNdisInterface = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(ni => ni.Description.Contains("Remote NDIS Compatible Device")
                    && ni.OperationalStatus == OperationalStatus.Up);
            
            if (remoteNdisInterface == null)
            {
                return null;
            }

            // Takes the interface's first IPv4 DNS server address as the phone's address. Returns
            // null when no up interface has that description or the interface lists no IPv4 DNS
            // server.
            return remoteNdisInterface.GetIPProperties().DnsAddresses
                .FirstOrDefault(addr => addr.AddressFamily == AddressFamily.InterNetwork);
        }

        #endregion

        #region NSD
        private void StartNSDSearch()
        {
            NsdUSBHelper.Instance.NsdSearchTask();
        }

        public void Dispose()
        {
            // Only the NSD helper is stopped; the share-change subscription and the shared
            // instance stay in place.
            NsdUSBHelper.Instance.Stop();
        }
        #endregion
    }
}
