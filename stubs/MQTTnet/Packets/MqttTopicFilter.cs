// Stand-in for MQTTnet.Packets.MqttTopicFilter (MQTTnet 4): a topic filter subscribed at QoS 0.
namespace MQTTnet.Packets
{
    public class MqttTopicFilter
    {
        public string Topic { get; set; }
    }
}
