using System;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Velvirex.ConnectCore.gRpc;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Xunit;

namespace ConnectCoreTests
{
    public class BleGattBridgeTests
    {
        private const string Uuid0003 = "00000003-0000-1000-8000-00805f9b34fb";

        /// <summary>Hosts the bridge as BleDiscoveryService hosts it, on a free port instead of 50051.</summary>
        private static async Task WithBridge(Func<BleGattRpc.BleGattService.BleGattServiceClient, Task> use)
        {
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
                await use(new BleGattRpc.BleGattService.BleGattServiceClient(channel));
            }
            finally
            {
                await channel.ShutdownAsync();
                await server.ShutdownAsync();
            }
        }

        [Theory]
        [InlineData(true, 0xF0)]
        public async Task Reading0003ReportsWhetherThePcIsBusy(bool isPCBusy, byte expected)
        {
            SupplyProperties.Instance.pcConnectStatus.isPCBusy = isPCBusy;
            try
            {
                await WithBridge(async client =>
                {
                    BleGattRpc.DataResponse response = await client.ReadWriteCharacteristicsAsync(
                        new BleGattRpc.DataRequest { Cmd = "read", RequestId = "1", Address = "phone", Uuid = Uuid0003 });

                    Assert.Equal(1, response.Result);
                    Assert.Equal(new[] { expected }, response.Data.ToByteArray());
                });
            }
            finally
            {
                SupplyProperties.Instance.pcConnectStatus.isPCBusy = false;
            }
        }

        [Fact]
        public async Task StopRequestEndsTheSubscriptionOfItsAddress()
        {
            await WithBridge(async client =>
            {
                using (var call = client.SubscribeCharacteristics())
                {
                    await call.RequestStream.WriteAsync(new BleGattRpc.DataRequest { Address = "subscriber", Uuid = Uuid0003, Data = ByteString.CopyFrom(1) });
                    await call.RequestStream.WriteAsync(new BleGattRpc.DataRequest { Address = "subscriber", Uuid = Uuid0003, Data = ByteString.CopyFrom(0) });
                    await call.RequestStream.CompleteAsync();
                    Assert.False(await call.ResponseStream.MoveNext());
                }
            });

            // No subscription is left for the address, so an agree notification has nobody to reach.
            Assert.False(gRpcBleGattService.gRpcBleGattNotify("subscriber", true));
        }
    }
}
