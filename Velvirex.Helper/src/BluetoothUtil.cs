using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;

namespace Velvirex.Helper
{
    public static class BluetoothUtil
    {
        /// <summary>The address of the default Bluetooth adapter, 0 when the PC has none.</summary>
        public static async Task<ulong> GetBluetoothAddressAsync()
        {
            BluetoothAdapter adapter = await BluetoothAdapter.GetDefaultAsync();
            return adapter == null ? 0 : adapter.BluetoothAddress;
        }

        /// <summary>The 48-bit address as six bytes, most significant first (MAC order).</summary>
        public static byte[] ConvertToBluetoothAddressBytes(ulong address)
        {
            byte[] bytes = new byte[6];
            for (int i = 5; i >= 0; i--, address >>= 8)
            {
                bytes[i] = (byte)address;
            }
            return bytes;
        }

        /// <summary>The cast window's name for ConvertToBluetoothAddressBytes.</summary>
        public static byte[] GetBluetoothAddressInByte(ulong address)
        {
            return ConvertToBluetoothAddressBytes(address);
        }
    }
}
