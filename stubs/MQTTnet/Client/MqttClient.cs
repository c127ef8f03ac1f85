// Stand-in for MQTTnet.Client.IMqttClient and its client (MQTTnet 4): MQTT 3.1.1 over TCP with
// CONNECT, SUBSCRIBE at QoS 0, PUBLISH at QoS 0 both ways, PINGREQ for the keep-alive and DISCONNECT.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Packets;

namespace MQTTnet.Client
{
    public interface IMqttClient
    {
        bool IsConnected { get; }

        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        Task ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken);
        Task PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken);
        Task SubscribeAsync(MqttTopicFilter topicFilter);
        Task DisconnectAsync(MqttClientDisconnectOptionsReason reason);
    }

    public class MqttClient : IMqttClient
    {
        private const byte CONNECT = 0x10, PUBLISH = 0x30, SUBSCRIBE = 0x82, PINGREQ = 0xC0, DISCONNECT = 0xE0;
        private const int CONNACK_TYPE = 2, PUBLISH_TYPE = 3, SUBACK_TYPE = 9;

        private TcpClient tcpClient;
        private Stream stream;
        private Timer keepAliveTimer;
        private int packetId;
        private readonly object writeLock = new object();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<bool>> pendingSubscriptions = new ConcurrentDictionary<int, TaskCompletionSource<bool>>();

        public bool IsConnected { get; private set; }

        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public async Task ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken)
        {
            tcpClient = new TcpClient();
            await tcpClient.ConnectAsync(options.Server, options.Port);
            stream = tcpClient.GetStream();

            int keepAliveSeconds = (int)options.KeepAlivePeriod.TotalSeconds;
            var body = new MemoryStream();
            WriteString(body, "MQTT");
            body.WriteByte(4);    // protocol level 3.1.1
            body.WriteByte(0x02); // clean session, no will, no credentials
            WriteUInt16(body, keepAliveSeconds);
            WriteString(body, "client-" + Guid.NewGuid().ToString("N").Substring(0, 16));
            Send(CONNECT, body.ToArray());

            Tuple<byte, byte[]> connack = await ReadPacketAsync();
            if (connack.Item1 >> 4 != CONNACK_TYPE || connack.Item2[1] != 0)
            {
                tcpClient.Close();
                throw new IOException("MQTT connect refused, return code " + connack.Item2[1]);
            }
            IsConnected = true;
            if (keepAliveSeconds > 0)
            {
                keepAliveTimer = new Timer(_ => { try { Send(PINGREQ, new byte[0]); } catch (Exception) { } },
                    null, keepAliveSeconds * 1000, keepAliveSeconds * 1000);
            }
            Task.Run(ReceiveLoop);
            await Raise(ConnectedAsync, new MqttClientConnectedEventArgs());
        }

        public Task PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken)
        {
            var body = new MemoryStream();
            WriteString(body, applicationMessage.Topic);
            body.Write(applicationMessage.Payload, 0, applicationMessage.Payload.Length);
            Send(PUBLISH, body.ToArray());
            return Task.CompletedTask;
        }

        /// <summary>Completes when the broker's SUBACK comes (true unless the broker refused the filter).</summary>
        public Task SubscribeAsync(MqttTopicFilter topicFilter)
        {
            int id = (Interlocked.Increment(ref packetId) - 1) % 65535 + 1;
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            pendingSubscriptions[id] = done;
            var body = new MemoryStream();
            WriteUInt16(body, id);
            WriteString(body, topicFilter.Topic);
            body.WriteByte(0); // QoS 0
            Send(SUBSCRIBE, body.ToArray());
            return done.Task;
        }

        public Task DisconnectAsync(MqttClientDisconnectOptionsReason reason)
        {
            if (IsConnected)
            {
                try { Send(DISCONNECT, new byte[0]); } catch (Exception) { }
            }
            Close();
            return Task.CompletedTask;
        }

        private async Task ReceiveLoop()
        {
            Exception error = null;
            try
            {
                while (true)
                {
                    Tuple<byte, byte[]> packet = await ReadPacketAsync();
                    byte[] body = packet.Item2;
                    if (packet.Item1 >> 4 == PUBLISH_TYPE)
                    {
                        // Subscriptions are QoS 0, so the broker delivers at QoS 0: no packet id.
                        int topicLength = body[0] << 8 | body[1];
                        var message = new MqttApplicationMessage
                        {
                            Topic = Encoding.UTF8.GetString(body, 2, topicLength),
                            Payload = body.Skip(2 + topicLength).ToArray()
                        };
                        await Raise(ApplicationMessageReceivedAsync, new MqttApplicationMessageReceivedEventArgs { ApplicationMessage = message });
                    }
                    else if (packet.Item1 >> 4 == SUBACK_TYPE && pendingSubscriptions.TryRemove(body[0] << 8 | body[1], out var done))
                    {
                        done.TrySetResult(body[2] != 0x80);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            bool wasConnected = IsConnected;
            Close();
            if (wasConnected)
            {
                await Raise(DisconnectedAsync, new MqttClientDisconnectedEventArgs { Exception = error });
            }
        }

        private void Close()
        {
            IsConnected = false;
            keepAliveTimer?.Dispose();
            tcpClient?.Close();
            foreach (var pending in pendingSubscriptions.Values)
            {
                pending.TrySetCanceled();
            }
        }

        /// <summary>A failing handler does not end the connection.</summary>
        private static async Task Raise<T>(Func<T, Task> handlers, T args)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Func<T, Task> handler in handlers.GetInvocationList())
            {
                try
                {
                    await handler(args);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Send(byte header, byte[] body)
        {
            var packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.Write(body, 0, body.Length);
            lock (writeLock)
            {
                packet.WriteTo(stream);
            }
        }

        private async Task<Tuple<byte, byte[]>> ReadPacketAsync()
        {
            byte header = (await ReadExactAsync(1))[0];
            int length = 0, shift = 0;
            byte digit;
            do
            {
                digit = (await ReadExactAsync(1))[0];
                length |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            return Tuple.Create(header, await ReadExactAsync(length));
        }

        private async Task<byte[]> ReadExactAsync(int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        private static void WriteUInt16(Stream target, int value)
        {
            target.WriteByte((byte)(value >> 8));
            target.WriteByte((byte)value);
        }

        private static void WriteString(Stream target, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt16(target, bytes.Length);
            target.Write(bytes, 0, bytes.Length);
        }
    }
}
