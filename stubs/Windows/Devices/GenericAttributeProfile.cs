// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile (WinRT GATT server): no Bluetooth
// radio is here; the service provider is created with Success and its advertising reports Started,
// so the callers go on, but nobody hears it and no client ever connects, reads, writes or
// subscribes. Called members only.
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    [Flags]
    public enum GattCharacteristicProperties : uint
    {
        Read = 2, WriteWithoutResponse = 4, Write = 8, Notify = 16,
    }

    public enum GattProtectionLevel
    {
        Plain = 0,
    }

    public enum GattServiceProviderAdvertisementStatus
    {
        Stopped = 1, Started = 2, StartedWithoutAllAdvertisementData = 4,
    }

    public enum GattSessionStatus
    {
    }

    public enum GattWriteOption
    {
        WriteWithResponse = 0,
    }

    public sealed class GattLocalCharacteristicParameters
    {
        public GattCharacteristicProperties CharacteristicProperties { get; set; }
        public GattProtectionLevel WriteProtectionLevel { get; set; }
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
    }

    public sealed class GattClientNotificationResult
    {
    }

    public sealed class GattReadRequest
    {
        private GattReadRequest() { }

        public void RespondWithValue(IBuffer value) { }
    }

    public sealed class GattWriteRequest
    {
        private GattWriteRequest() { }

        public IBuffer Value { get; private set; }
        public GattWriteOption Option { get; private set; }

        public void Respond() { }
    }

    public sealed class GattReadRequestedEventArgs
    {
        private GattReadRequestedEventArgs() { }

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
            WriteProtectionLevel = parameters.WriteProtectionLevel;
        }

        public GattProtectionLevel WriteProtectionLevel { get; }
        public IReadOnlyList<GattSubscribedClient> SubscribedClients { get; } = new List<GattSubscribedClient>();

        public event TypedEventHandler<GattLocalCharacteristic, GattReadRequestedEventArgs> ReadRequested;
        public event TypedEventHandler<GattLocalCharacteristic, GattWriteRequestedEventArgs> WriteRequested;
        public event TypedEventHandler<GattLocalCharacteristic, object> SubscribedClientsChanged;

        public IAsyncOperation<GattClientNotificationResult> NotifyValueAsync(IBuffer value, GattSubscribedClient subscribedClient)
            => AsyncInfo.FromResult(new GattClientNotificationResult());
    }

    public sealed class GattLocalCharacteristicResult
    {
        internal GattLocalCharacteristicResult(GattLocalCharacteristic characteristic) { Characteristic = characteristic; }

        public GattLocalCharacteristic Characteristic { get; }
    }

    public sealed class GattLocalService
    {
        internal GattLocalService(Guid uuid) { }

        public IAsyncOperation<GattLocalCharacteristicResult> CreateCharacteristicAsync(Guid characteristicUuid, GattLocalCharacteristicParameters parameters)
        {
            GattLocalCharacteristic characteristic = new GattLocalCharacteristic(characteristicUuid, parameters);
            return AsyncInfo.FromResult(new GattLocalCharacteristicResult(characteristic));
        }
    }

    public sealed class GattServiceProviderAdvertisementStatusChangedEventArgs
    {
        internal GattServiceProviderAdvertisementStatusChangedEventArgs(GattServiceProviderAdvertisementStatus status) { Status = status; }

        public GattServiceProviderAdvertisementStatus Status { get; }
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
