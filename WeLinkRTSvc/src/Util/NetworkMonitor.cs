using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace WeLinkRTSvc.Util
{
    /// <summary>
    /// Raises OnInternetAvailable when the PC gets a route out: an interface that is up, is not
    /// loopback and has a default gateway. Checked at start and on every network change; raised
    /// once per change from unavailable to available.
    /// </summary>
    public class NetworkMonitor
    {
        public event Action OnInternetAvailable;

        private readonly object _lock = new object();
        private bool _available;
        private bool _monitoring;

        public void MonitorNetwork()
        {
            lock (_lock)
            {
                if (!_monitoring)
                {
                    _monitoring = true;
                    NetworkChange.NetworkAddressChanged += (s, e) => CheckInternet();
                    NetworkChange.NetworkAvailabilityChanged += (s, e) => CheckInternet();
                }
            }
            CheckInternet();
        }

        private void CheckInternet()
        {
            bool available = NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && n.GetIPProperties().GatewayAddresses.Any());
            bool appeared;
            lock (_lock)
            {
                appeared = available && !_available;
                _available = available;
            }
            LogUtil.Debug($"Internet available: {available}");
            if (appeared)
            {
                OnInternetAvailable?.Invoke();
            }
        }
    }
}
