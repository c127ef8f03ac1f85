// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile (WinRT GATT server): no Bluetooth
// radio is here, so the service provider is created and advertises, but no client ever connects,
// reads, writes or subscribes. Called members only.
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    [Flags]
    public enum GattCharacteristicProperties : uint
    {
        None = 0, Broadcast = 1, Read = 2, WriteWithoutResponse = 4, Write = 8, Notify = 16, Indicate = 32,
    }

    public enum GattProtectionLevel
    {
        Plain = 0, AuthenticationRequired = 1, EncryptionRequired = 2, EncryptionAndAuthenticationRequired = 3,
    }

    public enum GattServiceProviderAdvertisementStatus
    {
        Created = 0, Stopped = 1, Started = 2, Aborted = 3, StartedWithoutAllAdvertisementData = 4,
    }

    public enum GattSessionStatus
    {
        Closed = 0, Active = 1,
    }

    public enum GattCommunicationStatus
    {
        Success = 0, Unreachable = 1, ProtocolError = 2, AccessDenied = 3,
    }

    public enum GattWriteOption
    {
        WriteWithResponse = 0, WriteWithoutResponse = 1,
    }

    public sealed class GattLocalCharacteristicParameters
    {
        public GattCharacteristicProperties CharacteristicProperties { get; set; }
        public GattProtectionLevel WriteProtectionLevel { get; set; }
        public GattProtectionLevel ReadProtectionLevel { get; set; }
        public string UserDescription { get; set; }
    }

    public sealed class GattServiceProviderAdvertisingParameters
    {
        public bool IsConnectable { get; set; }
        public bool IsDiscoverable { get; set; }
        public IBuffer ServiceData { get; set; }
    }

    public sealed class GattSession
    {
        private GattSession() { }

        public BluetoothDeviceId DeviceId { get; private set; }
        public GattSessionStatus SessionStatus { get; private set; }
    }

    public sealed class GattSubscribedClient
    {
        private GattSubscribedClient() { }

        public GattSession Session { get; private set; }
        public ushort MaxNotificationSize { get; private set; }
    }

    public sealed class GattClientNotificationResult
    {
        internal GattClientNotificationResult(GattSubscribedClient client, GattCommunicationStatus status)
        {
            SubscribedClient = client;
            Status = status;
        }

        public GattSubscribedClient SubscribedClient { get; }
        public GattCommunicationStatus Status { get; }
    }

    public sealed class GattReadRequest
    {
        private GattReadRequest() { }

        public uint Offset { get; private set; }
        public uint Length { get; private set; }

        public void RespondWithValue(IBuffer value) { }

        public void RespondWithProtocolError(byte protocolError) { }
    }

    public sealed class GattWriteRequest
    {
        private GattWriteRequest() { }

        public IBuffer Value { get; private set; }
        public uint Offset { get; private set; }
        public GattWriteOption Option { get; private set; }

        public void Respond() { }

        public void RespondWithProtocolError(byte protocolError) { }
    }

    public sealed class GattReadRequestedEventArgs
    {
        private GattReadRequestedEventArgs() { }

        public GattSession Session { get; private set; }

        public Deferral GetDeferral() => new Deferral(null);

        public IAsyncOperation<GattReadRequest> GetRequestAsync() => AsyncInfo.FromResult<GattReadRequest>(null);
    }

    public sealed class GattWriteRequestedEventArgs
    {
        private GattWriteRequestedEventArgs() { }

        public GattSession Session { get; private set; }

        public Deferral GetDeferral() => new Deferral(null);

        public IAsyncOperation<GattWriteRequest> GetRequestAsync() => AsyncInfo.FromResult<GattWriteRequest>(null);
    }

    public sealed class GattLocalCharacteristic
    {
        internal GattLocalCharacteristic(Guid uuid, GattLocalCharacteristicParameters parameters)
        {
            Uuid = uuid;
            CharacteristicProperties = parameters.CharacteristicProperties;
            ReadProtectionLevel = parameters.ReadProtectionLevel;
            WriteProtectionLevel = parameters.WriteProtectionLevel;
            UserDescription = parameters.UserDescription;
        }

        public Guid Uuid { get; }
        public GattCharacteristicProperties CharacteristicProperties { get; }
        public GattProtectionLevel ReadProtectionLevel { get; }
        public GattProtectionLevel WriteProtectionLevel { get; }
        public string UserDescription { get; }
        public IReadOnlyList<GattSubscribedClient> SubscribedClients { get; } = new List<GattSubscribedClient>();

        public event TypedEventHandler<GattLocalCharacteristic, GattReadRequestedEventArgs> ReadRequested;
        public event TypedEventHandler<GattLocalCharacteristic, GattWriteRequestedEventArgs> WriteRequested;
        public event TypedEventHandler<GattLocalCharacteristic, object> SubscribedClientsChanged;

        public IAsyncOperation<IReadOnlyList<GattClientNotificationResult>> NotifyValueAsync(IBuffer value)
            => AsyncInfo.FromResult<IReadOnlyList<GattClientNotificationResult>>(new List<GattClientNotificationResult>());

        public IAsyncOperation<GattClientNotificationResult> NotifyValueAsync(IBuffer value, GattSubscribedClient subscribedClient)
            => AsyncInfo.FromResult(new GattClientNotificationResult(subscribedClient, GattCommunicationStatus.Unreachable));
    }

    public sealed class GattLocalCharacteristicResult
    {
        internal GattLocalCharacteristicResult(GattLocalCharacteristic characteristic) { Characteristic = characteristic; }

        public GattLocalCharacteristic Characteristic { get; }
        public BluetoothError Error => BluetoothError.Success;
    }

    public sealed class GattLocalService
    {
        private readonly List<GattLocalCharacteristic> characteristics = new List<GattLocalCharacteristic>();

        internal GattLocalService(Guid uuid) { Uuid = uuid; }

        public Guid Uuid { get; }
        public IReadOnlyList<GattLocalCharacteristic> Characteristics => characteristics;

        public IAsyncOperation<GattLocalCharacteristicResult> CreateCharacteristicAsync(Guid characteristicUuid, GattLocalCharacteristicParameters parameters)
        {
            GattLocalCharacteristic characteristic = new GattLocalCharacteristic(characteristicUuid, parameters);
            characteristics.Add(characteristic);
            return AsyncInfo.FromResult(new GattLocalCharacteristicResult(characteristic));
        }
    }

    public sealed class GattServiceProviderAdvertisementStatusChangedEventArgs
    {
        internal GattServiceProviderAdvertisementStatusChangedEventArgs(GattServiceProviderAdvertisementStatus status) { Status = status; }

        public GattServiceProviderAdvertisementStatus Status { get; }
        public BluetoothError Error => BluetoothError.Success;
    }

    public sealed class GattServiceProviderResult
    {
        internal GattServiceProviderResult(GattServiceProvider serviceProvider) { ServiceProvider = serviceProvider; }

        public GattServiceProvider ServiceProvider { get; }
        public BluetoothError Error => BluetoothError.Success;
    }

    public sealed class GattServiceProvider
    {
        private readonly EventQueue events = new EventQueue();

        private GattServiceProvider(Guid serviceUuid) { Service = new GattLocalService(serviceUuid); }

        public GattLocalService Service { get; }
        public GattServiceProviderAdvertisementStatus AdvertisementStatus { get; private set; }

        public event TypedEventHandler<GattServiceProvider, GattServiceProviderAdvertisementStatusChangedEventArgs> AdvertisementStatusChanged;

        public static IAsyncOperation<GattServiceProviderResult> CreateAsync(Guid serviceUuid)
            => AsyncInfo.FromResult(new GattServiceProviderResult(new GattServiceProvider(serviceUuid)));

        public void StartAdvertising() => SetStatus(GattServiceProviderAdvertisementStatus.Started);

        public void StartAdvertising(GattServiceProviderAdvertisingParameters parameters) => SetStatus(GattServiceProviderAdvertisementStatus.Started);

        public void StopAdvertising()
        {
            if (AdvertisementStatus == GattServiceProviderAdvertisementStatus.Started)
            {
                SetStatus(GattServiceProviderAdvertisementStatus.Stopped);
            }
        }

        private void SetStatus(GattServiceProviderAdvertisementStatus status)
        {
            AdvertisementStatus = status;
            events.Post(() => AdvertisementStatusChanged?.Invoke(this, new GattServiceProviderAdvertisementStatusChangedEventArgs(status)));
        }
    }
}
