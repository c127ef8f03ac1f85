// Stand-in for Windows.Devices.WiFiDirect (Wi-Fi Direct group owner): no Wi-Fi Direct radio is
// here, so the publisher starts and stops and reports it, but no peer ever asks to connect.
using System;
using System.Collections.Generic;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Networking;
using Windows.Security.Credentials;

namespace Windows.Devices.WiFiDirect
{
    public enum WiFiDirectAdvertisementPublisherStatus
    {
        Created = 0, Started = 1, Stopped = 2, Aborted = 3,
    }

    public enum WiFiDirectAdvertisementListenStateDiscoverability
    {
        Normal = 1,
    }

    public enum WiFiDirectConnectionStatus
    {
        Disconnected = 0, Connected = 1,
    }

    public sealed class WiFiDirectLegacySettings
    {
        internal WiFiDirectLegacySettings() { }

        public bool IsEnabled { get; set; }
        public string Ssid { get; set; }
        public PasswordCredential Passphrase { get; set; }
    }

    public sealed class WiFiDirectAdvertisement
    {
        internal WiFiDirectAdvertisement() { }

        public bool IsAutonomousGroupOwnerEnabled { get; set; }
        public WiFiDirectAdvertisementListenStateDiscoverability ListenStateDiscoverability { get; set; }
        public WiFiDirectLegacySettings LegacySettings { get; } = new WiFiDirectLegacySettings();
    }

    public sealed class WiFiDirectAdvertisementPublisherStatusChangedEventArgs
    {
        internal WiFiDirectAdvertisementPublisherStatusChangedEventArgs(WiFiDirectAdvertisementPublisherStatus status) { Status = status; }

        public WiFiDirectAdvertisementPublisherStatus Status { get; }
    }

    public sealed class WiFiDirectAdvertisementPublisher
    {
        private readonly EventQueue events = new EventQueue();

        public WiFiDirectAdvertisement Advertisement { get; } = new WiFiDirectAdvertisement();
        public WiFiDirectAdvertisementPublisherStatus Status { get; private set; }

        public event TypedEventHandler<WiFiDirectAdvertisementPublisher, WiFiDirectAdvertisementPublisherStatusChangedEventArgs> StatusChanged;

        public void Start() => SetStatus(WiFiDirectAdvertisementPublisherStatus.Started);

        public void Stop()
        {
            if (Status == WiFiDirectAdvertisementPublisherStatus.Started)
            {
                SetStatus(WiFiDirectAdvertisementPublisherStatus.Stopped);
            }
        }

        private void SetStatus(WiFiDirectAdvertisementPublisherStatus status)
        {
            Status = status;
            events.Post(() => StatusChanged?.Invoke(this, new WiFiDirectAdvertisementPublisherStatusChangedEventArgs(status)));
        }
    }

    public sealed class WiFiDirectConnectionRequest : IDisposable
    {
        private WiFiDirectConnectionRequest() { }

        public DeviceInformation DeviceInformation { get; private set; }

        public void Dispose() { }
    }

    public sealed class WiFiDirectConnectionRequestedEventArgs
    {
        private WiFiDirectConnectionRequestedEventArgs() { }

        public WiFiDirectConnectionRequest GetConnectionRequest() => null;
    }

    public sealed class WiFiDirectConnectionListener
    {
        public event TypedEventHandler<WiFiDirectConnectionListener, WiFiDirectConnectionRequestedEventArgs> ConnectionRequested;
    }

    public sealed class WiFiDirectDevice : IDisposable
    {
        private WiFiDirectDevice() { }

        public string DeviceId { get; private set; }
        public WiFiDirectConnectionStatus ConnectionStatus { get; private set; }

        public event TypedEventHandler<WiFiDirectDevice, object> ConnectionStatusChanged;

        // No peer is here, so no id names a device.
        public static IAsyncOperation<WiFiDirectDevice> FromIdAsync(string deviceId) => AsyncInfo.FromResult<WiFiDirectDevice>(null);

        public IReadOnlyList<EndpointPair> GetConnectionEndpointPairs() => new List<EndpointPair>();

        public void Dispose() { }
    }
}
