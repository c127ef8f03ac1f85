using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Client;
using Velvirex.CommunicatingModule.LinkCom;
using Velvirex.CommunicatingModule.MSGClient;
using Xunit;

namespace CommunicatingModuleTests
{
    /// <summary>
    /// The link against the broker on 127.0.0.1:1883 (mosquitto), with a second client as the
    /// other party. The link subscribes and connects without waiting, so the first sends repeat
    /// until they are heard.
    /// </summary>
    public class MqttLinkComTests
    {
        private const string Prefix = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/";

        private static async Task<IMqttClient> PeerAsync(string topic, Action<string> onMessage)
        {
            IMqttClient peer = new MqttFactory().CreateMqttClient();
            peer.ApplicationMessageReceivedAsync += e =>
            {
                onMessage(Encoding.UTF8.GetString(e.ApplicationMessage.Payload));
                return Task.CompletedTask;
            };
            await peer.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(5)).Build(), CancellationToken.None);
            await peer.SubscribeAsync(new MqttTopicFilterBuilder().WithTopic(Prefix + topic).Build());
            return peer;
        }

        private static async Task<bool> RepeatUntil(Task done, Func<Task> step)
        {
            for (int i = 0; i < 50 && !done.IsCompleted; i++)
            {
                await step();
                await Task.WhenAny(done, Task.Delay(200));
            }
            return done.IsCompleted;
        }

        private static MqttApplicationMessage Message(string topic, string json) =>
            new MqttApplicationMessageBuilder().WithTopic(Prefix + topic).WithPayload(json).Build();

        [Fact]
        public async Task PostIsResentUntilItsPostReplyArrives()
        {
            string postId = Guid.NewGuid().ToString("N");
            var copies = new ConcurrentQueue<string>();
            var linked = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var replied = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            MqttLinkCom.ReceivePropertiesReplyEvent handler = r =>
            {
                if (r.id == postId)
                {
                    replied.TrySetResult(true);
                }
            };
            MqttLinkCom.Instance.propertiesReplyMsgEvent += handler;
            IMqttClient peer = await PeerAsync("properties", p =>
            {
                if (p.Contains(postId))
                {
                    copies.Enqueue(p);
                }
                else
                {
                    linked.TrySetResult(true);
                }
            });
            try
            {
                // A post only resends while the link is connected: wait for a plain send to arrive first.
                Assert.True(await RepeatUntil(linked.Task, () =>
                {
                    WeLinkMsg.PropertiesProperty("link", "{\"id\":\"link\",\"method\":\"property.post\"}");
                    return Task.CompletedTask;
                }));

                WeLinkMsg.PropertiesProperty(postId, "{\"id\":\"" + postId + "\",\"method\":\"property.post\"}", true);
                for (int i = 0; i < 40 && copies.Count < 3; i++)
                {
                    await Task.Delay(100);
                }
                Assert.True(copies.Count >= 3, "first send and two resends, got " + copies.Count);

                await peer.PublishAsync(Message("propertiesReply", "{\"id\":\"" + postId + "\",\"code\":0,\"method\":\"property.postReply\"}"), CancellationToken.None);
                Assert.Same(replied.Task, await Task.WhenAny(replied.Task, Task.Delay(5000)));
                int atReply = copies.Count;
                await Task.Delay(3000);
                // One resend may already have been under way when the reply came.
                Assert.InRange(copies.Count, atReply, atReply + 1);
            }
            finally
            {
                MqttLinkCom.Instance.propertiesReplyMsgEvent -= handler;
                await peer.DisconnectAsync(MqttClientDisconnectOptionsReason.NormalDisconnection);
            }
        }
    }
}
