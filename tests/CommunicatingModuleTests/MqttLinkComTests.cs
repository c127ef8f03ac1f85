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

        private static string Post(string id) => "{\"id\":\"" + id + "\",\"method\":\"property.post\"}";

        private static string PostReply(string id) => "{\"id\":\"" + id + "\",\"code\":0,\"method\":\"property.postReply\"}";

        /// <summary>A post only resends while the link is connected: a plain send is repeated until it arrives.</summary>
        private static Task<bool> LinkUp(Task linked) => RepeatUntil(linked, () =>
        {
            WeLinkMsg.PropertiesProperty("link", Post("link"));
            return Task.CompletedTask;
        });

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
                Assert.True(await LinkUp(linked.Task));

                WeLinkMsg.PropertiesProperty(postId, Post(postId), true);
                for (int i = 0; i < 40 && copies.Count < 3; i++)
                {
                    await Task.Delay(100);
                }
                Assert.True(copies.Count >= 3, "first send and two resends, got " + copies.Count);

                await peer.PublishAsync(Message("propertiesReply", PostReply(postId)), CancellationToken.None);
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

        [Fact]
        public async Task PostReplyStopsOnlyTheResendOfItsOwnPost()
        {
            string first = Guid.NewGuid().ToString("N"), second = Guid.NewGuid().ToString("N");
            var copies = new ConcurrentDictionary<string, int>();
            var linked = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            IMqttClient peer = await PeerAsync("properties", p =>
            {
                string id = p.Contains(first) ? first : p.Contains(second) ? second : null;
                if (id == null)
                {
                    linked.TrySetResult(true);
                }
                else
                {
                    copies.AddOrUpdate(id, 1, (key, count) => count + 1);
                }
            });
            try
            {
                Assert.True(await LinkUp(linked.Task));
                WeLinkMsg.PropertiesProperty(first, Post(first), true);
                WeLinkMsg.PropertiesProperty(second, Post(second), true);
                for (int i = 0; i < 40 && (copies.GetOrAdd(first, 0) < 2 || copies.GetOrAdd(second, 0) < 2); i++)
                {
                    await Task.Delay(100);
                }

                await peer.PublishAsync(Message("propertiesReply", PostReply(second)), CancellationToken.None);
                int firstAtReply = copies[first], secondAtReply = copies[second];
                await Task.Delay(3000);
                // One resend of the second may already have been under way when its reply came;
                // the first, still unanswered, goes on being resent.
                Assert.InRange(copies[second], secondAtReply, secondAtReply + 1);
                Assert.True(copies[first] >= firstAtReply + 2, "the unanswered post is no longer resent");
            }
            finally
            {
                await peer.DisconnectAsync(MqttClientDisconnectOptionsReason.NormalDisconnection);
            }
        }
    }
}
