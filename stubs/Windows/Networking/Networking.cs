// Stand-in for Windows.Networking (host names, endpoint pairs, connectivity, proximity): the WinRT
// host is not here.
using System;

namespace Windows.Networking
{
    public sealed class HostName
    {
        public HostName(string hostName) { RawName = hostName; }

        public string RawName { get; }
        public string DisplayName => RawName;
        public string CanonicalName => RawName;

        public override string ToString() => DisplayName;
    }

    public sealed class EndpointPair
    {
        public EndpointPair(HostName localHostName, string localServiceName, HostName remoteHostName, string remoteServiceName)
        {
            LocalHostName = localHostName;
            LocalServiceName = localServiceName;
            RemoteHostName = remoteHostName;
            RemoteServiceName = remoteServiceName;
        }

        public HostName LocalHostName { get; set; }
        public string LocalServiceName { get; set; }
        public HostName RemoteHostName { get; set; }
        public string RemoteServiceName { get; set; }
    }
}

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
