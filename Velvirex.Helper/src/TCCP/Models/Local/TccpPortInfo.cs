/*
 * Bundles a connected TcpClient with the service name and port it serves, and opens the client's
 * stream once so that Reader, Writer and stream all work on the same NetworkStream.
 */
using System.IO;
using System.Net.Sockets;

namespace Velvirex.Helper.TCCP.Models.Local
{
    class TccpPortInfo
    {
        private TcpClient _tcpClient { get; set; }
        private NetworkStream _clientStream { get; set; }
        private BinaryReader _reader { get; set; }
        private BinaryWriter _writer { get; set; }
        private string _serviceName;
        private int _port;

        public TccpPortInfo(TcpClient tcpClient, string serviceName, int port)
        {
            _tcpClient = tcpClient;
            // GetStream needs a connected client and throws otherwise, so construct this only
            // after the connection succeeds.
            _clientStream = tcpClient.GetStream();
            _reader = new BinaryReader(_clientStream);
            _writer = new BinaryWriter(_clientStream);
            _serviceName = serviceName;
            _port = port;
        }

        public string ServiceName{ get { return _serviceName; } }
        public int Port { get { return _port; } }

        public BinaryReader Reader { get { return _reader; }  }

        public BinaryWriter Writer { get { return _writer; } }

        public NetworkStream stream { get { return _clientStream; } }

    }
}
