using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Makaretu.Dns;
using MQTTnet;
using MQTTnet.Client;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;

namespace QuavaTorProbe
{
    /// <summary>
    /// Starts QuavaTor's service the way Main does behind its manufacturer gate, then takes the
    /// other side of each job: the PC-manager UI's client, the GATT-owning process, a phone on the
    /// LAN and an MQTT party. What it sees is printed as "PROBE job observation".
    /// </summary>
    public static class Probe
    {
        private const string MqttPrefix = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/";

        private static void Print(string job, string observation) => Console.WriteLine("PROBE {0} {1}", job, observation);

        public static void Main()
        {
            new QuavaTor.Service().Start();
            Run("pcwelink", PcWelink);
            Run("blegatt", BleGatt);
            Run("lan", Lan);
            Run("mqtt", Mqtt);
            Print("done", "");
            Environment.Exit(0);
        }

        private static void Run(string job, Func<Task> check)
        {
            try
            {
                if (!check().Wait(TimeSpan.FromSeconds(40)))
                {
                    Print(job, "timeout");
                }
            }
            catch (Exception e)
            {
                Print(job, "error " + e.GetBaseException().Message);
            }
        }

        private static async Task PcWelink()
        {
            string port = RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_SERVICE_PORT, "");
            Print("pcwelink", "SPort " + port);
            Channel channel = new Channel("127.0.0.1", int.Parse(port), ChannelCredentials.Insecure);
            var ui = new PCWelink.PCWelinkClient(channel);
            Print("pcwelink", "GetConnectedDeviceInfo " + await ui.GetConnectedDeviceInfoAsync(new Request { Id = "ui" }));
            Print("pcwelink", "StartBleScan " + (await ui.StartBleScanAsync(new Request { Id = "ui" })).State);
            Print("pcwelink", "StopBleScan " + (await ui.StopBleScanAsync(new Request { Id = "ui" })).State);
            await channel.ShutdownAsync();
        }

        private static async Task BleGatt()
        {
            Channel channel = new Channel("127.0.0.1", 50051, ChannelCredentials.Insecure);
            var gatt = new BleGattRpc.BleGattService.BleGattServiceClient(channel);
            string phone = "{\"DeviceName\":\"Probe Phone\",\"DeviceMac\":\"11:22:33:44:55:66\",\"ConnectType\":\"PHONE_2_PC\"}";
            foreach (var (cmd, uuid, data) in new[] { ("write", "00000003", phone), ("read", "00000003", ""), ("read", "00000002", "") })
            {
                BleGattRpc.DataResponse response = await gatt.ReadWriteCharacteristicsAsync(new BleGattRpc.DataRequest
                {
                    Cmd = cmd, RequestId = cmd + uuid, Address = "probe-gatt", Uuid = uuid + "-0000-1000-8000-00805f9b34fb", Data = ByteString.CopyFromUtf8(data)
                });
                Print("blegatt", string.Format("{0} {1} result {2} data {3}", cmd, uuid, response.Result, BitConverter.ToString(response.Data.ToByteArray())));
            }
            await channel.ShutdownAsync();
        }

        /// <summary>A phone on the LAN: finds the PC by mDNS, then sends its handshake to the advertised WebSocket port.</summary>
        private static async Task Lan()
        {
            var answer = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (var mdns = new MulticastService())
            {
                var discovery = new ServiceDiscovery(mdns);
                mdns.AnswerReceived += (s, e) =>
                {
                    if (e.Message.AdditionalRecords.Concat(e.Message.Answers).OfType<SRVRecord>().Any(r => r.Name.ToString().Contains("_tranCast._tcp")))
                    {
                        answer.TrySetResult(e.Message);
                    }
                };
                mdns.Start();
                for (int i = 0; i < 20 && !answer.Task.IsCompleted; i++)
                {
                    discovery.QueryServiceInstances("_tranCast._tcp");
                    await Task.WhenAny(answer.Task, Task.Delay(500));
                }
            }
            Message message = await answer.Task;
            var records = message.Answers.Concat(message.AdditionalRecords).ToList();
            SRVRecord srv = records.OfType<SRVRecord>().First();
            string address = records.OfType<ARecord>().First().Address.ToString();
            string cmbSvc = records.OfType<TXTRecord>().SelectMany(t => t.Strings).First(s => s.StartsWith("cmbSvc="));
            Print("lan", string.Format("mDNS {0} at {1} {2}", srv.Name, address, cmbSvc));

            int handShake = (int)Newtonsoft.Json.Linq.JObject.Parse(cmbSvc.Substring("cmbSvc=".Length))["HandShake"];
            using (var ws = new ClientWebSocket())
            {
                await ws.ConnectAsync(new Uri(string.Format("ws://{0}:{1}/ws", address, handShake)), CancellationToken.None);
                string request = "{\"Version\":\"1.0\",\"Encrypt\":0,\"ReqType\":47872,\"DeviceId\":\"11:22:33:44:55:77\",\"DeviceName\":\"Probe Phone\",\"ProductSubType\":15}";
                await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(request)), WebSocketMessageType.Text, true, CancellationToken.None);
                byte[] buffer = new byte[4096];
                for (int i = 0; i < 2; i++)
                {
                    WebSocketReceiveResult received = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    Print("lan", "handshake reply " + Encoding.UTF8.GetString(buffer, 0, received.Count));
                }
            }
        }

        /// <summary>An MQTT party: requests on the service topic, replies awaited on serviceReply.</summary>
        private static async Task Mqtt()
        {
            var replies = new BlockingCollection<string>();
            IMqttClient peer = new MqttFactory().CreateMqttClient();
            peer.ApplicationMessageReceivedAsync += e =>
            {
                replies.Add(Encoding.UTF8.GetString(e.ApplicationMessage.Payload));
                return Task.CompletedTask;
            };
            await peer.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build(), CancellationToken.None);
            await peer.SubscribeAsync(new MqttTopicFilterBuilder().WithTopic(MqttPrefix + "serviceReply").Build());
            foreach (string serviceId in new[] { "noSuchService", "stopScan", "getQRCodeInfo" })
            {
                string request = "{\"id\":\"probe-" + serviceId + "\",\"version\":\"1.0\",\"params\":{\"context\":7},\"serviceId\":\"" + serviceId + "\",\"method\":\"\",\"timestamp\":1700000000}";
                await peer.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(MqttPrefix + "service").WithPayload(request).Build(), CancellationToken.None);
            }
            while (replies.TryTake(out string reply, TimeSpan.FromSeconds(8)))
            {
                Print("mqtt", "serviceReply " + reply);
            }
            await peer.DisconnectAsync(MqttClientDisconnectOptionsReason.NormalDisconnection);
        }
    }
}
