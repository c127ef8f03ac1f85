namespace Velvirex.Helper
{
    /// <summary>What the 0xFB (capability) record of a phone's BLE advertisement says.</summary>
    public class FBFieldResult
    {
        /// <summary>The phone can cast its screen to the PC.</summary>
        public bool AirCast { get; set; }
    }
}
