// Stand-in for Windows.Networking (host names, connectivity): the WinRT host is not here.
using System;

namespace Windows.Networking.Connectivity
{
    public sealed class NetworkAdapter
    {
        public Guid NetworkAdapterId { get; set; }
    }
}

namespace Windows.Networking.Proximity
{
    /// <summary>The NFC proximity device: a PC without one, so there is no default device.</summary>
    public sealed class ProximityDevice
    {
        public static ProximityDevice GetDefault() => null;
    }
}

namespace Windows.Networking
{
}
