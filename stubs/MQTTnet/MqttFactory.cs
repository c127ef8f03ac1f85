// Stand-in for MQTTnet's factory, application message and topic filter builders (MQTTnet 4).
using System.Text;
using MQTTnet.Client;
using MQTTnet.Packets;

namespace MQTTnet
{
    public class MqttFactory
    {
        public IMqttClient CreateMqttClient() => new MqttClient();
    }

    public class MqttApplicationMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        private readonly MqttApplicationMessage message = new MqttApplicationMessage { Payload = new byte[0] };

        public MqttApplicationMessageBuilder WithTopic(string topic) { message.Topic = topic; return this; }
        public MqttApplicationMessageBuilder WithPayload(string payload) => WithPayload(Encoding.UTF8.GetBytes(payload ?? ""));
        public MqttApplicationMessageBuilder WithPayload(byte[] payload) { message.Payload = payload ?? new byte[0]; return this; }
        public MqttApplicationMessage Build() => message;
    }

    public class MqttTopicFilterBuilder
    {
        private readonly MqttTopicFilter filter = new MqttTopicFilter();

        public MqttTopicFilterBuilder WithTopic(string topic) { filter.Topic = topic; return this; }
        public MqttTopicFilter Build() => filter;
    }
}
