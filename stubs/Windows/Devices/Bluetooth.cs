// Stand-in for Windows.Devices.Bluetooth: a PC without a Bluetooth radio, so there is no default
// adapter.
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothError
    {
        Success = 0,
    }

    public sealed class BluetoothAdapter
    {
        public ulong BluetoothAddress { get; private set; }

        public static IAsyncOperation<BluetoothAdapter> GetDefaultAsync() => AsyncInfo.FromResult<BluetoothAdapter>(null);
    }

    public sealed class BluetoothDeviceId
    {
        private BluetoothDeviceId(string id) { Id = id; }

        public string Id { get; }
    }
}
