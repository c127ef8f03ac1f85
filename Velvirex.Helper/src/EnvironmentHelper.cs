using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Radios;

namespace Velvirex.Helper
{
    /// <summary>The PC's Wi-Fi and Bluetooth radios: their state, switching them on, and their changes.</summary>
    public class EnvironmentHelper
    {
        private static readonly Lazy<EnvironmentHelper> instance = new Lazy<EnvironmentHelper>(() => new EnvironmentHelper());
        public static EnvironmentHelper Instance => instance.Value;

        /// <summary>Raised when a radio listened to by InitializeRadioStateListeners changes state.</summary>
        public event Action<RadioKind, RadioState> RadioStateOnEventChange;

        // Kept so that the radios listened to stay alive; one per kind and name.
        private readonly List<Radio> listenedRadios = new List<Radio>();

        private EnvironmentHelper() { }

        public Task<RadioState> GetBluetoothState() => GetRadioState(RadioKind.Bluetooth);

        public Task<RadioState> GetWifiState() => GetRadioState(RadioKind.WiFi);

        public Task<bool> OpenBluetooth() => OpenRadio(RadioKind.Bluetooth);

        public Task<bool> OpenWifi() => OpenRadio(RadioKind.WiFi);

        /// <summary>Listens to every radio not listened to yet; false when the radios may not be used.</summary>
        public async Task<bool> InitializeRadioStateListeners()
        {
            if (await Radio.RequestAccessAsync() != RadioAccessStatus.Allowed)
            {
                return false;
            }
            foreach (Radio radio in await Radio.GetRadiosAsync())
            {
                lock (listenedRadios)
                {
                    if (listenedRadios.Any(r => r.Kind == radio.Kind && r.Name == radio.Name))
                    {
                        continue;
                    }
                    listenedRadios.Add(radio);
                }
                radio.StateChanged += (sender, args) => RadioStateOnEventChange?.Invoke(sender.Kind, sender.State);
            }
            return true;
        }

        private static async Task<RadioState> GetRadioState(RadioKind kind)
        {
            Radio radio = (await Radio.GetRadiosAsync()).FirstOrDefault(r => r.Kind == kind);
            return radio == null ? RadioState.Unknown : radio.State;
        }

        private static async Task<bool> OpenRadio(RadioKind kind)
        {
            Radio radio = (await Radio.GetRadiosAsync()).FirstOrDefault(r => r.Kind == kind);
            if (radio == null)
            {
                Log.E("OpenRadio no {0} radio", kind);
                return false;
            }
            return await radio.SetStateAsync(RadioState.On) == RadioAccessStatus.Allowed;
        }
    }
}
