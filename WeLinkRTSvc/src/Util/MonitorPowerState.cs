using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace WeLinkRTSvc.Util
{
    /// <summary>
    /// Raises OnMonitorPowerStateChanged(true/false) when the display turns on or off, from the
    /// console display state notification of powrprof (GUID_CONSOLE_DISPLAY_STATE; Windows sends the
    /// current state right after registering). A dimmed display raises nothing. Where powrprof is
    /// missing, StartMonitoringAsync throws and nothing is ever raised.
    /// </summary>
    public class MonitorPowerState
    {
        public event Action<bool> OnMonitorPowerStateChanged;

        private const uint DEVICE_NOTIFY_CALLBACK = 2;
        private const uint PBT_POWERSETTINGCHANGE = 0x8013;
        private static Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");

        private delegate uint DeviceNotifyCallbackRoutine(IntPtr context, uint type, IntPtr setting);

        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }

        [DllImport("powrprof.dll")]
        private static extern uint PowerSettingRegisterNotification(ref Guid settingGuid, uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient, out IntPtr registrationHandle);

        [DllImport("powrprof.dll")]
        private static extern uint PowerSettingUnregisterNotification(IntPtr registrationHandle);

        // Kept in a field so the callback is not collected while Windows holds it.
        private DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _recipient;
        private IntPtr _handle = IntPtr.Zero;

        public Task StartMonitoringAsync()
        {
            if (_handle == IntPtr.Zero)
            {
                _recipient = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS { Callback = OnPowerSetting };
                uint result = PowerSettingRegisterNotification(ref GUID_CONSOLE_DISPLAY_STATE, DEVICE_NOTIFY_CALLBACK, ref _recipient, out _handle);
                if (result != 0)
                {
                    throw new Win32Exception((int)result);
                }
            }
            return Task.CompletedTask;
        }

        public void StopMonitoring()
        {
            if (_handle != IntPtr.Zero)
            {
                PowerSettingUnregisterNotification(_handle);
                _handle = IntPtr.Zero;
            }
        }

        private uint OnPowerSetting(IntPtr context, uint type, IntPtr setting)
        {
            // POWERBROADCAST_SETTING: GUID PowerSetting, DWORD DataLength, then the DWORD state
            // (0 off, 1 on, 2 dimmed).
            if (type == PBT_POWERSETTINGCHANGE && setting != IntPtr.Zero)
            {
                int state = Marshal.ReadInt32(setting, 20);
                if (state == 0 || state == 1)
                {
                    OnMonitorPowerStateChanged?.Invoke(state == 1);
                }
            }
            return 0;
        }
    }
}
