/*
 * Carries the access point's SSID, password, file and message ports, BSSID and channel; unlike
 * GattChar0002Response, it has no device name or file fields, and its constructor sets every
 * field.
 */
namespace Velvirex.Dictionary.NFBD
{
    public class GattChar0003Response
    {
        public string Ssid = "PC P2P GO SSID";

        public string Pwd = "PC P2P GO Password";

        public int FilePort = -1;

        public int MessagePort = -1;

        public string Bssid = "";

        public int Chan = 0;

        public GattChar0003Response(string ssid, string pwd, int filePort, int messagePort,
           string bssid, int chan)
        {
            Ssid = ssid;
            Pwd = pwd;
            FilePort = filePort;
            MessagePort = messagePort;
            Bssid = bssid;
            Chan = chan;
        }
    }
}
