using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary.Constant;
using Velvirex.Dictionary.Entity;
using Velvirex.Dictionary.NFBD;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Velvirex.ConnectCore.BLE
{
    /// <summary>
    /// The PC's side of the BLE handshake: a GATT service 0xFD35 with characteristics 0x0002 and
    /// 0x0003, advertised with the PC's Bluetooth address as service data (0xAD record), or, after
    /// the user picked a phone, with type 0x07 and that phone's address (0xFF record).
    /// 0x0002: a read asks for the Wi-Fi Direct details (answered by NFBDInterface), a write is the
    /// phone's answer to the PC's request (1 = accepted). 0x0003: a write is a phone's connect
    /// request (JSON GattChar0003Request), a read the PC's state (0x10 free, 0xF0 busy), and the
    /// phone subscribes to it to be told the user's answer: the Wi-Fi Direct details, or 0xFF.
    /// </summary>
    internal class NFBD2_4GattHandShakePhase
    {
        private static readonly Guid SERVICE_UUID = BluetoothUuid(BLEConstant.SERVICE_UUID_CALRILIX);
        private static readonly Guid CHAR_UUID_0002 = BluetoothUuid(BLEConstant.MELDARIA_CHAR_UUID_0002);
        private static readonly Guid CHAR_UUID_0003 = BluetoothUuid(BLEConstant.MELDARIA_CHAR_UUID_0003);
        private const byte STATE_FREE = 0x10;
        private const byte STATE_BUSY = 0xF0;
        private const byte REJECT = 0xFF;

        public delegate void PhoneConnectRequestEvent(PhoneSearched phone);
        public event PhoneConnectRequestEvent PhoneConnectRequest;
        public event Action<GattReadRequest, Deferral> OnChar0x0002ReadRequest;
        public event Action<bool> OnChar0x0002WriteRequest;
        public event Action<GattLocalCharacteristic, GattSubscribedClient> OnChar0x0003NotifySuccess;

        /// <summary>The advertisement targets one phone (type 0x07).</summary>
        public bool is07BleAdv { get; private set; }

        private readonly SemaphoreSlim serverLock = new SemaphoreSlim(1, 1);
        private GattServiceProvider _serviceProvider;
        private GattServiceProviderAdvertisingParameters _advertisingParameters;
        private GattLocalCharacteristic _characteristic0003;
        /// <summary>Phones that wrote a connect request, by their MAC ("AA:BB:…", upper case).</summary>
        private readonly ConcurrentDictionary<string, PhoneSearched> _requestedPhones = new ConcurrentDictionary<string, PhoneSearched>();
        /// <summary>Phones agreed to before they subscribed to 0x0003, by deviceId.</summary>
        private readonly ConcurrentDictionary<string, bool> _agreedPhones = new ConcurrentDictionary<string, bool>();

        public async void CreateGattServer()
        {
            await CreateServer(null);
        }

        public async void CreateGattServer07(byte[] targetAddress)
        {
            await CreateServer(targetAddress);
        }

        public void StartStopedAdv()
        {
            if (_serviceProvider != null && _serviceProvider.AdvertisementStatus != GattServiceProviderAdvertisementStatus.Started)
            {
                Log.DBle("NFBD2_4GattHandShakePhase StartStopedAdv");
                _serviceProvider.StartAdvertising(_advertisingParameters);
            }
        }

        public void StopGattAdvertisement()
        {
            Log.DBle("NFBD2_4GattHandShakePhase StopGattAdvertisement");
            _serviceProvider?.StopAdvertising();
        }

        public GattServiceProviderAdvertisementStatus GetGattServiceProviderAdvertisementStatus()
        {
            return _serviceProvider?.AdvertisementStatus ?? GattServiceProviderAdvertisementStatus.Stopped;
        }

        public BleAdvModel GetCurrentBleAdvModel()
        {
            return new BleAdvModel { blePCAdvGuid = SERVICE_UUID, gattServiceProviderAdvertisementStatus = GetGattServiceProviderAdvertisementStatus() };
        }

        public PhoneSearched GetBlePhoneSearched(string deviceUuidByString)
        {
            _requestedPhones.TryGetValue(deviceUuidByString ?? "", out PhoneSearched phone);
            return phone;
        }

        /// <summary>The user accepted the phone: its 0x0003 subscriber gets the Wi-Fi Direct details.</summary>
        public void PhoneConnectRequestAgree(PhoneSearched phone)
        {
            GattSubscribedClient client = FindSubscriber(phone.deviceId);
            if (client == null)
            {
                Log.DBle("NFBD2_4GattHandShakePhase agree before subscription, deviceId:{0}", phone.deviceId);
                _agreedPhones[phone.deviceId ?? ""] = true;
                return;
            }
            OnChar0x0003NotifySuccess?.Invoke(_characteristic0003, client);
        }

        public void PhoneConnectRequestAgree(bool isAgree, string deviceId)
        {
            PhoneSearched phone = _requestedPhones.Values.FirstOrDefault(p => p.deviceId == deviceId);
            if (phone == null)
            {
                Log.EBle("NFBD2_4GattHandShakePhase no request from deviceId:{0}", deviceId);
                return;
            }
            if (isAgree)
            {
                PhoneConnectRequestAgree(phone);
            }
            else
            {
                PhoneConnectRequestReject(phone);
            }
        }

        /// <summary>The user refused the phone: its 0x0003 subscriber gets 0xFF.</summary>
        public async void PhoneConnectRequestReject(PhoneSearched phone)
        {
            _agreedPhones.TryRemove(phone.deviceId ?? "", out bool _);
            GattSubscribedClient client = FindSubscriber(phone.deviceId);
            if (client == null)
            {
                return;
            }
            try
            {
                DataWriter writer = new DataWriter();
                writer.WriteByte(REJECT);
                await _characteristic0003.NotifyValueAsync(writer.DetachBuffer(), client);
            }
            catch (Exception ex)
            {
                Log.EBle("NFBD2_4GattHandShakePhase reject notify error: {0}", ex.Message);
            }
        }

        private async Task CreateServer(byte[] targetAddress)
        {
            await serverLock.WaitAsync();
            try
            {
                Log.DBle("NFBD2_4GattHandShakePhase CreateGattServer is07:{0}", targetAddress != null);
                if (_serviceProvider != null)
                {
                    _serviceProvider.StopAdvertising();
                    _serviceProvider = null;
                }
                GattServiceProviderResult result = await GattServiceProvider.CreateAsync(SERVICE_UUID);
                if (result.ServiceProvider == null)
                {
                    Log.EBle("NFBD2_4GattHandShakePhase create service provider error: {0}", result.Error);
                    return;
                }
                GattServiceProvider provider = result.ServiceProvider;

                GattLocalCharacteristic characteristic0002 = (await provider.Service.CreateCharacteristicAsync(CHAR_UUID_0002, BLEConstant.MELDARIA_CHAR_DESCRIPTION_0002)).Characteristic;
                characteristic0002.ReadRequested += Characteristic0002_ReadRequested;
                characteristic0002.WriteRequested += Characteristic0002_WriteRequested;

                GattLocalCharacteristic characteristic0003 = (await provider.Service.CreateCharacteristicAsync(CHAR_UUID_0003, BLEConstant.MELDARIA_CHAR_DESCRIPTION_0003)).Characteristic;
                characteristic0003.ReadRequested += Characteristic0003_ReadRequested;
                characteristic0003.WriteRequested += Characteristic0003_WriteRequested;
                characteristic0003.SubscribedClientsChanged += Characteristic0003_SubscribedClientsChanged;
                _characteristic0003 = characteristic0003;
                NFBDHelper.Instance.getGattLocalCharacteristic = characteristic0003;

                provider.AdvertisementStatusChanged += (sender, args) => Log.DBle("NFBD2_4GattHandShakePhase advertisement status: {0}", args.Status);

                byte[] pcAddress = BluetoothUtil.ConvertToBluetoothAddressBytes(await BluetoothUtil.GetBluetoothAddressAsync());
                DataWriter serviceData = new DataWriter();
                serviceData.WriteByte(targetAddress == null ? BLEConstant.MELDARIA_AD_TYPE_00 : BLEConstant.MELDARIA_AD_TYPE_07);
                serviceData.WriteByte(0xAD);
                serviceData.WriteByte((byte)pcAddress.Length);
                serviceData.WriteBytes(pcAddress);
                if (targetAddress != null)
                {
                    serviceData.WriteByte(0xFF);
                    serviceData.WriteByte((byte)targetAddress.Length);
                    serviceData.WriteBytes(targetAddress);
                }
                _advertisingParameters = new GattServiceProviderAdvertisingParameters
                {
                    IsConnectable = true,
                    IsDiscoverable = true,
                    ServiceData = serviceData.DetachBuffer()
                };
                _serviceProvider = provider;
                is07BleAdv = targetAddress != null;
                provider.StartAdvertising(_advertisingParameters);
            }
            catch (Exception ex)
            {
                Log.EBle("NFBD2_4GattHandShakePhase CreateGattServer error: {0}", ex.Message);
            }
            finally
            {
                serverLock.Release();
            }
        }

        private async void Characteristic0002_ReadRequested(GattLocalCharacteristic sender, GattReadRequestedEventArgs args)
        {
            Log.DBle("NFBD2_4GattHandShakePhase 0002 read");
            // The deferral stays open until NFBDInterface answers (Write0002 or the 240 reject).
            Deferral deferral = args.GetDeferral();
            GattReadRequest request = await args.GetRequestAsync();
            if (request == null)
            {
                deferral.Complete();
                return;
            }
            OnChar0x0002ReadRequest?.Invoke(request, deferral);
        }

        private async void Characteristic0002_WriteRequested(GattLocalCharacteristic sender, GattWriteRequestedEventArgs args)
        {
            using (Deferral deferral = args.GetDeferral())
            {
                byte[] value = await ReadWriteRequest(args);
                deferral.Complete();
                if (value == null)
                {
                    return;
                }
                bool isPhoneAccept = value.Length > 0 && value[0] == (byte)TCCPConstant.CONNECT_CHECK.ACCEPT;
                Log.DBle("NFBD2_4GattHandShakePhase 0002 write, accept:{0}", isPhoneAccept);
                OnChar0x0002WriteRequest?.Invoke(isPhoneAccept);
            }
        }

        private async void Characteristic0003_ReadRequested(GattLocalCharacteristic sender, GattReadRequestedEventArgs args)
        {
            using (Deferral deferral = args.GetDeferral())
            {
                GattReadRequest request = await args.GetRequestAsync();
                DataWriter writer = new DataWriter();
                writer.WriteByte(SupplyProperties.Instance.pcConnectStatus.isPCBusy ? STATE_BUSY : STATE_FREE);
                request?.RespondWithValue(writer.DetachBuffer());
                deferral.Complete();
            }
        }

        private async void Characteristic0003_WriteRequested(GattLocalCharacteristic sender, GattWriteRequestedEventArgs args)
        {
            string deviceId = args.Session?.DeviceId?.Id ?? "";
            PhoneSearched phone;
            using (Deferral deferral = args.GetDeferral())
            {
                byte[] value = await ReadWriteRequest(args);
                deferral.Complete();
                if (value == null || value.Length <= 1)
                {
                    return;
                }
                phone = ParseConnectRequest(ByteUtil.Bytes2String(value), deviceId);
            }
            if (phone == null)
            {
                return;
            }
            _requestedPhones[phone.deviceUuidByString] = phone;
            Log.DBle("NFBD2_4GattHandShakePhase 0003 connect request from {0} {1}", phone.deviceName, phone.deviceUuidByString);
            PhoneConnectRequest?.Invoke(phone);
        }

        private void Characteristic0003_SubscribedClientsChanged(GattLocalCharacteristic sender, object args)
        {
            Log.DBle("NFBD2_4GattHandShakePhase 0003 subscribers: {0}", sender.SubscribedClients.Count);
            foreach (GattSubscribedClient client in sender.SubscribedClients)
            {
                string deviceId = client.Session?.DeviceId?.Id ?? "";
                if (_agreedPhones.TryRemove(deviceId, out bool _))
                {
                    OnChar0x0003NotifySuccess?.Invoke(sender, client);
                }
            }
        }

        private GattSubscribedClient FindSubscriber(string deviceId)
        {
            return _characteristic0003?.SubscribedClients.FirstOrDefault(client => client.Session?.DeviceId?.Id == deviceId);
        }

        /// <summary>The written bytes, answered when the write wants a response; null when there is no request.</summary>
        private static async Task<byte[]> ReadWriteRequest(GattWriteRequestedEventArgs args)
        {
            GattWriteRequest request = await args.GetRequestAsync();
            if (request == null)
            {
                return null;
            }
            byte[] value = ByteUtil.ConvertIBuffer2ByteArray(request.Value);
            if (request.Option == GattWriteOption.WriteWithResponse)
            {
                request.Respond();
            }
            return value;
        }

        /// <summary>The phone behind a GattChar0003Request; null when the JSON or its MAC does not parse.</summary>
        private static PhoneSearched ParseConnectRequest(string json, string deviceId)
        {
            try
            {
                GattChar0003Request request = JsonUtil.Deserialize<GattChar0003Request>(json);
                if (request == null || string.IsNullOrWhiteSpace(request.DeviceMac))
                {
                    return null;
                }
                byte[] mac = request.DeviceMac.Split(':').Select(part => Convert.ToByte(part, 16)).ToArray();
                if (mac.Length != 6)
                {
                    return null;
                }
                string encrypt = NFBDUtil.DecryptAES(request.Encrypt ?? "", "<AES_SECRET_KEY>");
                PhoneSearched phone = new PhoneSearched(request.DeviceName, mac.Bytes6ToULong(),
                    request.ProductSubType == 0x12 ? SupplyProperties.PCConnectDeviceType.Tablet : SupplyProperties.PCConnectDeviceType.Phone);
                phone.deviceUuidByString = request.DeviceMac.ToUpper();
                phone.deviceId = deviceId;
                phone.connectType = request.ConnectType;
                phone.version = request.Version ?? "";
                phone.encrypt = string.IsNullOrEmpty(encrypt) ? null : JsonUtil.Deserialize<EncryptData>(encrypt);
                return phone;
            }
            catch (Exception ex)
            {
                Log.EBle("NFBD2_4GattHandShakePhase 0003 request parse error: {0}", ex.Message);
                return null;
            }
        }

        /// <summary>A 16-bit UUID on the Bluetooth base UUID (0000xxxx-0000-1000-8000-00805F9B34FB).</summary>
        private static Guid BluetoothUuid(ushort shortUuid)
        {
            return new Guid(shortUuid, 0x0000, 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB);
        }
    }
}
