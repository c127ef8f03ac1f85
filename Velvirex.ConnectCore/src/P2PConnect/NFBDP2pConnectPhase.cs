/*
 * Runs a Wi-Fi Direct group-owner advertisement: it starts and stops the publisher, accepts
 * incoming connection requests, tracks the connected devices, and shuts the group down after idle
 * periods. The public entry points (Start, StartWiFi, NFCP2PStart, Stop) all end in
 * WFDPublisherStart, WFDPublisherStartByNfc or WFDPublisherStop, which serialize on
 * wifiDirectControlLock. Publisher status changes arrive in Publisher_StatusChanged, which reports
 * the GO channel to NFCTPHelper, arms the idle timer, and resets the shared current-phone state on
 * stop. Accepted requests become WiFiDirectDevice objects held in _wiFiDirectDevice and
 * ConnectDirectIDList, and their Disconnected status removes the entry and may notify the local
 * socket server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.WiFi;
using Windows.Devices.WiFiDirect;
using Windows.Foundation;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Security.Credentials;
using Velvirex.Dictionary.Constant;
using Velvirex.Dictionary.Event;
using Velvirex.Dictionary.Enums.TCCPDefine;
using Velvirex.Helper;
using Velvirex.Helper.TCCP;
using Velvirex.Helper.Network;
using Velvirex.ConnectCore.gRpc;
using Velvirex.ConnectCore.NFC;
using Velvirex.ConnectCore.NSD;
using Velvirex.Helper.TCCP.Models;

namespace Velvirex.ConnectCore.P2PConnect
{
    partial class NFBDP2pConnectPhase
    {
        public delegate void CustomStatusChangedEvent();
        public delegate void OnP2pConnectSuccessEvent(string localIp, string remoteIp);
        public delegate void OnP2pConnectSuccessViaScanEvent(string localIp, string remoteIp);
        public delegate void OnP2pDisconnectEvent();

        public event OnP2pConnectSuccessEvent OnP2pConnectSuccess;
        public event OnP2pConnectSuccessEvent OnP2pConnectSuccessViaScan;
        public event OnP2pDisconnectEvent OnP2pDisconnect;
        /// <summary>
        /// Raised at the end of Publisher_StatusChanged, after the internal reaction to the status
        /// has run or been queued, and just before the gRPC stream notification.
        /// </summary>
        public event TypedEventHandler<WiFiDirectAdvertisementPublisher, WiFiDirectAdvertisementPublisherStatusChangedEventArgs> p2pStatusChanged;
        private WiFiDirectConnectionListener _connectionListener = null;
        private WiFiDirectDevice _wiFiDirectDevice = null;
        private WiFiDirectAdvertisementPublisher _publisher;
        /// <summary>
        /// Every use of the publisher goes through this getter, so any status read can call
        /// ConfigGO when _publisher is still null.
        /// </summary>
        private WiFiDirectAdvertisementPublisher WiFiDirectPublisher
        {
            get
            {
                // lazy load
                if (_publisher == null)
                {
                    ConfigGO();
                }

                return _publisher;
            }
        }

        /// <summary>
        /// Keyed by the request's DeviceInformation.Id and guarded by locking the dictionary
        /// itself. HandleConnectionRequest adds entries, the Disconnected branch removes by
        /// sender.DeviceId, and DisconnectAllConnect clears it.
        /// </summary>
        private Dictionary<string, WiFiDirectDevice> ConnectDirectIDList = new Dictionary<string, WiFiDirectDevice>();

        /// <summary>
        /// Holds requested publisher states (Started or Stopped). ExecuteOperationsQueue acts on
        /// the head, and OperationsQueueTryDequeue removes entries.
        /// </summary>
        private ConcurrentQueue<WiFiDirectAdvertisementPublisherStatus> operationsQueue;
        readonly object wifiDirectGOConfigLock = new object();
        /// <summary>
        /// Taken by the start and stop helpers, so a restart, meaning disconnect, stop, free and
        /// start, cannot interleave with another start or stop.
        /// </summary>
        readonly object wifiDirectControlLock = new object();

        private ConcurrentQueue<WiFiDirectAdvertisementPublisherStatus> OperationsQueue
        {
            get
            {
                // lazy load
                if (operationsQueue == null)
                {
                    operationsQueue = new ConcurrentQueue<WiFiDirectAdvertisementPublisherStatus>();
                }

                return operationsQueue;
            }
        }

        /// <summary>
        /// Created disabled in the constructor and armed by StartWifiDirectIdelDisposeTimer
        /// whenever the publisher reports Started.
        /// </summary>
        Timer wifiDirectIdelDisposeTimer;
        
        /// <summary>
        /// Seconds. TIME * 1000 = 300000 ms, so the idle check first runs after five minutes and
        /// then every five minutes.
        /// </summary>
        const int TIME = 300;
        public NFBDP2pConnectPhase()
        {
            try
            {
                ConfigGO();
                // Timeout.Infinite for both due time and period leaves the timer disabled until
                // the publisher starts.
                wifiDirectIdelDisposeTimer = new Timer(WifiDirectIdelDispose, null, Timeout.Infinite, Timeout.Infinite);
            }
            catch (Exception ex)
            {
            }

        }
     
        public WiFiDirectAdvertisementPublisherStatus GetP2pStatus()
        {
            return WiFiDirectPublisher.Status;
        }

        /// <summary>
        /// Takes bytes 2 to 5 of the Bluetooth address bytes, which for a six-byte address are its
        /// last four, and hex-encodes them with no separator behind "DIRECT-pc-". That gives eight
        /// hex digits after the prefix.
        /// </summary>
        public static async Task<string> AP_SSID()
        {
            //Get bluetooth address bytes
            var address = BluetoothUtil.ConvertToBluetoothAddressBytes(await BluetoothUtil.GetBluetoothAddressAsync());
            byte[] ap_ssid = new byte[4];
            Array.Copy(address, 2, ap_ssid, 0, 4);
            return "DIRECT-pc-" + ByteUtil.ConvertByteArrayToStringInHex(ap_ssid, string.Empty, true);
        }

        /// <summary>
        ///  return true mean operation queue not empty
        /// </summary>
        private bool ExecuteOperationsQueue() {
            // Only peeks, so a Started head stays queued after WFDPublisherStart runs. A Stopped
            // head is dropped and the next entry tried, recursively, when the publisher is not
            // running. Otherwise WFDPublisherStop runs and the head stays queued. Exceptions are
            // only logged. The return value says whether a head existed.
            WiFiDirectAdvertisementPublisherStatus res;
            bool hasPeek = OperationsQueue.TryPeek(out res);

            try
            {
                if (hasPeek && res == WiFiDirectAdvertisementPublisherStatus.Started)
                {
                    WFDPublisherStart();
                }
                else if (hasPeek && res == WiFiDirectAdvertisementPublisherStatus.Stopped)
                {
                    if (WiFiDirectPublisher.Status != WiFiDirectAdvertisementPublisherStatus.Started)
                    {
                        OperationsQueue.TryDequeue(out res);
                        ExecuteOperationsQueue();
                    }
                    else
                        WFDPublisherStop();

                }
            }
            catch (Exception e) {
                Log.EP2p("StartWiFi Exception {0}", e);
            }

            return hasPeek;
        }

        public void StartWiFi()
        {
            Log.DP2p("StartWiFi");
            // WFDPublisherStart stops and frees a running publisher first, so calling this while
            // started restarts the group.
            WFDPublisherStart();
        }

        /// <summary>
        /// Always restarts: a running publisher is stopped (failures only logged) and a new one is
        /// started through the NFC variant, which differs only in how the passphrase is obtained.
        /// </summary>
        public void NFCP2PStart()
        {
            if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                Log.DP2p("NFBDP2pConnectPhase CreateWiFiP2pAp already start, force start");
                try
                {
                    WFDPublisherStop();
                }
                catch (Exception e)
                {
                    Log.EP2p("NFBDP2pConnectPhase stop fail: {0}", e.StackTrace);
                }
            }

            Log.DTag("Performance", "P2P GO create start");

            if (WiFiDirectPublisher.Status != WiFiDirectAdvertisementPublisherStatus.Started)
            {
                Log.D("CreateWiFiP2pAp Start");
                WFDPublisherStartByNfc();
            }
        }

        public void Start(bool force = false)
        {
            // Runs on the thread pool and returns at once, so the caller cannot see whether the
            // advertisement started.
            Task.Run(() =>
            {
                Log.DP2p("NFBDP2pConnectPhase Start, force:{0}", force);
                CreateWiFiP2pAp(force);
            });
        }

        public void Stop(bool isEnforce = false)
        {
            // isEnforce has no effect here, and every call goes to WFDPublisherStop.
            WFDPublisherStop();
        }

        public void Disconnect()
        {
            Log.DP2p("NFBDP2pConnectPhase Disconnect");
            // Disposes only the most recently accepted device. The same object can still sit in
            // ConnectDirectIDList until DisconnectAllConnect or its Disconnected event.
            _wiFiDirectDevice?.Dispose();
            _wiFiDirectDevice = null;
        }

        public bool IsWiFiPtwoPStarted()
        {
            if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
                return true;
            return false;
        }

        ///// <summary>
        ///// 20240912： [P2P]默认一切正常，当问题发生的时候，强制停止wifi 并重新开启
        ///// </summary>
        private void CreateWiFiP2pAp(bool force=false)
        {
            // Without force, an already started publisher is left alone. With force it is stopped
            // first. The final check reads Status right after Start returns, so the result is only
            // logged.
            Log.DP2p("NFBDP2pConnectPhase CreateWiFiP2pAp force:{0}", force);
            if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                if (force)
                {
                    Log.DP2p("NFBDP2pConnectPhase CreateWiFiP2pAp already start, force start");
                    try
                    {
                        WFDPublisherStop();
                    }
                    catch (Exception e)
                    {
                        Log.EP2p("NFBDP2pConnectPhase stop fail: {0}", e.StackTrace);
                    }

                }
                else
                {
                    Log.DP2p("NFBDP2pConnectPhase CreateWiFiP2pAp already start, skip");
                    //already started, do nothing.
                    return;
                }

            }

            Log.DTag("Performance", "P2P GO create start");

            if (WiFiDirectPublisher.Status != WiFiDirectAdvertisementPublisherStatus.Started)
            {
                Log.D("CreateWiFiP2pAp Start");
                WFDPublisherStart();
            }

            if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
                Log.DP2p("NFBDP2pConnectPhase wifi p2p advertisement start success.");
            else
                Log.EP2p("NFBDP2pConnectPhase wifi p2p advertisement start fail. {0}", WiFiDirectPublisher.Status);
        }

        private void OperationsQueueTryDequeue(WiFiDirectAdvertisementPublisherStatus status)
        {
            // Queue elements are WiFiDirectAdvertisementPublisherStatus values; the loop drops the
            // head plus any following entries equal to status, and leaves the first different
            // entry queued for ExecuteOperationsQueue.
            if (OperationsQueue.Count > 0) {
                WiFiDirectAdvertisementPublisherStatus dequeueOutput;
                // Example with queue [Stopped, Stopped, Started] and status Stopped: the first
                // pass dequeues and peeks Stopped, which matches, so the loop goes on. The second
                // pass dequeues and peeks Started, which stops the loop and leaves [Started].
                do
                {
                    //try to clear all next same status operation to avoid repeat same operation
                } while (OperationsQueue.TryDequeue(out dequeueOutput) && OperationsQueue.TryPeek(out dequeueOutput) && dequeueOutput == status);

                // Acts on whatever is now at the head. If the loop emptied the queue, this returns
                // false and does nothing.
                ExecuteOperationsQueue();
            }
        }

        private void Publisher_StatusChanged(WiFiDirectAdvertisementPublisher sender, WiFiDirectAdvertisementPublisherStatusChangedEventArgs args)
        {
            Log.DP2p("NFBDP2pConnectPhase Wifi P2P Publisher_StatusChanged, status: {0}", args.Status);
            Log.DTag("Performance", "P2P GO create finish");

            // Switches on the publisher's current Status, while the log above prints args.Status.
            switch (sender.Status)
            {
                case WiFiDirectAdvertisementPublisherStatus.Started:
                    // NfbdQueryGoChannel returns 0 unless native init returned 0, and
                    // AdjustChannel turns values outside 1–14 and 36–165 into 0. For example, 16
                    // is reported as 0.
                    Task.Run(() =>
                    {
                        NFCTPHelper.Instance.UpDateChannel(P2pChannnelUtil.NfbdQueryGoChannel());
                    });
                    // Every Started event restarts the five-minute idle countdown.
                    StartWifiDirectIdelDisposeTimer();
                    break;
                case WiFiDirectAdvertisementPublisherStatus.Stopped:
                    Task.Run(() =>
                    {
                        NFCTPHelper.Instance.UpDateChannel(0);
                    });
                    // For any connection type but "USB", the PC is marked not busy and
                    // currentPhone is replaced by a fresh instance, which also drops the
                    // wifiDeviceId that the disconnect handler compares against.
                    if (!SupplyProperties.Instance.currentPhone.connectType.Equals("USB"))
                    {
                        SupplyProperties.Instance.pcConnectStatus.isPCBusy = false;
                        SupplyProperties.Instance.currentPhone = null;
                        SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone();
                    }

                    NsdSocketHelper.Instance.StopConnectSocket();

                    break;
                case WiFiDirectAdvertisementPublisherStatus.Aborted:
                    // Aborted does not touch the reported channel. Statuses not listed in the
                    // switch report channel 0.
                    FreeUpWFD();
                    break;
                case WiFiDirectAdvertisementPublisherStatus.Created:
                    break;
                default:
                    Task.Run(() =>
                    {
                        NFCTPHelper.Instance.UpDateChannel(0);

                    });
                    break;
            }
            p2pStatusChanged?.Invoke(sender, args);
            GRpcServiceStreamManager.Instance.NotifyWiFiDirectStatusChange(sender.Status);
        }

        private void ConnectionListener_ConnectionRequested(WiFiDirectConnectionListener sender, WiFiDirectConnectionRequestedEventArgs args)
        {
            Log.DP2p("NFBDP2pConnectPhase ConnectionListener_ConnectionRequested");
            // On failure the request is disposed. On success it is left as it is.
            WiFiDirectConnectionRequest connectionRequest = args.GetConnectionRequest();
            if (!HandleConnectionRequest(connectionRequest))
            {
                Log.EP2p("NFBDP2pConnectPhase connection request failed");
                connectionRequest.Dispose();
            }
        }

        private bool HandleConnectionRequest(WiFiDirectConnectionRequest connectionRequest)
        {
            string deviceName = connectionRequest.DeviceInformation.Name;
            Log.DP2p("NFBDP2pConnectPhase HandleConnectionRequest name:{0}", deviceName);
            WiFiDirectDevice wfdDevice = null;
            try
            {
                Log.DP2p("NFBDP2pConnectPhase HandleConnectionRequest threadId:{0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
                // Blocks the event thread until FromIdAsync completes. A null device or an
                // exception rejects the request.
                wfdDevice = WiFiDirectDevice.FromIdAsync(connectionRequest.DeviceInformation.Id).GetAwaiter().GetResult();

                if (wfdDevice == null)
                {
                    Log.EP2p("wfdDevice is null", System.Threading.Thread.CurrentThread.ManagedThreadId);
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.EP2p("NFBDP2pConnectPhase get WiFiDirectDevice failed. {0}", e.Message);
                return false;
            }

            // Only the first endpoint pair raises OnP2pConnectSuccess, with the raw local and
            // remote host names. With no pairs, no event is raised but the request still counts as
            // handled.
            foreach (EndpointPair endpointPair in wfdDevice.GetConnectionEndpointPairs())
            {
                Log.DP2p("NFBDP2pConnectPhase connect request device: LocalHostName:{0}, LocalServerName:{1}, RemoteHostName:{2}, RemoteServiceName:{3}",
                    endpointPair.LocalHostName, endpointPair.LocalServiceName, endpointPair.RemoteHostName, endpointPair.RemoteServiceName);

                Log.DTag("Performance", "P2P connect: LocalHostName:{0}, LocalServerName:{1}, RemoteHostName:{2}, RemoteServiceName:{3}",
                    endpointPair.LocalHostName, endpointPair.LocalServiceName, endpointPair.RemoteHostName, endpointPair.RemoteServiceName);

                Log.DP2p("P2P连接成功");
                OnP2pConnectSuccess?.Invoke(endpointPair.LocalHostName.RawName, endpointPair.RemoteHostName.RawName);
                break;
            }
            // Failures from here on are only logged, and the method still returns true.
            try
            {

                Log.DP2p("Add wfdDevice DeviceId{0}", wfdDevice.DeviceId);
                SupplyProperties.Instance.currentPhone.wifiDeviceId = wfdDevice.DeviceId;
                _wiFiDirectDevice = wfdDevice;
                // A repeated DeviceInformation.Id keeps the first stored device, while
                // _wiFiDirectDevice still becomes the new one.
                lock (ConnectDirectIDList)
                {
                    if (!ConnectDirectIDList.ContainsKey(connectionRequest.DeviceInformation.Id))
                        ConnectDirectIDList.Add(connectionRequest.DeviceInformation.Id, wfdDevice);
                }

                // The handler is attached to this device object whether or not its id was already
                // listed.
                _wiFiDirectDevice.ConnectionStatusChanged += OnConnectionStatusChanged;
            }
            catch (Exception ex)
            {
                Log.EP2p("wiFiDirectDevice ConnectDirectIDList failed. {0}", ex.Message);
            }


            return true;
        }

        private void OnConnectionStatusChanged(WiFiDirectDevice sender, object arg)
        {

            Log.DP2p("NFBDP2pConnectPhase OnConnectionStatusChanged {0}", sender.ConnectionStatus);
            // Only Disconnected is acted on. Connected and other statuses are ignored.
            switch (sender.ConnectionStatus)
            {
                case WiFiDirectConnectionStatus.Connected:
                    // do nothing
                    break;
                case WiFiDirectConnectionStatus.Disconnected:
                    lock (ConnectDirectIDList)
                    {
                        if (ConnectDirectIDList.ContainsKey(sender.DeviceId))
                        {
                            ConnectDirectIDList.Remove(sender.DeviceId);
                        }
                    }
                    // The local socket server is notified only when the disconnected device is the
                    // one recorded for the current phone.
                    if (SupplyProperties.Instance.currentPhone.wifiDeviceId.Equals(sender.DeviceId))
                    {
                        LocalSocketServerHelper.Instance.SendDisconnect(0);
                    }
                    break;

                default:
                    break;

            }



        }

        /// <summary>
        /// Same sequence as WFDPublisherStart, except the passphrase comes from GetAndReSetAP_PWD
        /// rather than GetAndSetAP_PWD.
        /// </summary>
        private void WFDPublisherStartByNfc() {
            lock (wifiDirectControlLock)
            {
                if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
                {
                    DisconnectAllConnect();
                    WiFiDirectPublisher.Stop();
                    FreeUpWFD();

                }

                Log.DP2p("WFDPublisherStart");
                //Check for any other Hosted network availablity
                if (NativeWifi.IsWiFiDirectHostedNetwork())
                {
                    Log.DP2p("WiFiDirect clash start fail！！！ ");
                    FreeUpWFD();
                    return;
                }

                Log.DP2p("WiFiDirectPublisher Start");
                // Does nothing unless native init returned 0. If the station is on 5 GHz channel
                // c, the list is {c}. On 2.4 GHz, or with no station channel, the list is eight 5
                // GHz channels. Any other channel sends an empty list.
                P2pChannnelUtil.WifiSetGoPreferedChannel();
                PasswordCredential creds = new PasswordCredential();
                creds.Password = WifiP2PConstant.GetAndReSetAP_PWD();
                // The passphrase is set on every start, before Start, so each advertisement uses
                // whatever the constant helper returns at that moment.
                WiFiDirectPublisher.Advertisement.LegacySettings.Passphrase = creds;

                WiFiDirectPublisher.Start();
            }
        }
        private void WFDPublisherStart()
        {
            lock (wifiDirectControlLock)
            {
                // A running publisher is torn down first: connected devices are disposed, the
                // publisher is stopped, then freed.
                if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
                {
                    DisconnectAllConnect();
                    WiFiDirectPublisher.Stop();
                    FreeUpWFD();

                }

                Log.DP2p("WFDPublisherStart");
                //Check for any other Hosted network availablity
                if (NativeWifi.IsWiFiDirectHostedNetwork())
                {
                    Log.DP2p("WiFiDirect clash start fail！！！ ");
                    FreeUpWFD();
                    return;
                }

                Log.DP2p("WiFiDirectPublisher Start");
                P2pChannnelUtil.WifiSetGoPreferedChannel();
                PasswordCredential creds = new PasswordCredential();
                creds.Password = WifiP2PConstant.GetAndSetAP_PWD();
                WiFiDirectPublisher.Advertisement.LegacySettings.Passphrase = creds;

                WiFiDirectPublisher.Start();
            }
        }

        private void WFDPublisherStop()
        {
            lock (wifiDirectControlLock)
            {
                Log.DP2p("WFDPublisherStop");
                // Stop and device disposal happen only while Started, but FreeUpWFD runs on every
                // call.
                if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started)
                {
                    DisconnectAllConnect();
                    Log.DP2p("WiFiDirectPublisher Stop");
                    WiFiDirectPublisher.Stop();
                }
                FreeUpWFD();
            }
        }

        public void DisconnectAllConnect()
        {
            Log.DP2p("NFBDP2pConnectPhase Disconnect");
            // The list is copied and cleared under its lock, and the devices are disposed from the copy.
            List<KeyValuePair<string, WiFiDirectDevice>> snapshot;
            lock (ConnectDirectIDList)
            {
                // Disposal happens outside the lock, so the dictionary is not locked during
                // Dispose and is already empty when disposal begins.
                snapshot = new List<KeyValuePair<string, WiFiDirectDevice>>(ConnectDirectIDList);
                ConnectDirectIDList.Clear();
            }
            foreach (KeyValuePair<string, WiFiDirectDevice> kVal in snapshot)
            {
                if (kVal.Value != null)
                    kVal.Value.Dispose();
            }

        }

        public void StartWifiDirectIdelDisposeTimer()
        {
            // Change resets both due time and period, so each call restarts the full five-minute
            // wait.
            wifiDirectIdelDisposeTimer.Change(TIME * 1000, TIME * 1000);
        }

        /// <summary>
        /// Runs on a timer thread. It stops the publisher only when it is Started, isPCBusy is
        /// anything but true, and the PC manager is not on its QR page. The stop then raises
        /// Stopped, which resets the phone state.
        /// </summary>
        void WifiDirectIdelDispose(object state)
        {
            if (WiFiDirectPublisher.Status == WiFiDirectAdvertisementPublisherStatus.Started && !(SupplyProperties.Instance.pcConnectStatus.isPCBusy == true))
            {
                Log.D("idle P2P by isPCBusy:{0}", SupplyProperties.Instance.pcConnectStatus.isPCBusy);
                if (!SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage)
                {
                    Log.D("idle P2P stop !");
                    WFDPublisherStop();
                }
            }
        }
    }
}
