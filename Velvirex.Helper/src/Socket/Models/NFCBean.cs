/*
 * Builds a record of this PC's connection details when constructed: the machine UUID from WMI, a
 * Wi-Fi Direct MAC address, the SSID held by the shared SupplyProperties singleton, a constant
 * access-point password and the Bluetooth MAC, with channel set to 0. The constructor blocks on
 * the two asynchronous lookups, so creating an instance waits for the Wi-Fi adapter scan,
 * including its retry pauses, and for the Bluetooth query. The Wi-Fi Direct lookup first looks for
 * an interface holding the IPv4 address 192.168.137.1. If none is found, it derives an address
 * from the MAC of the interface that belongs to a Wi-Fi adapter. The two MACs use different
 * separators: colons for Wi-Fi Direct and hyphens for Bluetooth.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

using Windows.Devices.WiFi;
using Windows.Networking;
using Windows.Networking.Proximity;
using Windows.Storage.Streams;



namespace Velvirex.Helper.Socket.Models
{
    public class NFCBean
    {
        public string pcUUID;

        public string goSSID;

        public string goPWD;

        public int goChannel;

        public int Type { get; set; }

        /// <summary>
        /// Both MAC initializers are replaced in the constructor before an instance is returned.
        /// </summary>
        public string btMac = "00:11:22:33:44:55";

        public string p2PMac = "02:00:00:00:00:00";
        public NFCBean()
        {
            pcUUID = GetPcUUID();
            p2PMac = GetWiFiDirectMacAddress().GetAwaiter().GetResult();
            goSSID = TCCP.Models.SupplyProperties.Instance.pcConnectStatus.ssid;
            goPWD = Velvirex.Dictionary.Constant.WifiP2PConstant.AP_PWD;

            btMac = BtMac().GetAwaiter().GetResult();
            goChannel = 0;
        }
        /// <summary>
        /// 检查网络下的适配器的配置属性
        /// </summary>
        public static async Task<string> GetWiFiDirectMacAddress()
        {
            // Returned as is when neither search matches, and compared at the fallback check below
            // to decide whether that search runs.
            string wfdMacAddress = "02:00:00:00:00:00";

            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // 获取适配器并根据描述和 adapter.Id 确定 WFD 虚拟适配器
            var adapters = await WiFiAdapter.FindAllAdaptersAsync();
            // 适配器的 IP 地址
            string ipAddress = "";

            // The inner scan covers every interface regardless of the current adapter, so a match
            // needs only one Wi-Fi adapter to exist; with none, both searches find nothing.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                // 遍历所有的 WiFi 适配器
                foreach (WiFiAdapter adapter in adapters)
                {
                    Log.DP2p("NFBDInterface ADAPTER ID {0}", adapter.NetworkAdapter.NetworkAdapterId.ToString());
                    var adapterId = adapter.NetworkAdapter.NetworkAdapterId.ToString().ToUpper();
                    for (int i = 0; i < networkInterfaces.Length; i++)
                    {
                        NetworkInterface networkInterface = networkInterfaces[i];
                        foreach (var ip in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                // 获取 IPv4 地址 文本
                                ipAddress = ip.Address.ToString();
                            }
                            // A match returns at once, skipping any remaining passes and the
                            // fallback search.
                            if (ipAddress != null && ipAddress.Equals("192.168.137.1"))
                            {
                                // 192.168.137.1 wifi direct p2p 网卡的地址
                                var adapterMacBytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
                                byte[] macBytes = new byte[6];
                                // 保证是 6 位
                                Array.Copy(adapterMacBytes, 0, macBytes, 0, 6);
                                wfdMacAddress = ByteUtil.ConvertByteArrayToStringInHex(macBytes, ":", true);
                                return wfdMacAddress;
                            }
                        }
                    }
                }
                await Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(200);
                });
            }
            if (wfdMacAddress.Equals("02:00:00:00:00:00"))
            {
                foreach (WiFiAdapter wFiAdapter in adapters)
                {
                    Log.DP2p("NFBDInterface ADAPTER ID {0}", wFiAdapter.NetworkAdapter.NetworkAdapterId.ToString());
                    string adapterId = wFiAdapter.NetworkAdapter.NetworkAdapterId.ToString().ToUpper();
                    for (int i = 0; i < networkInterfaces.Length; i++)
                    {
                        var networkInterface = networkInterfaces[i];

                        // Uppercasing both sides makes the id match case-insensitive, and Contains
                        // lets the interface id carry extra characters around the adapter GUID.
                        if (networkInterface.Id.ToUpper().Contains(adapterId))
                        {
                            var adapterMacBytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
                            var macBytes = new byte[6];
                            Array.Copy(adapterMacBytes, 0, macBytes, 0, 6);
                            // Setting bit 0x02 of the first byte marks the address as locally
                            // administered; e.g. a first byte of 0x3C becomes 0x3E, and a byte
                            // that already has the bit stays unchanged.
                            macBytes[0] = (byte)(adapterMacBytes[0] | 0x02);
                            wfdMacAddress = ByteUtil.ConvertByteArrayToStringInHex(macBytes, ":", true);
                            // Leaves only the interface loop, so when several adapters match, the
                            // address from the last matching one is kept.
                            break;
                        }
                    }
                }
            }
            return wfdMacAddress;
        }

        /// <summary>
        /// 获取蓝牙Mac地址
        /// </summary>
        /// <returns></returns>
        public async Task<string> BtMac()
        {
            // Formats with hyphens, unlike the colon-separated Wi-Fi Direct address.
            return ByteUtil.ConvertByteArrayToStringInHex(BluetoothUtil.ConvertToBluetoothAddressBytes(await BluetoothUtil.GetBluetoothAddressAsync()), "-", true);
        }
        /// <summary>
        /// 获取pc uuid
        /// </summary>
        public string GetPcUUID()
        {
            // Stays null when the query returns no rows.
            string uuid = null;

            // 使用 ManagementObjectSearcher 来查询系统信息
            using (var searcher = new ManagementObjectSearcher(new SelectQuery("select * from Win32_ComputerSystemProduct")))
            {
                // When several rows come back, the UUID from the last row is kept.
                foreach (ManagementBaseObject obj in searcher.Get())
                {
                    using (obj)
                    {
                        // 获取 UUID
                        uuid = obj["UUID"].ToString();
                    }
                }
            }
            return uuid;
        }
    }
}
