using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Velvirex.Helper;
using Velvirex.Helper.Socket.WebSocket;
using Xunit;

namespace HelperTests
{
    public class WebSocketServerTests
    {
        /// <summary>A masked client frame (mask key 0, so the payload goes as it is).</summary>
        private static byte[] Frame(byte first, string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            var frame = new MemoryStream();
            frame.WriteByte(first);
            frame.WriteByte((byte)(0x80 | payload.Length));
            frame.Write(new byte[4], 0, 4);
            frame.Write(payload, 0, payload.Length);
            return frame.ToArray();
        }

        [Fact]
        public void MessagesSplitAcrossReadsOrFramesArriveWhole()
        {
            int port = DeviceUtil.GetFirstAvailablePort(47000);
            var server = new WeLinkWebSocketServer(port);
            var messages = new BlockingCollection<string>();
            server.OnMessage += (session, data, length) => messages.Add(Encoding.UTF8.GetString(data, 0, length));
            server.Start();
            TcpClient client = null;
            for (int i = 0; client == null && i < 100; i++)
            {
                try { client = new TcpClient("127.0.0.1", port) { NoDelay = true }; }
                catch (SocketException) { Thread.Sleep(20); }
            }
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] handshake = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: pc\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\n\r\n");
                stream.Write(handshake, 0, handshake.Length);
                var reader = new StreamReader(stream, Encoding.ASCII);
                Assert.StartsWith("HTTP/1.1 101", reader.ReadLine());

                // A frame whose header comes in one read and its mask and payload in the next.
                byte[] split = Frame(0x81, "hello");
                stream.Write(split, 0, 2);
                Thread.Sleep(200);
                stream.Write(split, 2, split.Length - 2);
                Assert.True(messages.TryTake(out string whole, 5000));
                Assert.Equal("hello", whole);

                // A text frame without FIN, then the final continuation frame.
                byte[] start = Frame(0x01, "wor"), end = Frame(0x80, "ld");
                stream.Write(start, 0, start.Length);
                stream.Write(end, 0, end.Length);
                Assert.True(messages.TryTake(out string joined, 5000));
                Assert.Equal("world", joined);
            }
            finally
            {
                client?.Close();
                server.Stop();
            }
        }
    }
}
