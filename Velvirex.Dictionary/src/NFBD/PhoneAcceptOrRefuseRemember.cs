/*
 * Wraps one phone MAC stored as a ulong; a 48-bit address fits with room to spare.
 */
namespace Velvirex.Dictionary.NFBD
{
    public class PhoneAcceptOrRefuseRemember
    {
        public ulong mac { get; set; }
        public PhoneAcceptOrRefuseRemember(ulong mac)
        {
            this.mac = mac;
        }
    }
}
