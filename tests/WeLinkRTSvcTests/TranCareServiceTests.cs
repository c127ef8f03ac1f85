using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WeLinkRTSvc.RootServiceSrc.PcDeviceActive;
using Xunit;

namespace WeLinkRTSvcTests
{
    public class TranCareServiceTests : CareServerTestBase
    {
        [Fact]
        public async Task ConfigPullGivesTheKeyThatTheReportArrivesEncryptedWith()
        {
            var service = new TranCareService(false);
            var (success, encryptKey, initVector, token, ksid) = await service.FetchConfigurationAsync(new { appId = "YOUR_APP_ID", bizId = "999" });
            Assert.True(success);
            Assert.True(received.TryTake(out var pull, TimeSpan.FromSeconds(10)));
            Assert.Equal("/iccs-distribute/client/config-pull", pull.Item1);

            var report = new { mksid = ksid, bizCrowds = new[] { new { events = new[] { new { tid = 512860000002, eventName = "pc_device_active" } } } } };
            Assert.True(await service.ReportTelemetryAsync(report, encryptKey, initVector, token));
            Assert.True(received.TryTake(out var arrived, TimeSpan.FromSeconds(10)));
            Assert.Equal("/bigdata/data-buried-point", arrived.Item1);
            Assert.Equal(JsonConvert.SerializeObject(report), arrived.Item2);
        }

        [Fact]
        public async Task ReportRefusedByTheServerIsAFailure()
        {
            var service = new TranCareService(false);
            var (success, encryptKey, initVector, token, ksid) = await service.FetchConfigurationAsync(new { appId = "YOUR_APP_ID" });
            Assert.True(success);

            Assert.False(await service.ReportTelemetryAsync(new { mksid = ksid }, encryptKey, initVector, "not-handed-out"));
        }
    }
}
