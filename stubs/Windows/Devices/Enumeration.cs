// Stand-in for Windows.Devices.Enumeration: device records that WinRT hands to the callers; with
// no devices here none is ever made.
namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        private DeviceInformation() { }

        public string Id { get; private set; }
        public string Name { get; private set; }
    }
}
