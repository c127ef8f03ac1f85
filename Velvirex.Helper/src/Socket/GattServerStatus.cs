namespace Velvirex.Helper.Socket
{
    /// <summary>
    /// State of the LAN handshake, sent to the phone as a JSON integer in ServerResponse.state.
    /// </summary>
    public enum GattServerStatus
    {
        Idle,
        Accepted,
        Rejected,
        P2PInfo,
        UnSupportFormat,
        UnDataFormat,
        RejectTimeout,
        RejectUnavailable,
        RejectUnknown,
        Ready,
    }
}
