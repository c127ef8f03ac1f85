// Stand-in for Windows.Devices.Bluetooth: a PC without a Bluetooth radio, so there is no default
// adapter.
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public sealed class BluetoothAdapter
    {
        public ulong BluetoothAddress { get; private set; }

        public static IAsyncOperation<BluetoothAdapter> GetDefaultAsync() => AsyncInfo.FromResult<BluetoothAdapter>(null);
    }
}
