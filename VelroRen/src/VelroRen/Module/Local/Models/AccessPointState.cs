namespace VelroRen.Module.Local.Models
{
    /// <summary>
    /// Hotspot state carried in the Value of the APENABLED / APNOENABLED key events
    /// (PhoneWindowViewModel sends 1 when the hotspot is on, 0 when it is off, -1 when reset).
    /// </summary>
    public enum AccessPointState
    {
        AP_STOP_INACTIVE = 0,
        AP_START = 1,
    }
}
