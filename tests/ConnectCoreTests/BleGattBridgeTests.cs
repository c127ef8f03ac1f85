using System.Threading.Tasks;
using Grpc.Core;
using Velvirex.ConnectCore.gRpc;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Xunit;

namespace ConnectCoreTests
{
    public class BleGattBridgeTests
    {
        [Theory]
        [InlineData(true, 0xF0)]
        public async Task Reading0003ReportsWhetherThePcIsBusy(bool isPCBusy, byte expected)
        {
            SupplyProperties.Instance.pcConnectStatus.isPCBusy = isPCBusy;
            // Hosted as BleDiscoveryService hosts it, on a free port instead of 50051.
            int port = DeviceUtil.GetFirstAvailablePort(50051);
            Server server = new Server
            {
                Services = { BleGattRpc.BleGattService.BindService(new gRpcBleGattService()) },
                Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
            };
            server.Start();
            Channel channel = new Channel("127.0.0.1", port, ChannelCredentials.Insecure);
            try
            {
                BleGattRpc.DataResponse response = await new BleGattRpc.BleGattService.BleGattServiceClient(channel).ReadWriteCharacteristicsAsync(
                    new BleGattRpc.DataRequest { Cmd = "read", RequestId = "1", Address = "phone", Uuid = "00000003-0000-1000-8000-00805f9b34fb" });

                Assert.Equal(1, response.Result);
                Assert.Equal(new[] { expected }, response.Data.ToByteArray());
            }
            finally
            {
                SupplyProperties.Instance.pcConnectStatus.isPCBusy = false;
                await channel.ShutdownAsync();
                await server.ShutdownAsync();
            }
        }
    }
}
