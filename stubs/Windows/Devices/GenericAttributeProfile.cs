// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile (WinRT GATT server): no Bluetooth
// radio is here. Called members only.
using System;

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

    public sealed class GattLocalCharacteristicParameters
    {
        public GattCharacteristicProperties CharacteristicProperties { get; set; }
        public GattProtectionLevel WriteProtectionLevel { get; set; }
        public GattProtectionLevel ReadProtectionLevel { get; set; }
        public string UserDescription { get; set; }
    }
}
