/*
 * Bundles a device name, single-file notification details, and the access point's SSID, password,
 * file and message ports, BSSID and channel. The constructor sets all but FileCount, FileName and
 * TotalFileSize, which keep their initial values of 1, the fixed name and 0.
 */
namespace Velvirex.Dictionary.NFBD
{
    public class GattChar0002Response
    {
        public string DeviceName = "laptop device name";

        public int FileCount = 1;

        public string FileName = "Connect Notification";

        public long TotalFileSize = 0;

        public string Ssid = "PC P2P GO SSID";

        public string Pwd = "PC P2P GO Password";

        public int FilePort = -1;

        public int MessagePort = -1;

        public string Bssid = "";

        public int Chan = 0;

        public GattChar0002Response(string deviceName, string ssid, string pwd, int filePort, int messagePort,
            string bssid, int chan)
        {
            DeviceName = deviceName;
            Ssid = ssid;
            Pwd = pwd;
            FilePort = filePort;
            MessagePort = messagePort;
            Bssid = bssid;
            Chan = chan;
        }
    }
}
