using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using WeLinkRTSvc.RootServiceSrc.PcDeviceActive;
using WeLinkRTSvc.Util;
using Xunit;

namespace WeLinkRTSvcTests
{
    public class PcDeviceActiveTests : CareServerTestBase
    {
        private static readonly string RecordPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActivationReport.json");

        /// <summary>The display-on notification, handed to the shared monitor as powrprof hands it.</summary>
        private static void DisplayTurnsOn()
        {
            object monitor = typeof(PcDeviceActive).GetField("monitorPowerState", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MethodInfo onPowerSetting = typeof(MonitorPowerState).GetMethod("OnPowerSetting", BindingFlags.NonPublic | BindingFlags.Instance);
            // POWERBROADCAST_SETTING: GUID, DWORD data length, DWORD state (1: on).
            IntPtr setting = Marshal.AllocHGlobal(24);
            Marshal.WriteInt32(setting, 16, 4);
            Marshal.WriteInt32(setting, 20, 1);
            try
            {
                onPowerSetting.Invoke(monitor, new object[] { IntPtr.Zero, 0x8013u, setting });
            }
            finally
            {
                Marshal.FreeHGlobal(setting);
            }
        }

        [Fact]
        public async Task DisplayOnSendsTheDailyReportOnceADay()
        {
            File.Delete(RecordPath);
            var active = new PcDeviceActive(false);
            try
            {
                await Task.Run(DisplayTurnsOn);
                Assert.True(received.TryTake(out var pull, TimeSpan.FromSeconds(10)));
                Assert.Equal("/iccs-distribute/client/config-pull", pull.Item1);
                Assert.True(received.TryTake(out var report, TimeSpan.FromSeconds(10)));
                Assert.Equal("/bigdata/data-buried-point", report.Item1);
                Assert.Contains("\"eventName\":\"pc_device_active\"", report.Item2);

                // The success is stamped once the server has answered.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(RecordPath) && File.ReadAllText(RecordPath).Contains("pc_device_active"), 5000));
                await Task.Run(DisplayTurnsOn);
                Assert.False(received.TryTake(out _, TimeSpan.FromSeconds(3)));
            }
            finally
            {
                active.Destroy();
                File.Delete(RecordPath);
            }
        }

        [Fact]
        public async Task FirstActivationSendsNothingWhenTheBrandIsOther()
        {
            File.Delete(RecordPath);
            // The value that would let the report go at once, were the brand check passed.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AppConstant.REGISTRY_APP_DATA))
            {
                key.SetValue(AppConstant.PCDEVFIRSTSIGN, "1");
            }
            var active = new PcDeviceActive(false);
            try
            {
                await active.PcDeviceActiveFirstReport();
                object monitor = typeof(PcDeviceActive).GetField("networkMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(active);
                var internetAvailable = (Action)typeof(NetworkMonitor).GetField("OnInternetAvailable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
                await Task.Run(internetAvailable);
                Assert.False(received.TryTake(out _, TimeSpan.FromSeconds(3)));
            }
            finally
            {
                active.Destroy();
            }
        }
    }
}
