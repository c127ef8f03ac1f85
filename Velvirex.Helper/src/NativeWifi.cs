using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Velvirex.Helper
{
    /// <summary>The PC's Wi-Fi as the native Wi-Fi API (wlanapi.dll) and the network adapters report it.</summary>
    public static class NativeWifi
    {
        private const uint WLAN_CLIENT_VERSION = 2;
        private const int WLAN_INTERFACE_STATE_CONNECTED = 1;
        private const int WLAN_INTF_OPCODE_CHANNEL_NUMBER = 8;
        // WLAN_INTERFACE_INFO: GUID, WCHAR[256] description, WLAN_INTERFACE_STATE.
        private const int WLAN_INTERFACE_INFO_SIZE = 16 + 512 + 4;

        /// <summary>
        /// Whether a Wi-Fi Direct network is already hosted on this PC (another group owner or the
        /// mobile hotspot): a Wi-Fi Direct virtual adapter is up.
        /// </summary>
        public static bool IsWiFiDirectHostedNetwork()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Any(ni => ni.Description.Contains("Wi-Fi Direct Virtual Adapter") && ni.OperationalStatus == OperationalStatus.Up);
        }

        /// <summary>The channels of the Wi-Fi networks the PC is connected to; none without Wi-Fi.</summary>
        public static IEnumerable<int> GetCurrentNetworkChannel()
        {
            List<int> channels = new List<int>();
            IntPtr client = IntPtr.Zero;
            IntPtr list = IntPtr.Zero;
            try
            {
                if (WlanOpenHandle(WLAN_CLIENT_VERSION, IntPtr.Zero, out uint _, out client) != 0
                    || WlanEnumInterfaces(client, IntPtr.Zero, out list) != 0)
                {
                    return channels;
                }
                int count = Marshal.ReadInt32(list);
                for (int i = 0; i < count; i++)
                {
                    IntPtr info = IntPtr.Add(list, 8 + i * WLAN_INTERFACE_INFO_SIZE);
                    if (Marshal.ReadInt32(info, 16 + 512) != WLAN_INTERFACE_STATE_CONNECTED)
                    {
                        continue;
                    }
                    byte[] guid = new byte[16];
                    Marshal.Copy(info, guid, 0, 16);
                    Guid interfaceGuid = new Guid(guid);
                    if (WlanQueryInterface(client, ref interfaceGuid, WLAN_INTF_OPCODE_CHANNEL_NUMBER, IntPtr.Zero, out int _, out IntPtr data, IntPtr.Zero) == 0)
                    {
                        channels.Add(Marshal.ReadInt32(data));
                        WlanFreeMemory(data);
                    }
                }
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Log.EP2p("NativeWifi no native Wi-Fi API: {0}", e.Message);
            }
            finally
            {
                if (list != IntPtr.Zero)
                {
                    WlanFreeMemory(list);
                }
                if (client != IntPtr.Zero)
                {
                    WlanCloseHandle(client, IntPtr.Zero);
                }
            }
            return channels;
        }

        [DllImport("wlanapi.dll")]
        private static extern int WlanOpenHandle(uint clientVersion, IntPtr reserved, out uint negotiatedVersion, out IntPtr clientHandle);

        [DllImport("wlanapi.dll")]
        private static extern int WlanCloseHandle(IntPtr clientHandle, IntPtr reserved);

        [DllImport("wlanapi.dll")]
        private static extern int WlanEnumInterfaces(IntPtr clientHandle, IntPtr reserved, out IntPtr interfaceList);

        [DllImport("wlanapi.dll")]
        private static extern int WlanQueryInterface(IntPtr clientHandle, ref Guid interfaceGuid, int opCode, IntPtr reserved, out int dataSize, out IntPtr data, IntPtr opcodeValueType);

        [DllImport("wlanapi.dll")]
        private static extern void WlanFreeMemory(IntPtr memory);
    }
}
