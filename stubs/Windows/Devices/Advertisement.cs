// Stand-in for Windows.Devices.Bluetooth.Advertisement (BLE advertisement watcher and publisher):
// no radio is here, so the watcher starts and stops but receives nothing, and the publisher reports
// its status changes but nobody hears it.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEAdvertisementType
    {
        ConnectableUndirected = 0, ConnectableDirected = 1, ScannableUndirected = 2, NonConnectableUndirected = 3, ScanResponse = 4,
    }

    public enum BluetoothLEScanningMode
    {
        Passive = 0, Active = 1,
    }

    public enum BluetoothLEAdvertisementWatcherStatus
    {
        Created = 0, Started = 1, Stopping = 2, Stopped = 3, Aborted = 4,
    }

    public enum BluetoothLEAdvertisementPublisherStatus
    {
        Created = 0, Waiting = 1, Started = 2, Stopping = 3, Stopped = 4, Aborted = 5,
    }

    public static class BluetoothLEAdvertisementDataTypes
    {
        public static byte ServiceData16BitUuids => 0x16;
        public static byte ManufacturerSpecificData => 0xFF;
    }

    public sealed class BluetoothLEAdvertisementDataSection
    {
        public BluetoothLEAdvertisementDataSection() { }

        public BluetoothLEAdvertisementDataSection(byte dataType, IBuffer data) { DataType = dataType; Data = data; }

        public byte DataType { get; set; }
        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEManufacturerData
    {
        public BluetoothLEManufacturerData() { }

        public BluetoothLEManufacturerData(ushort companyId, IBuffer data) { CompanyId = companyId; Data = data; }

        public ushort CompanyId { get; set; }
        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEAdvertisement
    {
        public string LocalName { get; set; }
        public IList<BluetoothLEManufacturerData> ManufacturerData { get; } = new List<BluetoothLEManufacturerData>();
        public IList<BluetoothLEAdvertisementDataSection> DataSections { get; } = new List<BluetoothLEAdvertisementDataSection>();

        public IReadOnlyList<BluetoothLEAdvertisementDataSection> GetSectionsByType(byte type)
            => DataSections.Where(section => section.DataType == type).ToList();
    }

    public sealed class BluetoothLEAdvertisementReceivedEventArgs
    {
        private BluetoothLEAdvertisementReceivedEventArgs() { }

        public BluetoothLEAdvertisement Advertisement { get; private set; }
        public BluetoothLEAdvertisementType AdvertisementType { get; private set; }
        public ulong BluetoothAddress { get; private set; }
        public short RawSignalStrengthInDBm { get; private set; }
    }

    public sealed class BluetoothLEAdvertisementWatcherStoppedEventArgs
    {
        internal BluetoothLEAdvertisementWatcherStoppedEventArgs(BluetoothError error) { Error = error; }

        public BluetoothError Error { get; }
    }

    public sealed class BluetoothLEAdvertisementWatcher
    {
        private readonly EventQueue events = new EventQueue();

        public BluetoothLEAdvertisementWatcherStatus Status { get; private set; }
        public BluetoothLEScanningMode ScanningMode { get; set; }

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;
        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementWatcherStoppedEventArgs> Stopped;

        public void Start() => Status = BluetoothLEAdvertisementWatcherStatus.Started;

        public void Stop()
        {
            if (Status != BluetoothLEAdvertisementWatcherStatus.Started)
            {
                return;
            }
            Status = BluetoothLEAdvertisementWatcherStatus.Stopped;
            events.Post(() => Stopped?.Invoke(this, new BluetoothLEAdvertisementWatcherStoppedEventArgs(BluetoothError.Success)));
        }
    }

    public sealed class BluetoothLEAdvertisementPublisherStatusChangedEventArgs
    {
        internal BluetoothLEAdvertisementPublisherStatusChangedEventArgs(BluetoothLEAdvertisementPublisherStatus status) { Status = status; }

        public BluetoothLEAdvertisementPublisherStatus Status { get; }
        public BluetoothError Error => BluetoothError.Success;
    }

    public sealed class BluetoothLEAdvertisementPublisher
    {
        private readonly EventQueue events = new EventQueue();

        public BluetoothLEAdvertisementPublisher() : this(new BluetoothLEAdvertisement()) { }

        public BluetoothLEAdvertisementPublisher(BluetoothLEAdvertisement advertisement) { Advertisement = advertisement; }

        public BluetoothLEAdvertisement Advertisement { get; }
        public BluetoothLEAdvertisementPublisherStatus Status { get; private set; }

        public event TypedEventHandler<BluetoothLEAdvertisementPublisher, BluetoothLEAdvertisementPublisherStatusChangedEventArgs> StatusChanged;

        public void Start() => SetStatus(BluetoothLEAdvertisementPublisherStatus.Started);

        public void Stop()
        {
            if (Status == BluetoothLEAdvertisementPublisherStatus.Started)
            {
                SetStatus(BluetoothLEAdvertisementPublisherStatus.Stopped);
            }
        }

        private void SetStatus(BluetoothLEAdvertisementPublisherStatus status)
        {
            Status = status;
            events.Post(() => StatusChanged?.Invoke(this, new BluetoothLEAdvertisementPublisherStatusChangedEventArgs(status)));
        }
    }
}
