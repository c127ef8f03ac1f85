/*
 * Exposes one lazily created helper that wraps an NFBDInterface backed by
 * BLE.NFBD2_4InterfaceImpl. It forwards scan, advertisement, target-selection, P2P and QR-code
 * calls to that interface and re-raises the interface's events through its own events. The
 * constructor subscribes to most interface events once. The QR-code content event is attached only
 * by GetP2PQrCodeAndCreate and detached by UnregisterQrCodeContentCallback. When a P2P link
 * reported through the scan path arrives and ConnectViaScan(true) was set, network service
 * discovery starts toward the remote IP before subscribers are told.
 */
using System;
using System.Collections.Generic;
using Velvirex.Dictionary.Entity;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;

namespace Velvirex.ConnectCore.NFBD
{
    public class NFBDHelper
    {
        #region Singleton
        /// <summary>
        /// Holds the single instance, created on first read of Instance; obj is the lock that
        /// guards that creation.
        /// </summary>
        private static NFBDHelper _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// Uses double-checked locking. The outer check avoids taking the lock once the instance
        /// exists. The inner check makes sure that two threads passing the outer check together
        /// still create only one instance. If the constructor throws, _instance stays null and the
        /// next read tries again.
        /// </summary>
        public static NFBDHelper Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (obj)
                    {
                        if (null == _instance)
                        {
                            _instance = new NFBDHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Each public event below is raised by a private handler that receives the matching
        /// interface event and passes its arguments through unchanged.
        /// </summary>
        public event PhoneSearchListChangeEvent PhoneSearchListChanged;

        public delegate void PhoneSearchListChangeEvent(IList<PhoneSearched> searchedPhoneList);

        public event PhoneConnectRequestEvent PhoneConnectRequest;

        public delegate void PhoneConnectRequestEvent(PhoneSearched phone);

        public event PcConnectRequestResultEvent PcConnectRequestResult;

        public delegate void PcConnectRequestResultEvent(bool isPhoneAcceppt);

        public event P2pConnectedEvent OnP2pConnected;

        public delegate void P2pConnectedEvent(string localIp, string remoteIp);

        public event P2pConnectedViaScanEvent OnP2pConnectedViaScan;

        public delegate void P2pConnectedViaScanEvent(string localIp, string remoteIp);

        public event P2pDisconnectedEvent OnP2pDisconnected;

        public delegate void P2pDisconnectedEvent();

        public event P2pInfoQrCodeConentEvent OnP2pInfoQrCodeContent;

        public delegate void P2pInfoQrCodeConentEvent(string qrContent);

        public event ScanQrCodeSuccessEvent ScanQrCodeSuccess;

        public delegate void ScanQrCodeSuccessEvent();
        #endregion

        #region variable
        private NFBDInterface _nfbd;
        /// <summary>
        /// Decides whether _nfbd_OnP2pConnectedViaScan acts at all. It defaults to false and is
        /// changed only through ConnectViaScan.
        /// </summary>
        private bool _connectViaScan;
        private bool _hasSearchTargetNsd = false;
        #endregion
        
        #region constructor
        /// <summary>
        /// Construction failure is logged and rethrown, so it reaches whoever first reads Instance.
        /// Callbacks are registered only after _nfbd has been built.
        /// </summary>
        private NFBDHelper()
        {
            Log.D("Initialization Ble");
            try
            {
                _nfbd = new BLE.NFBD2_4InterfaceImpl();
            }
            catch (Exception exception)
            {
                Log.E("Ble Error: " + exception.Message);
                throw;
            }
            RegisterNFBDCallback();
        }
        #endregion


        public Windows.Devices.Bluetooth.GenericAttributeProfile.GattLocalCharacteristic getGattLocalCharacteristic;

        public void StartScan()
        {
            _nfbd.StartScan();
        }

        public void StopScan()
        {
            _nfbd.StopScan();
        }

        /// <summary>
        /// Clears isPCManagerInQRPage before advertising, and SecularStopAdvertisment sets it
        /// before stopping. StartAdvertisment and StopAdvertisment call the same interface methods
        /// but leave the flag alone.
        /// </summary>
        public void SecularStartAdvertisment()
        {
            SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage = false;
            _nfbd.StartAdvertisement();
        }

        public void SecularStopAdvertisment()
        {
            SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage = true;
            _nfbd.StopAdvertisement();
        }

        public void StartAdvertisment()
        {
            _nfbd.StartAdvertisement();
        }

        public void StartStoppedAdvertisment()
        {
            _nfbd.StartStoppedAdvertisment();
        }

        public void StopAdvertisment()
        {
            _nfbd.StopAdvertisement();
        }

        public void StartServiceProviderAdvertisement()
        {
            _nfbd.StartServiceProviderAdvertisement();
        }

        public void SelectTargetDevice(PhoneSearched phone)
        {
            Log.DBle("NFBDHelper SelectTargetDevice");
            _nfbd.SelectTargetPhone(phone);
        }

        public void SelectTargetDeviceAddress(byte[] bleAddressInBytes)
        {
            Log.DBle("NFBDHelper SelectTargetDeviceAddress");
            Log.DTag("Performance", "[PC->phoneType] PC select a target phone");
            _nfbd.SelectTargetPhoneAddress(bleAddressInBytes);
        }

        /// <summary>
        /// Two overloads: one passes the found phone object, the other an explicit accept flag plus
        /// a device id string.
        /// </summary>
        public void PhoneConnectRequestArgee(PhoneSearched phoneSearched)
        {
            Log.DBle("NFBDHelper PhoneConnectRequestArgee");
            _nfbd.PhoneConnectRequestArgee(phoneSearched);
        }

        public void PhoneConnectRequestArgee(bool isAgree, string deviceId)
        {
            Log.DBle("NFBDHelper PhoneConnectRequestArgee");
            _nfbd.PhoneConnectRequestArgee(isAgree, deviceId);
        }

        public void PhoneConnectRequestReject(PhoneSearched phoneSearched)
        {
            Log.DBle("NFBDHelper PhoneConnectRequestReject");
            _nfbd.PhoneConnectRequestReject(phoneSearched);
        }

        /// <summary>
        /// Stores the MAC through NFBDUtil.SetRecentPhone rather than through _nfbd.
        /// </summary>
        public void SaveConnectedPhone(ulong bleMacInULong)
        {
            Log.DBle("NFBDHelper SaveConnectedPhone {0}", bleMacInULong);
            NFBDUtil.SetRecentPhone(bleMacInULong);
        }

        /// <summary>
        /// Stops scanning first, then the plain advertisement.
        /// </summary>
        public void StopNFBD()
        {
            Log.DBle("NFBDHelper StopNFBD");
            StopScan();
            StopAdvertisment();
        }

        /// <summary>
        /// Switches from scanning to the service-provider advertisement, not to the plain
        /// StartAdvertisement.
        /// </summary>
        public void StopScanAndStartAdvertisment()
        {
            Log.DBle("NFBDHelper StopScanAndStartAdvertisment");
            StopScan();
            StartServiceProviderAdvertisement();
        }

        /// <summary>
        /// Does not fetch a QR code itself; it only attaches the content handler. Removing before
        /// adding keeps at most one subscription, so repeated calls do not raise
        /// OnP2pInfoQrCodeContent twice per interface event.
        /// </summary>
        public void GetP2PQrCodeAndCreate()
        {
            Log.DP2p("NFBDHelper GetP2PQrCodeAndCreate");
            _nfbd.OnP2pInfoQrCodeContent -= _nfbd_OnP2pInfoQrCodeContent;
            _nfbd.OnP2pInfoQrCodeContent += _nfbd_OnP2pInfoQrCodeContent;
        }

        public void UnregisterQrCodeContentCallback()
        {
            _nfbd.OnP2pInfoQrCodeContent -= _nfbd_OnP2pInfoQrCodeContent;
        }

        public void ConnectViaScan(bool connectViaScan)
        {
            _connectViaScan = connectViaScan;
        }
        
        #region Private
        /// <summary>
        /// These subscriptions are made once from the constructor and are not removed anywhere
        /// here. The scan-path event reuses the P2pConnectedEvent delegate type, which has the same
        /// signature.
        /// </summary>
        private void RegisterNFBDCallback()
        {
            Log.DBle("NFBDHelper RegisterNFBDCallback");
            _nfbd.PhoneSearchListChanged += new NFBDInterface.PhoneSearchListChangeEvent(_nfbd_PhoneSearchListChanged);
            _nfbd.PhoneConnectRequest += new NFBDInterface.PhoneConnectRequestEvent(_nfbd_PhoneConnectRequest);
            _nfbd.PcConnectRequestResult += new NFBDInterface.PcConnectRequestResultEvent(_nfbd_PcConnectRequestResult);
            _nfbd.OnP2pConnected += new NFBDInterface.P2pConnectedEvent(_nfbd_OnP2pConnected);
            _nfbd.OnP2pConnectedViaScan += new NFBDInterface.P2pConnectedEvent(_nfbd_OnP2pConnectedViaScan);
            _nfbd.OnP2pDisconnected += new NFBDInterface.P2pDisconnectedEvent(_nfbd_OnP2pDisconnected);
        }

        /// <summary>
        /// Relays NsdSocketHelper's success signal to this helper's ScanQrCodeSuccess subscribers.
        /// </summary>
        private void Instance_ScanQrCodeSuccess()
        {
            Log.DTag("Scan", "ScanQrCodeSuccess");
            ScanQrCodeSuccess?.Invoke();
        }

        private void _nfbd_PcConnectRequestResult(bool isPhoneAcceppt)
        {
            Log.DBle("NFBDHelper _nfbd_PcConnectRequestResult");
            PcConnectRequestResult?.Invoke(isPhoneAcceppt);
        }

        private void _nfbd_PhoneSearchListChanged(IList<PhoneSearched> searchedPhoneList)
        {
            Log.DBle("NFBDHelper _nfbd_PhoneSearchListChanged");
            PhoneSearchListChanged?.Invoke(searchedPhoneList);
        }
        
        private void _nfbd_PhoneConnectRequest(PhoneSearched phone)
        {
            Log.DBle("NFBDHelper _nfbd_PhoneConnectRequest");
            PhoneConnectRequest?.Invoke(phone);
        }

        private void _nfbd_OnP2pInfoQrCodeContent(string qrContent)
        {
            Log.DP2p("NFBDHelper _nfbd_OnP2pInfoQrCodeContent: {0}", qrContent);
            OnP2pInfoQrCodeContent?.Invoke(qrContent);
        }

        public void Write0003(byte NfbdQueryGoChannel)
        {
            _nfbd.Write0003(NfbdQueryGoChannel);
        }

        public void Write0002(byte NfbdQueryGoChannel)
        {
            _nfbd.Write0002(NfbdQueryGoChannel);
        }

        public void P2perrorReposToRejectPhone()
        {
            _nfbd.P2perrorReposToRejectPhone();
        }

        public BleAdvModel GetCurrentBleAdvProperty()
        {
            return _nfbd.GetCurrentBleAdvProperty();
        }

        /// <summary>
        /// Chooses between two discovery paths by AppModel.NSD_OPTIMIZE. In optimized mode it
        /// resubscribes to the socket helper's success event, removing first so that repeated
        /// connects do not stack handlers. It then starts that helper on remoteIp and
        /// NSD_OPTIMIZE_PORT and returns before NsdHelper is reached. Otherwise it browses for the
        /// named service through NsdHelper, and remoteIp is not used.
        /// </summary>
        private void SearchNsd(string remoteIp)
        {
            if (AppModel.NSD_OPTIMIZE)
            {
                Velvirex.ConnectCore.NSD.NsdSocketHelper.Instance.ScanQrCodeSuccess -= Instance_ScanQrCodeSuccess;
                Velvirex.ConnectCore.NSD.NsdSocketHelper.Instance.ScanQrCodeSuccess += Instance_ScanQrCodeSuccess;
                Velvirex.ConnectCore.NSD.NsdSocketHelper.Instance.Start(remoteIp, AppModel.NSD_OPTIMIZE_PORT);
                return;
            }
            NsdHelper.Instance.Search("meldaria_interconnect_service");
        }

        /// <summary>
        /// Unlike the scan path, the direct connect path starts no service discovery; it only
        /// forwards the addresses.
        /// </summary>
        private void _nfbd_OnP2pConnected(string localIp, string remoteIp)
        {
            Log.DP2p("NFBDHelper _nfbd_OnP2pConnected");
            _hasSearchTargetNsd = false;
            OnP2pConnected?.Invoke(localIp, remoteIp);
        }

        /// <summary>
        /// When _connectViaScan is false the event is dropped completely: no discovery and no
        /// forwarding. When it is true, discovery is started before OnP2pConnectedViaScan is
        /// raised.
        /// </summary>
        private void _nfbd_OnP2pConnectedViaScan(string localIp, string remoteIp)
        {
            Log.DP2p("NFBDHelper _nfbd_OnP2pConnectedViaScan");
            if(_connectViaScan)
            {
                _hasSearchTargetNsd = false;
                SearchNsd(remoteIp);
                OnP2pConnectedViaScan?.Invoke(localIp, remoteIp);
            }
        }

        /// <summary>
        /// Stops the NsdHelper search only in non-optimized mode, mirroring the branch in
        /// SearchNsd. In optimized mode nothing is stopped here before OnP2pDisconnected is raised.
        /// </summary>
        private void _nfbd_OnP2pDisconnected()
        {
            Log.DP2p("NFBDHelper _nfbd_OnP2pDisconnected");
            if (!AppModel.NSD_OPTIMIZE)
            {
                NsdHelper.Instance.SearchStop();
            }
            OnP2pDisconnected?.Invoke();           
        }

        public void P2PStart()
        {
            _nfbd.P2PStart();
        }
        public void P2PRecover()
        {
            _nfbd.P2PRecover();
        }

        public bool IsWiFiPtwoPStarted()
        {
            return _nfbd.IsWiFiPtwoPStarted();
        }

        public void DisconnectP2P()
        {
            Log.DBle("NFBDHelper DisconnectP2P");
            _nfbd.DisconnectP2P();
        }

        public void P2PStop()
        {
            Log.DBle("NFBDHelper P2PStop");
            _nfbd.P2PStop();
        }

        /// <summary>
        /// Returns the QR string directly from the interface's GetP2PQrCodeAndCreate, whereas
        /// GetP2PQrCodeAndCreate above only subscribes to the content event.
        /// </summary>
        public string GetP2PQrCode()
        {
            return _nfbd.GetP2PQrCodeAndCreate();
        }

        public void DisposeWFD()
        {
            _nfbd.DisposeWFD();
        }

        /// <summary>
        /// Passes the interface's nullable result through unchanged.
        /// </summary>
        public long? GetBleFirstDiscoveredTimeStamp(ulong macAddressInULong)
        {
            return _nfbd.GetBleFirstDiscoveredTimeStamp(macAddressInULong);
        }

        /// <summary>
        /// Returns Clone() of the interface's result; a null result stays null through the
        /// null-conditional call.
        /// </summary>
        public PhoneSearched GetBlePhoneSearched(String deviceUuidByString)
        {
            return _nfbd.GetBlePhoneSearched(deviceUuidByString)?.Clone();
        }

        public void NFCP2PStart()
        {
            _nfbd.NFCP2PStart();
        }
        #endregion
    }
}
