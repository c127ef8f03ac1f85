using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using WeLinkRTSvc.RootServiceSrc.PcDeviceActive;
using WeLinkRTSvc.Util;
using Xunit;

namespace WeLinkRTSvcTests
{
    public class PcDeviceActiveTests : CareServerTestBase
    {
        private static readonly string RecordPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActivationReport.json");

        /// <summary>What the display notification does: raises the shared monitor's event.</summary>
        private static Task MonitorTurnsOn()
        {
            object monitor = typeof(PcDeviceActive).GetField("monitorPowerState", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var raise = (Action<bool>)typeof(MonitorPowerState).GetField("OnMonitorPowerStateChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
            // Off the test's context, so the handler's retry loop is not awaited by the test.
            return Task.Run(() => raise(true));
        }

        [Fact]
        public async Task MonitorOnPullsTheConfigOnADayNotYetRecorded()
        {
            long yesterday = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400;
            File.WriteAllText(RecordPath, "{\"pc_device_active\":" + yesterday + "}");
            var active = new PcDeviceActive(false);
            try
            {
                await MonitorTurnsOn();
                Assert.True(received.TryTake(out var pull, TimeSpan.FromSeconds(10)));
                Assert.Equal("/iccs-distribute/client/config-pull", pull.Item1);
            }
            finally
            {
                active.Destroy();
                File.Delete(RecordPath);
            }
        }

        [Fact]
        public async Task MonitorOnSendsNothingOnADayAlreadyRecorded()
        {
            long earlierToday = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400 + 1;
            File.WriteAllText(RecordPath, "{\"pc_device_active\":" + earlierToday + "}");
            var active = new PcDeviceActive(false);
            try
            {
                await MonitorTurnsOn();
                Assert.False(received.TryTake(out _, TimeSpan.FromSeconds(2)));
            }
            finally
            {
                active.Destroy();
                File.Delete(RecordPath);
            }
        }
    }
}
