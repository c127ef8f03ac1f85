// Stand-in for MQTTnet.Client options, event args and disconnect reason (MQTTnet 4).
using System;

namespace MQTTnet.Client
{
    public class MqttClientOptions
    {
        public string Server { get; set; }
        public int Port { get; set; } = 1883;
        public TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(15);
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithTcpServer(string server, int port) { options.Server = server; options.Port = port; return this; }
        public MqttClientOptionsBuilder WithKeepAlivePeriod(TimeSpan period) { options.KeepAlivePeriod = period; return this; }
        public MqttClientOptions Build() => options;
    }

    public class MqttClientConnectedEventArgs : EventArgs
    {
    }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessage ApplicationMessage { get; set; }
    }

    /// <summary>MQTT 3.1.1 DISCONNECT carries no reason; the value is accepted and not sent.</summary>
    public enum MqttClientDisconnectOptionsReason
    {
        NormalDisconnection = 0
    }
}
