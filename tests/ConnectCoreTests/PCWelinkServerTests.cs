using System.Collections.Generic;
using System.Threading.Tasks;
using Grpc.Core;
using Velvirex.ConnectCore.gRpc;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Xunit;

namespace ConnectCoreTests
{
    public class PCWelinkServerTests
    {
        [Fact]
        public async Task UiClientGetsTheConnectedPhoneFromTheControlApi()
        {
            SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone
            {
                phoneIp = "192.168.137.20",
                deviceName = "Phone A",
                port = 8613,
                connectType = "USB",
                phoneType = SupplyProperties.PCConnectDeviceType.Pad,
                contents = new List<TccpExAbilityModel.ServiceName> { new TccpExAbilityModel.ServiceName("cast", 2) }
            };
            // Hosted as BleDiscoveryService hosts it.
            int port = DeviceUtil.GetFirstAvailablePort(50162);
            Server server = new Server
            {
                Services = { PCWelink.BindService(new GRpcService()) },
                Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
            };
            server.Start();
            Channel channel = new Channel("127.0.0.1", port, ChannelCredentials.Insecure);
            try
            {
                CurrentPhone phone = await new PCWelink.PCWelinkClient(channel).GetConnectedDeviceInfoAsync(new Request { Id = "ui" });

                Assert.Equal("192.168.137.20", phone.PhoneIp);
                Assert.Equal("Phone A", phone.DeviceName);
                Assert.Equal(8613, phone.Port);
                Assert.Equal(ConnectType.Usb, phone.ConnectType);
                Assert.Equal(DeviceType.Pad, phone.PhoneType);
                Assert.Equal("cast", Assert.Single(phone.Contents).Servicename);
            }
            finally
            {
                await channel.ShutdownAsync();
                await server.ShutdownAsync();
            }
        }
    }
}
