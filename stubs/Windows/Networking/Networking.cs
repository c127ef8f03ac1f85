// Stand-in for Windows.Networking (host names, endpoint pairs, connectivity, proximity): they only
// carry values; no host, adapter or proximity device is listed.
using System;

namespace Windows.Networking
{
    public sealed class HostName
    {
        public string RawName { get; }
    }

    public sealed class EndpointPair
    {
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
    // Only named by a using; this keeps the namespace.
    public sealed class ProximityDevice
    {
    }
}
