/*
 * Event payload pairing a kind of device change with its service data.
 */
using System;

namespace Velvirex.ConnectCore.mDNS
{
    public class DeviceChangedEventArgs : EventArgs
    {
        public DeviceChangeType ChangeType { get; set; }
        public ServiceData ServiceData { get; set; }
    }
}
