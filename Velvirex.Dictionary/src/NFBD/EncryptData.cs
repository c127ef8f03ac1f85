/*
 * Carries one nullable Request string, which stays null until a caller assigns it.
 */
namespace Velvirex.Dictionary.NFBD
{
    public class EncryptData
    {
        public string? Request { get; set; }
    }
}
