/*
 * Runs as a lazily created singleton that connects phone discovery and connect events to local
 * gRPC services and keeps BLE advertising going on a timer. The constructor subscribes to
 * NFBDHelper and NFCTPHelper events, creates a stopped timer and starts two gRPC servers on
 * 127.0.0.1. InitService then brings up the Intel API, radio listeners, USB, advertising, the cast
 * process and NFC, and arms the timer. StopSocketServer tears these down in a fixed order. Scan
 * results and connect requests flow from the helpers' events into gRPC calls toward the other
 * side.
 */
using Grpc.Core;
using Velvirex.ConnectCore.NFBD;
using Velvirex.ConnectCore.NFC;
using Log = Velvirex.Helper.Log;
using System;
using Velvirex.ConnectCore.USB;
using Windows.Devices.Radios;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Velvirex.Dictionary.Constant;
using Velvirex.ConnectCore.gRpc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvirex.ConnectCore
{
    public class BleDiscoveryService
    {
        #region << Singleton Instance >>
        private static BleDiscoveryService _instance = null;
        private static readonly object obj = new object();
        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock on every read, and
        /// the inner test stops two racing threads from both constructing. The constructor is
        /// public, so other instances can still be created directly.
        /// </summary>
        public static BleDiscoveryService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new BleDiscoveryService();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        
        private const int port = 25000;
        private const int repeatTime = 25;
        public static int isHaveNFC = -1;

        /// <summary>
        /// Countdown in seconds until the next full stop/start of advertising. Each 45 s tick
        /// subtracts 45, so the first reset comes after 80 ticks (3600 / 45) and later resets after
        /// 40 ticks, because the counter is set back to 1800.
        /// </summary>
        public static int bleAdvReset = 3600;
        private System.Threading.Timer threadTimer;
        private static readonly int bleAdvTime = 45;

        private Server server;

        public BleDiscoveryService()
        {
            NFBDHelper.Instance.PhoneSearchListChanged += BleScanPhase_PhoneSearchListChanged;
            NFBDHelper.Instance.PhoneConnectRequest += Instance_PhoneConnectRequest;
            NFCTPHelper.Instance.PhoneConnectRequest += Instance_NFCConnectRequest;

            // Due time and period of -1 (infinite) leave the timer disabled until StartBLEAdvTimer
            // calls Change, so no tick can run before InitService.
            threadTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ThreadMethod), null,
                -1, -1);

            try
            {
                // This local port hides the class constant of the same name. The registry value is
                // rewritten only when it is missing or differs, which keeps the stored value equal
                // to the port this server binds.
                var port = DeviceUtil.GetFirstAvailablePort(50162);
                string localPort = (string)RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, "");
                if (string.IsNullOrEmpty(localPort) || !localPort.Equals(port.ToString()))
                {
                    RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, port.ToString());
                }
                this.server = new Grpc.Core.Server
                {
                    Services = { PCWelink.BindService(new gRpc.GRpcService()) },
                    Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
                };
                server.Start();

                // Any exception in this block is only logged. If it happens before server is
                // assigned, the field stays null, which the null-conditional call in
                // StopSocketServer allows for.
                Server BleGattRpcServer = new Grpc.Core.Server
                {
                    Services =
                    {
                        BleGattRpc.BleGattService.BindService(new gRpc.gRpcBleGattService())
                    },
                    Ports = { new ServerPort("127.0.0.1", 50051, ServerCredentials.Insecure) }
                };
                BleGattRpcServer.Start();
            }
            catch (Exception e)
            {
                Log.E("gRpc Server创建异常{0}", e.Message);
            }
        }
        public void GetNFCInstance()
        {
            NFCTPHelper.Instance.GetInstance();
        }

        public void GetUSBInstance()
        {
            Log.D($"开启USB。。。");
            UsbShareService.Instance.Start();
        }

        public void StartBLEAdvTimer(int waitStartInSec)
        {
            // Both arguments are converted from seconds to milliseconds. For example,
            // StartBLEAdvTimer(45) gives a first tick after 45000 ms and then one every 45000 ms
            // (bleAdvTime).
            threadTimer.Change(1000 * waitStartInSec, 1000 * bleAdvTime);
        }

        private void IntelApiInit()
        { 
            try
            {
                // A return value of 0 counts as success; any other value is only logged.
                // Exceptions are caught and their stack trace is logged, so InitService continues
                // either way.
                if (P2PConnect.P2pChannnelUtil.NfbdWirelessInit() == 0)
                {
                    Log.DTag("IntelAPI", "Intel API init success");
                }
                else
                {
                    Log.DTag("IntelAPI", "Intel API init fail");
                }
            }
            catch(Exception e)
            {
                Log.ETag("IntelAPI", e.StackTrace);
            }
               
        }

        public void InitService()
        {
            // 初始化Intel API
            IntelApiInit();
            // 初始化模块状态监听
            _ = Task.Run(async () => { return await EnvironmentHelper.Instance.InitializeRadioStateListeners(); });
            

            GetUSBInstance();
            NFBDHelper.Instance.StartAdvertisment();
            StartBLEAdvTimer(45);
            TccpCastUtil.StartCastProcess();
            
            // NFC is started only when the model check returns true.
            if(ScreenedSomePCBrand())
                GetNFCInstance();
        }

        private bool ScreenedSomePCBrand()
        {
            // Reads the Model property of every Win32_ComputerSystem instance through WMI; the
            // last one read wins. With no instances the model stays empty and the method returns
            // true. A model containing T15DA or T14DA in any letter case returns false.
            System.Management.ManagementClass systemManagementClass = new System.Management.ManagementClass("Win32_ComputerSystem");
            System.Management.ManagementObjectCollection instances = systemManagementClass.GetInstances();
            string ComputerModel = "";
            bool Result = true;

            if (instances.Count != 0)
            {
                foreach (System.Management.ManagementObject systemManagementObject in systemManagementClass.GetInstances())
                {
                    ComputerModel = systemManagementObject["Model"].ToString();
                }
            }
            Log.D("System Model {0}", ComputerModel);
            if (ComputerModel.ToUpper().Contains("T15DA") || ComputerModel.ToUpper().Contains("T14DA"))
            {
                Result = false;
            }
            return Result;
        }
        public void StopSocketServer()
        {
            Log.D("StopServer");
            UsbShareService.Instance.Dispose();
            NFCTPHelper.Instance.Dispose();
            NFBDHelper.Instance.StopNFBD();
            NFBDHelper.Instance.P2PStop();
            threadTimer?.Dispose();
            // Shutdown of the main gRPC server is awaited synchronously with Wait, so this call
            // blocks until the server has stopped. The timer is disposed first so that no tick
            // runs during teardown.
            server?.ShutdownAsync().Wait();
        }

        /// <summary>
        /// Timer callback. The countdown decreases even while the PC is asleep, but advertising is
        /// touched only when it is awake. On the QR page advertising is forced only when the
        /// manager process is absent. Otherwise the Bluetooth radio must not be Off: an expired
        /// countdown triggers a full stop/start and resets the counter to 1800, and any other tick
        /// only restarts stopped advertising.
        /// </summary>
        private async void ThreadMethod(object state)
        {
            bleAdvReset -= 45;
            if (!SupplyProperties.Instance.pcConnectStatus.isPCSleep)
            {
                // On the QR page advertising is forced by this service only while the
                // VelvirexPcManager process is not running.
                if (SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage)
                {
                    if (!AppUtil.AlreadyProcessRunning("VelvirexPcManager"))
                    {
                        NFBDHelper.Instance.SecularStartAdvertisment();
                    }
                }
                else
                {
                    RadioState bleState = await EnvironmentHelper.Instance.GetBluetoothState();
                    if (bleState != RadioState.Off)
                    {
                        if (bleAdvReset <= 0)
                        {
                            bleAdvReset = 1800;
                            Log.D("1800s ble advertisment reset");
                            NFBDHelper.Instance.StopAdvertisment();
                            NFBDHelper.Instance.StartAdvertisment();
                        }
                        else
                        {
                            NFBDHelper.Instance.StartStoppedAdvertisment();
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Leaves advertising to the manager process when that process is running; otherwise this
        /// service starts advertising itself.
        /// </summary>
        private void InitAdvertisment()
        {
            if (AppUtil.AlreadyProcessRunning("VelvirexPcManager"))
            {
                NFBDHelper.Instance.StopAdvertisment();
                return;
            }

            NFBDHelper.Instance.StartAdvertisment();
        }

        private void Instance_PhoneConnectRequest(PhoneSearched phone)
        {
            Log.D($"send Send Ble PhoneConnect");
            // Passes the searched phone to the gRPC client, which shows the agree-to-connect
            // dialog.
            gRpcClient.Instance.ShowAgreeConnectDialog(phone);
        }

        private void Instance_NFCConnectRequest(int state)
        {
            Console.WriteLine($"接收到NFC连接请求，当前连接状态：{state}");
        }

        /// <summary>
        /// 搜索列表变化
        /// </summary>
        /// <param name="searchedPhoneList"></param>
        public void SendPhoneListChange(IList<PhoneSearched> searchedPhoneList)
        {
            // The lock on this serializes concurrent list-change events so stream writes do not
            // interleave. Null lists are dropped without sending anything.
            lock(this)
            {
                if (searchedPhoneList != null)
                {
                    GRpcServiceStreamManager.Instance.GRPCStreamBleScanResult(searchedPhoneList);
                }
            }
        }
        
        
        
        private void StartObreRen()
        {
            if (!AppUtil.AlreadyProcessRunning("VelvirexPcManager"))
            {
                Log.D("StartProcess");
                string show = "Hide";
                Log.D($"{show}");
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                string strDir = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                // The launch path comes from the local-machine registry. If no value is stored
                // there, the default replaces QuavaTor\QuavaTor.exe in the current executable's
                // path with VelvirexPcManager\VelvirexPcManager.exe; for example,
                // …\QuavaTor\QuavaTor.exe becomes …\VelvirexPcManager\VelvirexPcManager.exe.
                string startUrl = (string)RegistryUtil.ReadByLocalMachine(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_START, strDir.Replace("QuavaTor\\QuavaTor.exe", "VelvirexPcManager\\VelvirexPcManager.exe"));
                Log.D($"SOFTWARE\\VelvirexPcManager: " + RegistryConstant.REGISTRY_APP_DATA);
                Log.D($"AppLocation : " + RegistryConstant.REGISTRY_APP_START);
                Log.D($"App Location : " + startUrl );
                startInfo.FileName = startUrl;
                startInfo.UseShellExecute = true;
                try
                {
                    // The process is launched with shell execute. A failure to start is logged and
                    // not rethrown.
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch(Exception e)
                {
                    Log.E("启动PC Connection 进程异常: {0}", e);
                }
                               
            }
        }

        private void BleScanPhase_PhoneSearchListChanged(IList<PhoneSearched> searchedPhoneList)
        {
            SendPhoneListChange(searchedPhoneList);
        }

        public List<PhoneSearched> PhoneSearchedList = new List<PhoneSearched>();
    }
}
