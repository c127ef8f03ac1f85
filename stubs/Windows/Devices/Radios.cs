// Stand-in for Windows.Devices.Radios: a PC without radios, so the radio list is empty.
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.Devices.Radios
{
    public enum RadioKind
    {
        WiFi = 1, Bluetooth = 3,
    }

    public enum RadioState
    {
        Unknown = 0, On = 1, Off = 2, Disabled = 3,
    }

    public enum RadioAccessStatus
    {
        Allowed = 1, DeniedBySystem = 3,
    }

    public sealed class Radio
    {
        private Radio() { }

        public RadioKind Kind { get; private set; }
        public string Name { get; private set; }
        public RadioState State { get; private set; }

        public event TypedEventHandler<Radio, object> StateChanged;

        public static IAsyncOperation<IReadOnlyList<Radio>> GetRadiosAsync() => AsyncInfo.FromResult<IReadOnlyList<Radio>>(new List<Radio>());

        public static IAsyncOperation<RadioAccessStatus> RequestAccessAsync() => AsyncInfo.FromResult(RadioAccessStatus.Allowed);

        public IAsyncOperation<RadioAccessStatus> SetStateAsync(RadioState value) => AsyncInfo.FromResult(RadioAccessStatus.DeniedBySystem);
    }
}
