/*
 * Holds one device MAC as a ulong, set by the only constructor.
 */
namespace Velvirex.Dictionary.NFBD
{
    public class TrustDevice
    {
        public ulong mac { get; set; }
        public TrustDevice(ulong mac)
        {
            this.mac = mac;
        }
    }
}
