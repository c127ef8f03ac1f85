using Windows.Devices.Bluetooth.Advertisement;

namespace Velvirex.ConnectCore.BLE
{
    internal partial class NFBD2_4BleScanPhase
    {
        /// <summary>
        /// Starts the advertisement watcher with AdvertisementWatcher_Received attached once; active
        /// scanning, so the phones' scan responses arrive too.
        /// </summary>
        private void WatchAdvertisment()
        {
            _advertisementWatcher.Received -= AdvertisementWatcher_Received;
            _advertisementWatcher.Received += AdvertisementWatcher_Received;
            _advertisementWatcher.ScanningMode = BluetoothLEScanningMode.Active;
            _advertisementWatcher.Start();
        }
    }
}
