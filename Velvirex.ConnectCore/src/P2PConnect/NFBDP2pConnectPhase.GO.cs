using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Windows.Devices.WiFiDirect;

namespace Velvirex.ConnectCore.P2PConnect
{
    partial class NFBDP2pConnectPhase
    {
        /// <summary>
        /// Builds the group owner: an autonomous publisher with legacy (soft AP) settings under the
        /// PC's SSID, and the listener for phones asking to join. The passphrase is set at each
        /// start.
        /// </summary>
        private void ConfigGO()
        {
            lock (wifiDirectGOConfigLock)
            {
                if (_publisher != null)
                {
                    return;
                }
                Log.DP2p("NFBDP2pConnectPhase ConfigGO ssid:{0}", SupplyProperties.Instance.pcConnectStatus.ssid);
                _publisher = new WiFiDirectAdvertisementPublisher();
                _publisher.Advertisement.IsAutonomousGroupOwnerEnabled = true;
                _publisher.Advertisement.ListenStateDiscoverability = WiFiDirectAdvertisementListenStateDiscoverability.Normal;
                _publisher.Advertisement.LegacySettings.IsEnabled = true;
                _publisher.Advertisement.LegacySettings.Ssid = SupplyProperties.Instance.pcConnectStatus.ssid;
                _publisher.StatusChanged += Publisher_StatusChanged;

                _connectionListener = new WiFiDirectConnectionListener();
                _connectionListener.ConnectionRequested += ConnectionListener_ConnectionRequested;
            }
        }

        /// <summary>
        /// Lets go of the (stopped) publisher and the listener; the next use of WiFiDirectPublisher
        /// builds them again through ConfigGO.
        /// </summary>
        private void FreeUpWFD()
        {
            lock (wifiDirectGOConfigLock)
            {
                Log.DP2p("NFBDP2pConnectPhase FreeUpWFD");
                if (_publisher != null)
                {
                    _publisher.StatusChanged -= Publisher_StatusChanged;
                    _publisher = null;
                }
                if (_connectionListener != null)
                {
                    _connectionListener.ConnectionRequested -= ConnectionListener_ConnectionRequested;
                    _connectionListener = null;
                }
            }
        }
    }
}
