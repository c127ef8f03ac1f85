/*
 * Holds a version, encryption text, file details, a port, a device name and MAC, a connection type
 * and a product subtype byte. ToString leaves out Version, Encrypt and ConnectType, so those never
 * appear in its output.
 */
namespace Velvirex.Dictionary.NFBD
{
    public class GattChar0003Request
    {
        public string FileName = "Connect Notification";

        public string? Version { get; set; }

        public string? Encrypt { get; set; }

        public int FileCount = 1;

        public long FileSize = 0;

        public int Port = 51888;

        public string DeviceName = "";

        public string DeviceMac = "";

        public string ConnectType = "";

        public byte ProductSubType { get; set; } = 0x00;

        public override string ToString()
        {
            return $"FileName:{FileName}, FileSize:{FileSize}, FileCount:{FileCount}, Port:{Port}, DeviceName:{DeviceName}, DeviceMac:{DeviceMac}, ProductSubType:{ProductSubType}";
        }
    }
}
