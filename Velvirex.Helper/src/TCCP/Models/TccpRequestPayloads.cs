namespace Velvirex.Helper.TCCP.Models
{
    /// <summary>Payload of the PC's REQUEST_DISCONNECT (0x0916).</summary>
    public class d<T>
    {
        public T isDisconnect { get; set; }

        public d(T isDisconnect)
        {
            this.isDisconnect = isDisconnect;
        }
    }

    /// <summary>Payload of the PC's REQUEST_GETDEVICENAME (0x0917).</summary>
    public class f<T>
    {
        public T deviceName { get; set; }

        public f(T deviceName)
        {
            this.deviceName = deviceName;
        }
    }
}
