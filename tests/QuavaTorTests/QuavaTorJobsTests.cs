using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Velvirex.Helper.Socket;
using Xunit;

namespace QuavaTorTests
{
    /// <summary>
    /// The jobs that run here from Service.Start(), each seen from its other party (see QuavaTorRun
    /// and tests/QuavaTorProbe).
    /// </summary>
    public class QuavaTorJobsTests : IClassFixture<QuavaTorRun>
    {
        private readonly QuavaTorRun run;

        public QuavaTorJobsTests(QuavaTorRun run)
        {
            this.run = run;
        }

        [Fact]
        public void ControlApiAnswersTheUiOnThePortItRegistered()
        {
            Assert.Matches(@"^PROBE pcwelink SPort \d+$", run.Line("PROBE pcwelink SPort"));
            // No phone is connected yet: a blank phone, whose type maps to the default one.
            Assert.Equal("PROBE pcwelink GetConnectedDeviceInfo { \"phoneType\": \"PHONETYPE_STRAIGHTPLATE\" }", run.Line("PROBE pcwelink GetConnectedDeviceInfo"));
            Assert.Equal("PROBE pcwelink StartBleScan Success", run.Line("PROBE pcwelink StartBleScan"));
            Assert.Equal("PROBE pcwelink StopBleScan Success", run.Line("PROBE pcwelink StopBleScan"));
        }

        [Fact]
        public void GattBridgeAnswersThePhonesHandshakeCharacteristics()
        {
            Assert.Equal("PROBE blegatt write 00000003 result 1 data ", run.Line("PROBE blegatt write 00000003"));
            Assert.Equal("PROBE blegatt read 00000003 result 1 data 10", run.Line("PROBE blegatt read 00000003"));

            string read0002 = run.Line("PROBE blegatt read 00000002 result 1 data ");
            byte[] json = read0002.Substring("PROBE blegatt read 00000002 result 1 data ".Length).Split('-').Select(h => Convert.ToByte(h, 16)).ToArray();
            JObject p2pInfo = JObject.Parse(Encoding.UTF8.GetString(json));
            Assert.StartsWith("DIRECT-pc-", (string)p2pInfo["Ssid"]);
            Assert.False(string.IsNullOrEmpty((string)p2pInfo["Pwd"]));
            Assert.True((int)p2pInfo["FilePort"] > 0);
        }

        [Fact]
        public void PcIsAnnouncedOnTheLanWithItsHandshakePort()
        {
            Assert.Matches(@"^PROBE lan mDNS transConnectService-\d+-\d{8}\._tranCast\._tcp\.local at 10\.213\.0\.1 cmbSvc=\{""HandShake"":\d+\}$", run.Line("PROBE lan mDNS"));
        }

        [Fact]
        public void PhonesHandshakeIsAcceptedWhenTheUserAgrees()
        {
            string[] replies = run.All("PROBE lan handshake reply ").Select(l => l.Substring("PROBE lan handshake reply ".Length)).ToArray();
            Assert.Equal(2, replies.Length);
            Assert.Equal((int)GattServerStatus.Ready, (int)JObject.Parse(replies[0])["state"]);
            Assert.Equal((int)GattServerStatus.Accepted, (int)JObject.Parse(replies[1])["state"]);
            Assert.Contains("\"deviceName\": \"Probe Phone\"", run.Line("PcManagerUi showAgreeConnectDialog"));
            Assert.EndsWith(" True -> Success", run.Line("PcManagerUi PhoneConnectAnswers"));
        }

        [Fact]
        public void MqttRequestReachesPCConnectAndIsAnsweredOnServiceReply()
        {
            JObject stopScan = JObject.Parse(run.Line("PROBE mqtt serviceReply {\"id\":\"probe-stopScan\"").Substring("PROBE mqtt serviceReply ".Length));
            Assert.Equal(200, (int)stopScan["flag"]);
            Assert.Equal("stopScan", (string)stopScan["serviceId"]);

            JObject qrCode = JObject.Parse(run.Line("PROBE mqtt serviceReply {\"id\":\"probe-getQRCodeInfo\"").Substring("PROBE mqtt serviceReply ".Length));
            Assert.Equal(7, (int)qrCode["ret"]["Item1"]);
            Assert.StartsWith("tqr://", (string)qrCode["ret"]["Item2"]);
        }

        [Fact]
        public void MqttRequestForAnUnknownServiceIdGetsNoReply()
        {
            // Asked before stopScan, whose reply came.
            run.Line("PROBE mqtt serviceReply {\"id\":\"probe-stopScan\"");
            Assert.Empty(run.All("PROBE mqtt serviceReply {\"id\":\"probe-noSuchService\""));
        }
    }
}
