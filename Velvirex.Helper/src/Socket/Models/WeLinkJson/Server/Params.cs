/*
 * Request parameters: raw BLE address bytes, integer context, device id and agreement flag.
 */
namespace Velvirex.Helper.Socket.Models.WeLinkJson.Server
{
    public class Params
    {
        public byte[] bleAddressInBytes { get; set; }
        public int context { get; set; }
        public string deviceId { get; set; }
        public bool isAgree { get; set; }
    }
}
