// Stand-in for Windows.Devices.Bluetooth.Advertisement (BLE advertisement watcher and data): no
// radio is here, so the watcher starts and stops but receives nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEAdvertisementType
    {
        ScanResponse = 4,
    }

    public enum BluetoothLEScanningMode
    {
        Active = 1,
    }

    public static class BluetoothLEAdvertisementDataTypes
    {
        public static byte ServiceData16BitUuids => 0x16;
    }

    public sealed class BluetoothLEAdvertisementDataSection
    {
        public byte DataType { get; set; }
        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEManufacturerData
    {
        public ushort CompanyId { get; set; }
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

    public sealed class BluetoothLEAdvertisementWatcher
    {
        public BluetoothLEScanningMode ScanningMode { get; set; }

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        public void Start() { }

        public void Stop() { }
    }
}
