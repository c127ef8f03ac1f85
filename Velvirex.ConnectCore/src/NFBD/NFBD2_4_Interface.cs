/*
 * Tracks phones found over BLE or the local network and drives the Wi-Fi Direct side of a GATT
 * handshake with the chosen phone. PhoneSearched holds one discovered phone, and NFBDInterface is
 * an abstract base: subclasses do the scanning and advertising and call its protected handlers
 * when GATT events arrive. When a phone subscribes to characteristic 0003 or reads characteristic
 * 0002, the base either answers at once, if the Wi-Fi Direct publisher is already started (limited
 * by a retry counter), or attaches a status handler and starts Wi-Fi Direct. Once the publisher
 * reports Started, the answer is sent: a JSON body with SSID, password, ports, MAC and channel,
 * written through NFBDHelper.Instance. The stored characteristic, client, read request and
 * deferral, plus the QR string filled in by the status handler, are shared state between these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Velvirex.ConnectCore.NFBD
{
    using P2PConnect;
    using System.Net.Sockets;
    using Velvirex.Dictionary.Constant;
    using Velvirex.Dictionary.Entity;
    using Velvirex.Dictionary.NFBD;
    using Velvirex.Helper;
    using Velvirex.Helper.TCCP.Models;
    using Windows.Devices.WiFiDirect;
    using static Velvirex.Helper.BluetoothUtil;
    using static Velvirex.Helper.TCCP.Models.SupplyProperties;

    public class PhoneSearched
    {
        /// <summary>
        /// Backing field for phoneType; it starts at enum value 0 and keeps it after the
        /// parameterless constructor unless an initializer sets phoneType.
        /// </summary>
        private SupplyProperties.PCConnectDeviceType phone = 0;
        private string _deviceName;

        /// <summary>
        /// Used by Clone's object initializer. The deviceName setter is not run here, so
        /// _deviceName stays null rather than taking the setter's fallback name.
        /// </summary>
        public PhoneSearched()
        {

        }
        /// <summary>
        /// The address argument is stored in deviceUuid and converted to bytes. The bleAddress
        /// property is not set and stays 0.
        /// </summary>
        public PhoneSearched(string deviceName, UInt64 bleAddress, SupplyProperties.PCConnectDeviceType phone = SupplyProperties.PCConnectDeviceType.Phone)
        {
            this.deviceName = deviceName;
            this.deviceUuid = bleAddress;
            this.phoneType = phone;
            this.deviceUuidInBytes = BluetoothUtil.ConvertToBluetoothAddressBytes(bleAddress);
        }
        /// <summary>
        /// Same as the address constructor, but also records the signal strength. bleAddress again
        /// stays 0.
        /// </summary>
        public PhoneSearched(string deviceName, ulong deviceUuid , short rawSignalStrengthInDBm, SupplyProperties.PCConnectDeviceType phone = SupplyProperties.PCConnectDeviceType.Phone)
        {
            this.deviceName = deviceName;
            this.deviceUuid = deviceUuid;
            this.rawSignalStrengthInDBm = rawSignalStrengthInDBm;
            this.phoneType = phone;
            this.deviceUuidInBytes = ConvertToBluetoothAddressBytes(deviceUuid);
        }

        /// <summary>
        /// Return a clone without reference to the same object.
        /// </summary>
        /// <returns></returns>
        public PhoneSearched Clone()
        {
            // Makes a new byte array for deviceUuidInBytes and a new EncryptData carrying only
            // Request; the strings are shared, which is harmless because they are immutable.
            // isFindByBle50 and isFindByLocalNet are not in the initializer, so the clone has both
            // false, which affects which entry wins in BleScanPhase_PhoneSearchListChanged.
            return new PhoneSearched {
                phoneType = this.phoneType,
                deviceName = this.deviceName,
                deviceUuid = this.deviceUuid,
                deviceUuidInBytes = this.deviceUuidInBytes != null ? (byte[])this.deviceUuidInBytes.Clone() : null,
                deviceUuidByString = this.deviceUuidByString,
                bleAddress = this.bleAddress,
                rawSignalStrengthInDBm = this.rawSignalStrengthInDBm,
                isRecent = this.isRecent,
                deviceId = this.deviceId,
                updateTimeStamp = this.updateTimeStamp,
                brand = this.brand,
                connectType = this.connectType,
                modelId = this.modelId,
                bleFirstDiscoveredTimeStamp = this.bleFirstDiscoveredTimeStamp,
                version = this.version,
                encrypt = this.encrypt == null ? null : new EncryptData { Request = this.encrypt.Request },
                advVersion = this.advVersion
            };
        }


        public String deviceName
        {
            get { return _deviceName; }
            // Null or empty input is replaced by a fixed default name, so after any assignment the
            // getter never returns null or empty.
            set { _deviceName = string.IsNullOrEmpty(value) ? "CalrilixPhone" : value; }
        }
        public SupplyProperties.PCConnectDeviceType phoneType
        {

            get { return phone; }
            set { 
                phone = value; 
            }
        }
        /// <summary>
        /// Key used to merge duplicate discoveries in BleScanPhase_PhoneSearchListChanged; entries
        /// whose value is 0 are dropped there.
        /// </summary>
        public UInt64 deviceUuid { get; set; }


        /// <summary>
        /// Filled by both parameterized constructors from the 64-bit address via
        /// ConvertToBluetoothAddressBytes.
        /// </summary>
        public byte[] deviceUuidInBytes { get; set; }

        public string deviceUuidByString { get; set; }

        public UInt64 bleAddress { get; set; }

         public Int16 rawSignalStrengthInDBm { get; set; }

         public bool isRecent { get; set; }  

         public string deviceId { get; set; }

         public long updateTimeStamp { get; set; }

         public string brand { get; set; }

         public string connectType { get; set; }


        /// <summary>
        /// True only for PCConnectDeviceType.TabletPhone; every other value, including the default
        /// Phone, gives false.
        /// </summary>
        public bool IsWidePhone()
        {
            return phoneType == SupplyProperties.PCConnectDeviceType.TabletPhone;
        }

         public string modelId { get; set; }

         public long bleFirstDiscoveredTimeStamp { get; set; }

         public string version { get; set; }

         public Velvirex.Dictionary.NFBD.EncryptData encrypt { get; set; }

         public byte advVersion { get; set; }

        /// <summary>
        /// BLE 广播前缀检测匹配设备
        /// </summary>
        public bool isFindByBle50 { get; set; }

        /// <summary>
        /// 组播协议匹配设备
        /// </summary>
        public bool isFindByLocalNet { get; set; }

    }

    /// <summary>
    /// NFBD Gatt Characteristic Confidential Client
    /// NFBD的接口模块
    /// </summary>
    internal abstract class NFBDInterface 
    {

        #region Fields
        /// <summary>
        /// Captured when the phone subscribes to 0003; Write0003 notifies this client first and
        /// falls back to NFBDHelper's characteristic when it has no subscribers.
        /// </summary>
        GattLocalCharacteristic _gattCharacteristic0003;
        GattSubscribedClient _gattClient;
        /// <summary>
        /// Static, so one lock serializes GetP2PQrCodeAndCreate across every NFBDInterface
        /// instance, not just within one.
        /// </summary>
        static readonly object _QrCodelockObj = new object();
        /// <summary>
        /// Saved by the 0002 read handler and later answered by Write0002 or
        /// P2perrorReposToRejectPhone. The deferral keeps the phone's read pending while Wi-Fi
        /// Direct starts.
        /// </summary>
        GattReadRequest _request;
        Deferral _deferral;
        /// <summary>
        /// Written by the publisher status handler and polled by GetP2PQrCodeAndCreate on another
        /// thread; volatile makes each poll read the current value.
        /// </summary>
        private volatile string qrCodeContent = null;
        private bool isShowSendQrCode = false;
        private int qrCodecontext;
        private string qrCodeWeLinkUUID;


        /// <summary>
        /// Snapshot taken once in the constructor and used by Write0002 and Write0003, whereas the
        /// QR string reads pcConnectStatus.ssid each time it is built.
        /// </summary>
        public string ApSSID = String.Empty;

        #endregion

        #region Interface
        //主机
        public abstract void StartScan();
        public abstract void StopScan();

        /// <summary>
        /// Advertise this device itsself
        /// </summary>
        public abstract void StartAdvertisement();



        /// <summary>
        /// Advertise this device itsself
        /// </summary>
        public abstract void StartStoppedAdvertisment();
        public abstract void StopAdvertisement();

        //Provider
        public abstract void StartServiceProviderAdvertisement();



        #endregion

        #region NFBD Char 0x0001 (Host) Step 2
        public abstract void SelectTargetPhone(PhoneSearched phone);

        public abstract void SelectTargetPhoneAddress(byte[] bleAddressInBytes);
        #endregion

        #region Connection Request Argree/Reject (Trigged by GattServiceProvider)

        public abstract void PhoneConnectRequestArgee(PhoneSearched phoneSearched);

        public abstract void PhoneConnectRequestArgee(bool isAgree, string deviceId);
        public abstract void PhoneConnectRequestReject(PhoneSearched phoneSearched);
        #endregion


        #region Provider Properties
        public abstract BleAdvModel GetCurrentBleAdvProperty();
        public abstract long? GetBleFirstDiscoveredTimeStamp(UInt64 macAddressInULong);
        #endregion


        #region Get Blephone
        public abstract PhoneSearched GetBlePhoneSearched(string deviceUuidByString);
        #endregion

        #region RegisterGattCallback
        protected abstract void RegisterGattCallback();
        #endregion
        #region Interface event
        public delegate void PhoneSearchListChangeEvent(IList<PhoneSearched> searchedPhoneList);

        /// <summary>
        /// Raised with a list that has nulls and zero-UUID entries removed and one entry per
        /// deviceUuid.
        /// </summary>
        public event PhoneSearchListChangeEvent PhoneSearchListChanged;

        public delegate void PhoneConnectRequestEvent(PhoneSearched phone);

        public event PhoneConnectRequestEvent PhoneConnectRequest;

        public delegate void PcConnectRequestResultEvent(bool isPhoneAcceppt);

        /// <summary>
        /// Raised from the 0002 write handler with the phone's accept or reject answer.
        /// </summary>
        public event PcConnectRequestResultEvent PcConnectRequestResult;

        public delegate void P2pConnectedEvent(string localIp, string remoteIp);
        /// <summary>
        /// 连接成功
        /// </summary>
        public event P2pConnectedEvent OnP2pConnected;

        public delegate void P2pConnectedViaScanEvent(string localIp, string remoteIp);
        /// <summary>
        /// 连接成功
        /// </summary>
        public event P2pConnectedEvent OnP2pConnectedViaScan;

        public delegate void P2pDisconnectedEvent();
        /// <summary>
        /// 连接断开
        /// </summary>
        public event P2pDisconnectedEvent OnP2pDisconnected;

        public delegate void P2pInfoQrCodeConentEvent(String qrContent);
        public event P2pInfoQrCodeConentEvent OnP2pInfoQrCodeContent;
        #endregion

        #region Constructor
        /// <summary>
        /// Wires the same four handlers that P2PRecover wires on its replacement instance; both
        /// places must change together.
        /// </summary>
        public NFBDInterface()
        { 
            this.ApSSID = SupplyProperties.Instance.pcConnectStatus.ssid;
            //p2p
            _p2pConnectPhase = new global::Velvirex.ConnectCore.P2PConnect.NFBDP2pConnectPhase();
            _p2pConnectPhase.OnP2pConnectSuccess += P2pConnectPhase_OnP2pConnectSuccess;
            _p2pConnectPhase.OnP2pConnectSuccessViaScan += P2pConnectPhase_OnP2pConnectSuccessViaScan;
            _p2pConnectPhase.OnP2pDisconnect += P2pConnectPhase_OnP2pDisconnect;
        
        
            _p2pConnectPhase.p2pStatusChanged+= P2pConnectPhase_P2PStatusChanged;
        }   
        #endregion

        #region Shared Event Handle (Trigged by GattClientConfidential)


        /// <summary>
        /// 0x0001 包含 magicword kMagic_completePhase 此函数将会被触发
        /// </summary>
        /// <param name="phone"></param>
        protected void GattHandShakePhase_PhoneConnectRequest(PhoneSearched phone)
        {
            Log.DBle("NFBDInterface GattHandShakePhase_PhoneConnectRequest" );
            // Null-conditional invoke, so a connect request with no subscriber is silently
            // ignored.
            PhoneConnectRequest?.Invoke(phone);
            
        }

        /// <summary>
        /// Stores the characteristic and client for Write0003. If CheckP2pStatus says the publisher
        /// is usable, it notifies at once with the current channel; otherwise it attaches the 0003
        /// status handler and starts Wi-Fi, and the notify happens when the publisher reports
        /// Started.
        /// </summary>
        protected void GattHandShakePhase_OnChar0x0003NotifySuccess(GattLocalCharacteristic gattCharacteristic0003, GattSubscribedClient gattClient)
        {
            Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0003NotifySuccess");
            _gattCharacteristic0003 = gattCharacteristic0003;
            _gattClient = gattClient;
            if (CheckP2pStatus())
            {
                Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0003NotifySuccess p2p alreay start, force restart...");
                NFBDHelper.Instance.Write0003(global::Velvirex.ConnectCore.P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel());
            }
            else
            {
                Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0003NotifySuccess p2p not start, start...");
                // Removing before adding keeps exactly one subscription when the phone subscribes
                // several times.
                _p2pConnectPhase.p2pStatusChanged -= _p2pConnectPhase_p2pStatusChanged_0003;
                _p2pConnectPhase.p2pStatusChanged += _p2pConnectPhase_p2pStatusChanged_0003;
                P2PStart();
            }
        }

        /// <summary>
        /// Fully stops the current phase, waits 200 ms and builds a new one with the four base
        /// handlers. The 0002/0003 handshake handlers were attached to the old instance, so the new
        /// one has none until the next GATT event attaches them again.
        /// </summary>
        public void P2PRecover()
        {
            _p2pConnectPhase.Stop(true);
            Thread.Sleep(200);
            _p2pConnectPhase = null;
            _p2pConnectPhase = new global::Velvirex.ConnectCore.P2PConnect.NFBDP2pConnectPhase();
            _p2pConnectPhase.OnP2pConnectSuccess += P2pConnectPhase_OnP2pConnectSuccess;
            _p2pConnectPhase.OnP2pConnectSuccessViaScan += P2pConnectPhase_OnP2pConnectSuccessViaScan;
            _p2pConnectPhase.OnP2pDisconnect += P2pConnectPhase_OnP2pDisconnect;
            _p2pConnectPhase.p2pStatusChanged += P2pConnectPhase_P2PStatusChanged;
        }

        /// <summary>
        /// Only starts Wi-Fi Direct; results arrive through p2pStatusChanged, where the handshake
        /// handlers and the QR builder react to Started.
        /// </summary>
        public void P2PStart()
        {
            Log.DP2p($"NFBDInterface P2PStart");
            _p2pConnectPhase.StartWiFi();
        }

        /// <summary>
        /// Start to push P2P Invitation To The Phone, even without any 0x0002 request.
        /// </summary>
        public void NFCP2PStart()
        {
            Log.DP2p($"NFCP2PStart");
            _p2pConnectPhase.NFCP2PStart();
        }



        /// <summary>
        /// 判断P2P 是否开启
        /// </summary>
        /// <returns></returns>
        public bool IsWiFiPtwoPStarted()
        {
            Log.DP2p($"NFBDInterface IsWiFiPtwoPStarted");
            return _p2pConnectPhase.IsWiFiPtwoPStarted();
        }

        /// <summary>
        /// Same decision as the 0003 path, but for a read: the request and deferral are kept until
        /// Write0002 answers them, either immediately or from the 0002 status handler once the
        /// publisher starts.
        /// </summary>
        protected void GattHandShakePhase_OnChar0x0002ReadRequest(GattReadRequest request, Deferral deferral)
        {
            Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0002ReadRequest");
            _request = request;
            _deferral = deferral;
            if (CheckP2pStatus())
            {
                Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0002ReadRequest p2p alreay start, force restart...");
                NFBDHelper.Instance.Write0002(global::Velvirex.ConnectCore.P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel());
            }
            else
            {
                Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0002ReadRequest p2p not start, start...");
                _p2pConnectPhase.p2pStatusChanged -= _p2pConnectPhase_p2pStatusChanged_0002;
                _p2pConnectPhase.p2pStatusChanged += _p2pConnectPhase_p2pStatusChanged_0002;
                P2PStart();
            }
        }
        protected void GattHandShakePhase_OnChar0x0002WriteRequest(bool isPhoneAccept)
        {
            Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0002WriteRequest");
            PcConnectRequestResult?.Invoke(isPhoneAccept);
        }
        #endregion

        #region GattServiceProviderEvent
        protected void BleScanPhase_PhoneSearchListChanged(IList<PhoneSearched> searchedPhoneList)
        {
            // Merges duplicate discoveries. For each deviceUuid it prefers an entry with
            // isFindByBle50 true, then one with isFindByLocalNet true, otherwise the first in
            // input order, because LINQ ordering is stable. Example: for UUID 5 with A(ble50
            // false, localNet true) and B(ble50 true, localNet false), B is kept.
            List<PhoneSearched> distinctPhones = searchedPhoneList
                .Where(p => p != null && p.deviceUuid != 0)
                .GroupBy(p => p.deviceUuid)
                .Select(g => g.OrderByDescending(p => p.isFindByBle50)
                              .ThenByDescending(p => p.isFindByLocalNet)
                              .First())
                .ToList();

            PhoneSearchListChanged?.Invoke(distinctPhones);
        }
        /// <summary>
        /// NFBD Gatt Notify 2.4GHz Characteristic - 0003
        /// </summary>
        public async void Write0003(byte NfbdQueryGoChannel)
        {
            int P2P_PORT_GATT_PORT_CMD_INT32 = 10001;
            int P2P_PORT_GATT_PORT_TTS_INT32 = 10003;
            //拼接data数据

            string responsBodyJsonStr = JsonUtil.Serialize(new GattChar0003Response(this.ApSSID, WifiP2PConstant.AP_PWD, P2P_PORT_GATT_PORT_CMD_INT32, P2P_PORT_GATT_PORT_TTS_INT32, NFBDUtil.GetWiFiDirectDefMacAddress(), NfbdQueryGoChannel));

            // Both log lines pass the body through MaskApPassword so the AP password never reaches
            // the logs.
            Log.DBle("NFBD2_4GattHandShakePhase 0003通知对端: {0}", MaskApPassword(responsBodyJsonStr));
            Log.DTag("Performance", "[phoneType->PC] gatt 0003 notify: PC send info to phone {0}", MaskApPassword(responsBodyJsonStr));
            // DataWriter encodes the string as UTF-8 by default; DetachBuffer hands the bytes over
            // as the notify payload.
            var writer = new DataWriter();

            writer.WriteString(responsBodyJsonStr);
            IBuffer buffer = writer.DetachBuffer();

            try
            {
                if (_gattCharacteristic0003.SubscribedClients.Count > 0)
                {
                    Log.DBle("_gattCharacteristic0003 WriteProtectionLevel:{0}  _gattClient GattSessionStatus:{1}  _gattCharacteristic0003.SubscribedClients.Count:{2}",
                        _gattCharacteristic0003.WriteProtectionLevel.ToString(),
                        _gattClient.Session.SessionStatus.ToString(),
                        _gattCharacteristic0003.SubscribedClients.Count);
                    // < Send Notify>
                    await _gattCharacteristic0003.NotifyValueAsync(buffer, _gattClient);
                }
                else if (NFBDHelper.Instance.getGattLocalCharacteristic!=null)
                {
                    Log.DBle("Success GattLocalCharacteristic WriteProtectionLevel:{0}   _gattCharacteristic0003.SubscribedClients.Count:{1}",
                        NFBDHelper.Instance.getGattLocalCharacteristic.WriteProtectionLevel.ToString(),
                        NFBDHelper.Instance.getGattLocalCharacteristic.SubscribedClients.Count);
                    // Notifies every subscriber of the fallback characteristic in turn with the
                    // same buffer, awaiting each before the next.
                    foreach (GattSubscribedClient client in NFBDHelper.Instance.getGattLocalCharacteristic.SubscribedClients) 
                    {
                        await NFBDHelper.Instance.getGattLocalCharacteristic.NotifyValueAsync(buffer, client);
                    }
                
                }
            }
            catch (Exception ex)
            {
                Log.EBle("write 0003 notify error: {0}", ex.Message);
            }
        }


        /// <summary>
        /// NFBD Gatt Read 2.4GHz Characteristic - 0002
        /// </summary>
        public async void Write0002(byte NfbdQueryGoChannel)
        {
            try
            {
            int P2P_PORT_GATT_PORT_CMD_INT32 = DeviceUtil.GetFirstAvailablePort(10000);
            int P2P_PORT_GATT_PORT_TTS_INT32 = DeviceUtil.GetFirstAvailablePort((P2P_PORT_GATT_PORT_CMD_INT32 + 1) % 65535); 
            //拼接data数据

            string responsBodyJsonStr = JsonUtil.Serialize(new GattChar0002Response(DeviceUtil.GetComputerName(), this.ApSSID, WifiP2PConstant.AP_PWD, P2P_PORT_GATT_PORT_CMD_INT32, P2P_PORT_GATT_PORT_TTS_INT32, NFBDUtil.GetWiFiDirectDefMacAddress(), NfbdQueryGoChannel));
            Log.DBle("NFBD2_4GattHandShakePhase 0002回写对端 {0}", MaskApPassword(responsBodyJsonStr));
            Log.DTag("Performance", "gatt 0002 read response {0}", MaskApPassword(responsBodyJsonStr));
            var writer = new DataWriter();
            writer.WriteString(responsBodyJsonStr);
            // The value must be set before Complete, which releases the phone's pending read with
            // this JSON body.
            _request.RespondWithValue(writer.DetachBuffer());
            _deferral.Complete();
            }
            catch (Exception ex)
            {
                Log.EBle("NFBD2_4GattHandShakePhase gatt 0x0002 response error: {0}", ex.Message);
           }
        }


        /// <summary>
        /// Answers the pending 0002 read with the single byte 240 instead of the JSON body and
        /// completes the deferral. Failures, such as no stored request, are only logged.
        /// </summary>
        public void P2perrorReposToRejectPhone()
        {
            try
            {
                Log.DBle("P2P启动失败 发送拒绝给手机端复位");
                var writer = new DataWriter();
                writer.WriteByte(240);
                _request.RespondWithValue(writer.DetachBuffer());
                _deferral.Complete();
            }
            catch (Exception ex)
            {
                Log.EBle("NFBD2_4GattHandShakePhase gatt P2perrorReposToRejectPhone  error: {0}", ex.Message);
            }

        }

        /// <summary>
        /// 获取AP SSID
        /// </summary>
        /// <returns></returns>
        public async Task<string> AP_SSID()
        {
            // Awaits the adapter address, converts it to bytes and copies the 4 bytes starting at
            // index 2. Example: with bytes b0..b5 the suffix is the hex of b2..b5 after the fixed
            // prefix.
            byte[] bytesWithFirstAndLastBytesRemoved = ConvertToBluetoothAddressBytes(await GetBluetoothAddressAsync());//移除蓝牙MAC SSID后为4个字节
            byte[] shortMac = new byte[4];
            Array.Copy(bytesWithFirstAndLastBytesRemoved, 2, shortMac, 0, 4);
            return "DIRECT-pc-" + ByteUtil.ConvertByteArrayToStringInHex(shortMac, String.Empty, true);
        }

        /// <summary>
        /// 断开p2p
        /// </summary>
        public void DisconnectP2P()
        {
            Log.DBle("NFBDInterface DisconnectP2P");
            _p2pConnectPhase.Disconnect();
        }

        /// <summary>
        /// Detaches both handshake handlers before stopping, so a later Started event no longer
        /// writes to the phone; DisposeWFD stops with true and leaves them attached.
        /// </summary>
        public void P2PStop()
        {
            Log.DBle("NFBDInterface P2PStop");
            _p2pConnectPhase.p2pStatusChanged -= _p2pConnectPhase_p2pStatusChanged_0003;
            _p2pConnectPhase.p2pStatusChanged -= _p2pConnectPhase_p2pStatusChanged_0002;
            _p2pConnectPhase.Stop(false);
        }

        public void DisposeWFD()
        {
            _p2pConnectPhase.Stop(true);    
        }


        /// <summary>
        /// Runs on every status change while attached, but writes only on Started, reading the
        /// channel at that moment. It stays attached afterwards, so every later Started event
        /// notifies again until P2PStop or a re-subscribe detaches it.
        /// </summary>
        private void _p2pConnectPhase_p2pStatusChanged_0003(WiFiDirectAdvertisementPublisher sender, WiFiDirectAdvertisementPublisherStatusChangedEventArgs args)
        {
            Log.D("手机连PC 等待P2P启动 此时P2P状态 {0}", args.Status);
            if (args.Status == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                byte nfbdQueryGoChannel = global::Velvirex.ConnectCore.P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel();
                Log.D("Write0003 NfbdQueryGoChannel{0}", nfbdQueryGoChannel);
                NFBDHelper.Instance.Write0003(nfbdQueryGoChannel);
            }
        }

        /// <summary>
        /// Counterpart of the 0003 handler for the read path; it also stays attached after Started
        /// until P2PStop or the next 0002 read re-subscribes it.
        /// </summary>
        private void _p2pConnectPhase_p2pStatusChanged_0002(WiFiDirectAdvertisementPublisher sender, WiFiDirectAdvertisementPublisherStatusChangedEventArgs args)
        {
            Log.D("PC连手机 等待P2P启动 此时P2P状态 {0}", args.Status);
            if (args.Status == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                byte nfbdQueryGoChannel = global::Velvirex.ConnectCore.P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel();
                Log.D("Write0002 NfbdQueryGoChannel{0}", nfbdQueryGoChannel);
                NFBDHelper.Instance.Write0002(nfbdQueryGoChannel);
            }
        }


        // P2P启动
        protected global::Velvirex.ConnectCore.P2PConnect.NFBDP2pConnectPhase _p2pConnectPhase;


        /// <summary>
        /// Starts the NSD socket helper toward the remote IP on AppModel.NSD_OPTIMIZE_PORT; the
        /// local IP is not used here.
        /// </summary>
        private void P2pConnectPhase_OnP2pConnectSuccess(string localIp, string remoteIp)
        {
            Log.DP2p($"NFBDInterface P2pConnectPhase_OnP2pConnectSuccess");
            
            ConnectCore.NSD.NsdSocketHelper.Instance.Start(remoteIp, AppModel.NSD_OPTIMIZE_PORT);
        }

        private void P2pConnectPhase_OnP2pConnectSuccessViaScan(string localIp, string remoteIp)
        {
            Log.DP2p($"NFBDInterface P2pConnectPhase_OnP2pConnectSuccessViaScan");
            OnP2pConnectedViaScan?.Invoke(localIp, remoteIp);
        }

        private void P2pConnectPhase_OnP2pDisconnect()
        {
            Log.DP2p($"NFBDInterface P2pConnectPhase_OnP2pDisconnect");
            OnP2pDisconnected?.Invoke();
        }
        /// <summary>
        /// The regex captures digits, dashes, spaces and colons after "&amp;TS=", which must then
        /// parse exactly as "yyyy-MM-dd HH:mm:ss:fff", with a colon before the milliseconds. If
        /// there is no match or the parse fails, it returns false and tsDateTime stays at its
        /// default; the cache in GetP2PQrCodeAndCreate works only when the stored TS parses this
        /// way.
        /// </summary>
        private bool TryExtractTsDateTime(string qrCode, out DateTime tsDateTime)
        {
            tsDateTime = DateTime.MinValue;
            var tsMatch = Regex.Match(qrCode, @"&TS=([\d\- :]+)");
            return tsMatch.Success && DateTime.TryParseExact(
                tsMatch.Groups[1].Value,
                "yyyy-MM-dd HH:mm:ss:fff",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None, out tsDateTime);
        }

        /// <summary>
        /// 获取二维码内容 如果没有 GetQRContent 在这个方法里去获取
        /// was too long (about 200ms+ in 6600 show under fg thread), seems to block
        /// any ui interaction for a while on main screen.
        /// We should use lock to avoid multi-access。
        /// </summary>
        /// <returns></returns>
        public string GetP2PQrCodeAndCreate()
        {
            Log.DBle("NFBDInterface GetP2PQrCodeAndCreate");
            lock (_QrCodelockObj)
            {
                Log.DBle("NFBDInterface GetP2PQrCodeAndCreate begin");
                if (!string.IsNullOrEmpty(qrCodeContent) && NFBDHelper.Instance.IsWiFiPtwoPStarted()
                    && TryExtractTsDateTime(qrCodeContent, out DateTime tsDateTime))
                {
                    // Example: a TS 3 s old returns the cache, while one 6 s old forces a restart.
                    // A TS in the future gives a negative elapsed time, which also passes.
                    if ((DateTime.Now - tsDateTime).TotalMilliseconds < 5000)
                    {
                        return qrCodeContent;
                    }
                }

                // Cleared before the restart so the poll loop can tell when the Started handler
                // has written a fresh value.
                qrCodeContent = "";
                _p2pConnectPhase.Stop(false);

                Thread.Sleep(100);

                _p2pConnectPhase.StartWiFi();

                for (int flag = 50; qrCodeContent.Equals("") && flag > 0; flag--)
                {
                    Thread.Sleep(100);
                }
                return qrCodeContent;
            }
        }

        /// <summary>
        /// On Started it rebuilds the shared QR string that GetP2PQrCodeAndCreate waits for;
        /// Aborted and Stopped are only logged. Ports are probed here independently of Write0002,
        /// so the two may report different numbers if availability changes in between.
        /// </summary>
        private async void P2pConnectPhase_P2PStatusChanged(WiFiDirectAdvertisementPublisher sender, WiFiDirectAdvertisementPublisherStatusChangedEventArgs args)
        {
            Log.DP2p($"NFBDInterface P2pConnectPhase_P2PStatusChanged state:{args.Status}");

            if (args.Status == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                const int MAX_COMPUTERNAME_LENGTH = 15;//电脑名称长度
                var name = DeviceUtil.GetComputerName();
                name = string.IsNullOrWhiteSpace(name) ? "Unknown" : name;
                // Caps the name at 15 characters; for example, a 20-character name keeps its first
                // 15, and a blank name becomes "Unknown".
                var computerName = name.Substring(0, name.Length >= MAX_COMPUTERNAME_LENGTH ? MAX_COMPUTERNAME_LENGTH : name.Length);
                int tcpPortCmd = DeviceUtil.GetFirstAvailablePort(10000);
                int tcpPortTts = DeviceUtil.GetFirstAvailablePort((tcpPortCmd + 1) % 65535);

                // Reads the SSID live rather than from ApSSID. TS is appended last, so the
                // TryExtractTsDateTime regex reads it up to the end of the string.
                qrCodeContent = "tqr://a=com.meldaria.intent.wls.MULTISCREEN_SCAN_CONNECT&p=0&c="
                    + "SSID=" + SupplyProperties.Instance.pcConnectStatus.ssid
                    + "&PWD=" + WifiP2PConstant.AP_PWD
                    + "&DID=" + NFBDUtil.GetWiFiDirectDefMacAddress()
                    + "&PID=0A0350021000"
                    + "&DeviceName=" + computerName
                    + "&DPORT=" + tcpPortCmd.ToString()
                    + "&CPORT=" + tcpPortTts.ToString()
                    + "&Chan=" + global::Velvirex.ConnectCore.P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel().ToString()
                    //实时生成的二维码
                    + "&TS=" + DateTimeUtil.CurrentDataTimeInMs();
            }
            else if (args.Status == WiFiDirectAdvertisementPublisherStatus.Aborted)
            {
                Log.E("P2pConnectPhase_P2PStatusChanged p2p start aborted");
            }
            else if (args.Status == WiFiDirectAdvertisementPublisherStatus.Stopped)
            {
                Log.D("P2pConnectPhase_P2PStatusChanged p2p start stopped");
            }
        }

        #endregion

        #region Shared methods
        /// <summary>
        /// Shared by the 0002 and 0003 paths. While the publisher stays Started, calls return true,
        /// true, then false from the third call onward (count 3 &gt; 2), forcing a restart. Only a
        /// call that sees a non-Started status resets the count to 0.
        /// </summary>
        private int _statusCheckCount = 0;
        private const int MaxStatusCheckAttempts = 2;
        private bool CheckP2pStatus()
        {
            if (_p2pConnectPhase.GetP2pStatus() == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                _statusCheckCount++;
                if (_statusCheckCount > MaxStatusCheckAttempts)
                {
                    Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0003NotifySuccess p2p already start, but may need restart after multiple attempts...");
                    // 继续重新启动 WiFi Direct，而不是停留在这个状态
                    return false;
                }
                else
                {
                    Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0003NotifySuccess p2p already start, continue monitoring...");
                    return true;
                }
            }
            else
            {
                _statusCheckCount = 0;  // 重置计数器
                Log.DBle("NFBDInterface GattHandShakePhase_OnChar0x0003NotifySuccess p2p not started, WiFi Direct might need restart.");
                return false;
            }
        }

        /// <summary>
        /// Replaces every occurrence of the password with asterisks. The empty-password check
        /// matters because string.Replace throws on an empty oldValue.
        /// </summary>
        private static string MaskApPassword(string text)
        {
            string pwd = WifiP2PConstant.AP_PWD;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(pwd))
            {
                return text;
            }
            return text.Replace(pwd, "******");
        }
        #endregion
    }
}
