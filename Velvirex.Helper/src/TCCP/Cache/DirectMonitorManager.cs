using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Velvirex.Helper.TCCP.Cache
{
    /// <summary>
    /// Watches USB tethering: a phone sharing its network over USB shows up as a Remote NDIS
    /// adapter. Each network address change re-checks whether such an adapter is up.
    /// </summary>
    public class DirectMonitorManager
    {
        private static readonly Lazy<DirectMonitorManager> instance = new Lazy<DirectMonitorManager>(() => new DirectMonitorManager());
        public static DirectMonitorManager Instance => instance.Value;

        /// <summary>Raised with true when USB tethering comes up, false when it goes.</summary>
        public event Action<bool> UsbShareChangedAction;

        public bool IsUsbOpen { get; private set; }

        private DirectMonitorManager()
        {
            IsUsbOpen = GetUsbAdapter() != null;
            NetworkChange.NetworkAddressChanged += (sender, args) => CheckUsbShare();
        }

        private void CheckUsbShare()
        {
            bool isOpen = GetUsbAdapter() != null;
            if (isOpen == IsUsbOpen)
            {
                return;
            }
            IsUsbOpen = isOpen;
            Log.D("DirectMonitorManager USB share {0}", isOpen);
            UsbShareChangedAction?.Invoke(isOpen);
        }

        /// <summary>
        /// The phone's address on the USB link (the tether adapter's IPv4 gateway); false and ""
        /// when there is no tether or it has no gateway yet.
        /// </summary>
        public Tuple<bool, string> GetUSBLocalIp()
        {
            NetworkInterface adapter = GetUsbAdapter();
            string ip = adapter?.GetIPProperties().GatewayAddresses
                .Select(gateway => gateway.Address)
                .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork)?.ToString();
            return new Tuple<bool, string>(!string.IsNullOrEmpty(ip), ip ?? "");
        }

        private static NetworkInterface GetUsbAdapter()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(ni => ni.Description.Contains("Remote NDIS") && ni.OperationalStatus == OperationalStatus.Up);
        }
    }
}
