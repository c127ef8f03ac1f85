/*
 * Connects one shared MQTT client to a broker at a fixed local address and port, publishes string
 * or byte payloads to given topics, and turns messages on five fixed topics into typed model
 * events. The constructor starts the connection. Once the broker accepts it, the connected handler
 * subscribes to the five topics and attaches the receive handler, which decodes each payload as
 * UTF-8 JSON and raises the event for that topic. A property post can be marked for resending: its
 * id and payload sit in a shared bag that a background loop rereads each second, and a matching
 * postReply on the reply topic removes it, which ends the loop.
 */
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Packets;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.Helper;
using Velvirex.Helper.Socket.Models.WeLinkJson.Server;
using Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels;

namespace Velvirex.CommunicatingModule.LinkCom
{
    public class MqttLinkCom
    {
        /// <summary>
        /// Created and wired in InitMqttClient; every publish and subscription, and the resend
        /// loop, go through this one client.
        /// </summary>
        private IMqttClient mqttClient;

        /// <summary>
        /// Double-checked lock: the outer null test skips locking once an instance exists, and the
        /// inner test stops two threads that both saw null from each building a client. The public
        /// constructor still lets callers create further, separate clients.
        /// </summary>
        public static MqttLinkCom Instance
        {
            get 
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new MqttLinkCom();
                        }
                    }
                }
                return _instance; 
            }
        }

        /// <summary>
        /// Broker endpoint, read only when InitMqttClient builds the connect options.
        /// </summary>
        private string serverIp = "127.0.0.1";
        private int serverPort = 1883;

        /// <summary>
        /// The receive handler compares incoming topics with these strings by exact equality, so a
        /// topic that differs in any character is ignored.
        /// </summary>
        private string serviceTopic = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/service";
        private string serviceReplyTopic = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/serviceReply";
        private string eventTopic = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/event";
        private string propertiesTopic = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/properties";
        private string propertiesReplyTopic = "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/propertiesReply";

        public event ReceiveRequestEvent requestMsgEvent;
        public event ReceiveResponseEvent responseMsgEvent;
        public event ReceiveEventEvent eventMsgEvent;
        public event ReceivePropertiesEvent propertiesMsgEvent;
        public event ReceivePropertiesReplyEvent propertiesReplyMsgEvent;

        /// <summary>
        /// Property posts waiting for a postReply. The resend loop and RemoveProperty lock on the
        /// bag itself, so a resend lookup never runs while RemoveProperty has entries taken out.
        /// </summary>
        private ConcurrentBag<MsgProperty> propertyIDList = new ConcurrentBag<MsgProperty>();

        /// <summary>
        /// InitMqttClient is async void, so the constructor returns before the connection exists;
        /// sends made before then are dropped by ClientPublish's IsConnected check, yet still
        /// return 1.
        /// </summary>
        public MqttLinkCom()
        {
            InitMqttClient();
        }

        /// <summary>
        /// Disconnect is async void and is not awaited here, so the finalizer can return before the
        /// disconnect finishes.
        /// </summary>
        ~MqttLinkCom() {

            Disconnect();
        }

        /// <summary>
        /// Returns 1 when starting the publish does not throw and -1 otherwise; ClientPublish
        /// catches and logs broker errors itself, so a failed publish still reports 1.
        /// </summary>
        public int SendMsg(string topic, string payload)
        {
            MqttApplicationMessage message = new MqttApplicationMessageBuilder()
                                            .WithTopic(topic)
                                            .WithPayload(payload)
                                            .Build();

            try
            {
                ClientPublish(message);
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Same flow as the string overload, with the payload sent as raw bytes.
        /// </summary>
        public int SendMsg(string topic, byte[] payload)
        {
            MqttApplicationMessage message = new MqttApplicationMessageBuilder()
                                            .WithTopic(topic)
                                            .WithPayload(payload)
                                            .Build();

            try
            {
                ClientPublish(message);
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// With isPost true, the payload is also resent to propertiesTopic, whatever the topic
        /// argument was, once per second while the client stays connected. Resending stops when a
        /// postReply with the same id removes the entry or after 15 resends.
        /// </summary>
        public int SendMsg(string id, string topic, string payload, bool isPost = false)
        {
            MqttApplicationMessage message = new MqttApplicationMessageBuilder()
                                           .WithTopic(topic)
                                           .WithPayload(payload)
                                           .Build();

            try
            {
                ClientPublish(message);

                if (isPost) 
                {
                    propertyIDList.Add(new MsgProperty()
                    {
                        id = id,
                        payload = payload,
                    });
                    Task.Run(() =>
                    {
                        // Resend budget. Example: with no reply, resends go out at about 1 s, 2 s
                        // … 15 s; on the 16th pass resultID is 0 and the loop breaks.
                        int resultID = 15;
                        while (mqttClient.IsConnected)
                        {
                            // The wait comes before each check, so a reply that arrives within the
                            // first second prevents any resend.
                            Task.Delay(1000).Wait();
                            MsgProperty property;
                            lock (propertyIDList)
                            {
                                // Matches the first entry with this id; once RemoveProperty has
                                // dropped it, property is null and the loop ends.
                                property = propertyIDList.FirstOrDefault(p => p.id.Equals(id));
                            }
                            if (property != null && resultID > 0)
                            {
                                MqttApplicationMessage secondMessage = new MqttApplicationMessageBuilder()
                                          .WithTopic(propertiesTopic)
                                          .WithPayload(property.payload)
                                          .Build();
                                try
                                {
                                    ClientPublish(secondMessage);
                                }
                                catch (Exception)
                                {
                                    break;
                                }
                                resultID--;
                            }
                            else
                            {
                                break;
                            }
                        }
                    });
                }
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// The keep-alive period is 5 seconds. A connect failure is only logged, and
        /// MqttClient_DisconnectedAsync does nothing, so this class makes no further connect
        /// attempt.
        /// </summary>
        private async void InitMqttClient()
        {
            var mqttFactory = new MqttFactory();

            mqttClient = mqttFactory.CreateMqttClient();

            // Handlers are attached before ConnectAsync so the connected event, which does the
            // subscribing, cannot be missed.
            mqttClient.DisconnectedAsync += MqttClient_DisconnectedAsync;

            mqttClient.ConnectedAsync += MqttClient_ConnectedAsync;

            var mqttClientOptions = new MqttClientOptionsBuilder()
                           .WithTcpServer(serverIp, serverPort) // Port is optional
                           .WithKeepAlivePeriod(TimeSpan.FromSeconds(5))
                           .Build();

            try
            {
                await mqttClient.ConnectAsync(mqttClientOptions, CancellationToken.None);
            }
            catch (Exception ex)
            {
                Log.E("InitMqttClient MqttClient Connect Exception! {0}", ex);
            }
        }

        /// <summary>
        /// Does nothing when the client is not connected. Callers do not await it, so they cannot
        /// see whether the publish succeeded.
        /// </summary>
        private async void ClientPublish(MqttApplicationMessage applicationMessage)
        {
            if (mqttClient.IsConnected)
            {
                try
                {
                    await mqttClient.PublishAsync(applicationMessage, CancellationToken.None);
                }
                catch (System.Exception ex)
                {
                    Log.E("MqttClient PublishAsync Error! {0}", ex);
                }

            }
        }

        private async void Disconnect()
        {
            MqttClientDisconnectOptionsReason reason = MqttClientDisconnectOptionsReason.NormalDisconnection;

            await mqttClient.DisconnectAsync(reason);
        }

        /// <summary>
        /// Each branch decodes the payload as UTF-8 JSON into its topic's model and raises the
        /// matching event, skipping events that have no handlers; messages on any other topic are
        /// returned from with no action.
        /// </summary>
        private Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
        {
            string topic = arg.ApplicationMessage.Topic.ToString();
            byte[] payload = arg.ApplicationMessage.Payload;
            if (topic.Equals(serviceTopic))
            {
                RequestModel requestModel =
                JsonConvert.DeserializeObject<RequestModel>(Encoding.UTF8.GetString(payload));

                requestMsgEvent?.Invoke(requestModel);
            }
            else if (topic.Equals(serviceReplyTopic))
            {
                ResponseModel responseModel =
                JsonConvert.DeserializeObject<ResponseModel>(Encoding.UTF8.GetString(payload));
                responseMsgEvent?.Invoke(responseModel);
            }
            else if (topic.Equals(eventTopic))
            {
                EventModel eventModel =
                JsonConvert.DeserializeObject<EventModel>(Encoding.UTF8.GetString(payload));
                eventMsgEvent?.Invoke(eventModel);
            }
            else if (topic.Equals(propertiesTopic))
            {
                PropertiesModel propertiesModel =
                JsonConvert.DeserializeObject<PropertiesModel>(Encoding.UTF8.GetString(payload));
                propertiesMsgEvent?.Invoke(propertiesModel);
            }
            else if (topic.Equals(propertiesReplyTopic))
            {
                PropertiesReplyModel packet =
                JsonConvert.DeserializeObject<PropertiesReplyModel>(Encoding.UTF8.GetString(payload));

                // Only postReply messages stop a resend loop; other methods on this topic are just
                // passed on to listeners.
                if (packet.method.Equals("property.postReply")) {
                    MsgProperty property = propertyIDList.FirstOrDefault(p => p.id.Equals(packet.id));
                    if (property != null) {
                        // Only the entry found for packet.id is removed; the others are put back.
                        RemoveProperty(property);
                    }
                }
                // Raised for every propertiesReply packet, whether or not a pending entry was
                // found.
                propertiesReplyMsgEvent?.Invoke(packet);
            }
            return Task.CompletedTask;
        }

        private Task MqttClient_ConnectedAsync(MqttClientConnectedEventArgs arg)
        {
            Log.D("MqttClient_ConnectedAsync -- Mqtt客户端连接成功");

            // Subscribing happens each time the connected event fires; the SubscribeAsync calls
            // are started without being awaited.
            if (mqttClient.IsConnected)
            {
                MqttTopicFilter serviceTopicFilter = new MqttTopicFilterBuilder().WithTopic(serviceTopic).Build();

                MqttTopicFilter serviceReplyTopicFilter = new MqttTopicFilterBuilder().WithTopic(serviceReplyTopic).Build();

                MqttTopicFilter eventTopicFilter = new MqttTopicFilterBuilder().WithTopic(eventTopic).Build();

                MqttTopicFilter propertiesTopicFilter = new MqttTopicFilterBuilder().WithTopic(propertiesTopic).Build();

                MqttTopicFilter propertiesReplyTopicFilter = new MqttTopicFilterBuilder().WithTopic(propertiesReplyTopic).Build();

                mqttClient.SubscribeAsync(serviceTopicFilter);

                mqttClient.SubscribeAsync(serviceReplyTopicFilter);

                mqttClient.SubscribeAsync(eventTopicFilter);

                mqttClient.SubscribeAsync(propertiesTopicFilter);

                mqttClient.SubscribeAsync(propertiesReplyTopicFilter);

                // Attached only here, so no application message is dispatched before the first
                // successful connect.
                mqttClient.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completes at once; no reconnect is attempted.
        /// </summary>
        private Task MqttClient_DisconnectedAsync(MqttClientDisconnectedEventArgs arg)
        {
            return Task.CompletedTask;
        }

        private static MqttLinkCom _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// ConcurrentBag has no remove by item, so TryTake pulls entries until it takes target. The
        /// &amp;&amp; skips adding target, so it is dropped, and the other entries pulled out are
        /// added back. If target is absent, every entry is taken and re-added. Example: bag
        /// {A,B,C}, target B, take order C then B: C is kept and re-added, and B is discarded.
        /// </summary>
        private void RemoveProperty(MsgProperty target)
        {
            lock (propertyIDList)
            {
                List<MsgProperty> others = new List<MsgProperty>();
                MsgProperty taken;
                while (propertyIDList.TryTake(out taken) && !ReferenceEquals(taken, target))
                {
                    others.Add(taken);
                }
                foreach (MsgProperty other in others)
                {
                    propertyIDList.Add(other);
                }
            }
        }

        /// <summary>
        /// One pending post: id is matched against incoming postReply ids, and payload is what the
        /// resend loop publishes.
        /// </summary>
        private class MsgProperty
        {
            public String id { get; set; }
            public String payload { get; set; }
        }

        /// <summary>
        /// 接收请求命令事件
        /// </summary>
        /// <param name="requestModel"></param>
        public delegate void ReceiveRequestEvent(RequestModel requestModel);

        /// <summary>
        /// 接收应答命令事件
        /// </summary>
        /// <param name="responseModel"></param>
        public delegate void ReceiveResponseEvent(ResponseModel responseModel);

        /// <summary>
        /// 接收事件
        /// </summary>
        /// <param name="eventModel"></param>
        public delegate void ReceiveEventEvent(EventModel eventModel);

        /// <summary>
        /// 接收属性事件
        /// </summary>
        /// <param name="propertiesModel"></param>
        public delegate void ReceivePropertiesEvent(PropertiesModel propertiesModel);


        /// <summary>
        /// 接收属性应答事件
        /// </summary>
        /// <param name="propertiesReplyModel"></param>
        public delegate void ReceivePropertiesReplyEvent(PropertiesReplyModel propertiesReplyModel);
    }
}
