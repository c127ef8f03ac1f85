// Stand-in for Windows.Devices.WiFi: a PC without a Wi-Fi adapter, so no adapters are found.
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Networking.Connectivity;

namespace Windows.Devices.WiFi
{
    public sealed class WiFiAdapter
    {
        public NetworkAdapter NetworkAdapter { get; private set; }

        public static IAsyncOperation<IReadOnlyList<WiFiAdapter>> FindAllAdaptersAsync()
            => AsyncInfo.FromResult<IReadOnlyList<WiFiAdapter>>(new List<WiFiAdapter>());
    }
}
