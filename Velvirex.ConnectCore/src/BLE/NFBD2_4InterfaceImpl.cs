/*
 * Adapts the abstract NFBDInterface calls to two helper objects: a scan phase that discovers
 * nearby phones, and a GATT handshake phase that runs the advertising GATT server and the phone
 * connection exchange. Scan calls, including the first-discovery timestamp lookup, go to the scan
 * phase. Advertisement, connect-request replies, target selection and the current advertisement
 * and phone lookups go to the handshake phase. Both phases are created in the constructor and live
 * as long as this object. The handshake phase's connection and characteristic events are wired
 * there, so their handlers are in place before any scan or advertisement starts.
 */
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary.Entity;
using Velvirex.Helper;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Velvirex.ConnectCore.BLE
{
    class NFBD2_4InterfaceImpl : NFBDInterface
    {

        /// <summary>
        /// Handles scanning; its phone-list change event is hooked from the first StartScan call
        /// onward.
        /// </summary>
        private NFBD2_4BleScanPhase _bleScanPhase;
        private NFBD2_4GattHandShakePhase _gattHandShakePhase;
        public NFBD2_4InterfaceImpl()
        {
            this._bleScanPhase = new NFBD2_4BleScanPhase();
            this._gattHandShakePhase = new NFBD2_4GattHandShakePhase();
            // RegisterGattCallback must run after the handshake phase exists. It adds its handlers
            // with +=, so a second call would deliver each handshake event twice.
            RegisterGattCallback();
        }

        public override void StartScan()
        {
            Log.DBle("NFBD2_4InterfaceImpl StartScan");
            // Removing before adding keeps exactly one subscription however many times StartScan
            // is called; removing a handler that is not attached does nothing.
            this._bleScanPhase.PhoneSearchListChanged -= BleScanPhase_PhoneSearchListChanged;
            this._bleScanPhase.PhoneSearchListChanged += BleScanPhase_PhoneSearchListChanged;
            this._bleScanPhase.StartScan();
        }

        public override void StopScan()
        {
            Log.DBle("NFBD2_4InterfaceImpl StopScan");
            this._bleScanPhase.StopScan();
        }

        public override void StartAdvertisement()
        {
            Log.DBle("NFBD2_4InterfaceImpl StartAdvertisement");
            this._gattHandShakePhase.CreateGattServer();
        }

        public override void StartStoppedAdvertisment()
        {
            Log.DBle("NFBD2_4InterfaceImpl StartStoppedAdvertisment");
            this._gattHandShakePhase.StartStopedAdv();
        }

        public override void StartServiceProviderAdvertisement()
        {

            // The current advertising status decides whether the GATT server is rebuilt. When the
            // status is Started or StartedWithoutAllAdvertisementData, it is rebuilt only if the
            // handshake phase's is07BleAdv flag is set. For every other status it is always
            // rebuilt; for example, a Stopped or Aborted status leads straight to
            // CreateGattServer.
            GattServiceProviderAdvertisementStatus gattServiceProviderAdvertisement = this._gattHandShakePhase.GetGattServiceProviderAdvertisementStatus();
            Log.DBle(string.Format("NFBD2_4InterfaceImpl StartServiceProviderAdvertisement State {0}", gattServiceProviderAdvertisement));
            if (gattServiceProviderAdvertisement == GattServiceProviderAdvertisementStatus.Started)
            {
                Log.DBle("NFBD2_4InterfaceImpl StartServiceProviderAdvertisement true");
                if (this._gattHandShakePhase.is07BleAdv == true)
                {                    
                    this._gattHandShakePhase.CreateGattServer();
                }

            } else if (gattServiceProviderAdvertisement == GattServiceProviderAdvertisementStatus.StartedWithoutAllAdvertisementData)
            {
                Log.DBle("NFBD2_4InterfaceImpl StartServiceProviderAdvertisement StartedWithoutAllAdvertisementData true");

                if (this._gattHandShakePhase.is07BleAdv == true)
                {
                    this._gattHandShakePhase.CreateGattServer();
                }
            }
            else
            {
                Log.DBle("NFBD2_4InterfaceImpl StartServiceProviderAdvertisement false");
                this._gattHandShakePhase.CreateGattServer();
            }

        }

        public override void StopAdvertisement()
        {
            Log.DBle("NFBD2_4InterfaceImpl StopAdvertisement");
            this._gattHandShakePhase.StopGattAdvertisement();
        }

        public override void PhoneConnectRequestArgee(PhoneSearched phoneSearched)
        {
            Log.DBle("NFBD2_4InterfaceImpl PhoneConnectRequestArgee");
            this._gattHandShakePhase.PhoneConnectRequestAgree(phoneSearched);
        }

        public override void PhoneConnectRequestArgee(bool isAgree, string deviceId)
        {
            Log.DBle("NFBD2_4InterfaceImpl PhoneConnectRequestArgee");
            this._gattHandShakePhase.PhoneConnectRequestAgree(isAgree, deviceId);
        }

        public override void PhoneConnectRequestReject(PhoneSearched phoneSearched)
        {
            Log.DBle("NFBD2_4InterfaceImpl PhoneConnectRequestReject");
            this._gattHandShakePhase.PhoneConnectRequestReject(phoneSearched);
        }

        public override void SelectTargetPhone(PhoneSearched phone)
        {
            Log.DBle("NFBD2_4InterfaceImpl SelectTargetPhone");
            // Both target-selection methods end in CreateGattServer07: this one passes the phone's
            // deviceUuidInBytes, and the other passes raw address bytes.
            this._gattHandShakePhase.CreateGattServer07(phone.deviceUuidInBytes);
        }

        public override void SelectTargetPhoneAddress(byte[] bleAddressInBytes)
        {
            Log.DBle("NFBD2_4InterfaceImpl SelectTargetPhoneAddress");
            this._gattHandShakePhase.CreateGattServer07(bleAddressInBytes);
        }

        protected override void RegisterGattCallback()
        {
            Log.DBle("NFBD2_4InterfaceImpl RegisterGattCallback");
            _gattHandShakePhase.PhoneConnectRequest += GattHandShakePhase_PhoneConnectRequest;
            this._gattHandShakePhase.OnChar0x0002ReadRequest += GattHandShakePhase_OnChar0x0002ReadRequest;
            this._gattHandShakePhase.OnChar0x0002WriteRequest += GattHandShakePhase_OnChar0x0002WriteRequest;
            this._gattHandShakePhase.OnChar0x0003NotifySuccess += GattHandShakePhase_OnChar0x0003NotifySuccess;
        }

        public override BleAdvModel GetCurrentBleAdvProperty()
        {
            return this._gattHandShakePhase.GetCurrentBleAdvModel();
        }

        public override long? GetBleFirstDiscoveredTimeStamp(ulong macAddressInULong)
        {
            return this._bleScanPhase.GetBleFirstDiscoveredTimeStamp(macAddressInULong);
        }

        public override PhoneSearched GetBlePhoneSearched(string deviceUuidByString)
        {
            return this._gattHandShakePhase.GetBlePhoneSearched(deviceUuidByString);
        }

    }
}
