using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.Helper.Socket.WebSocket;
using Xunit;

namespace HelperTests
{
    public class WebSocketServerTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task HandshakeCompletesAndTextReachesTheHandler()
        {
            int port = FreePort();
            var server = new WeLinkWebSocketServer(port);
            var received = new TaskCompletionSource<string>();
            server.OnMessage += (session, bytes, length) => received.TrySetResult(Encoding.UTF8.GetString(bytes, 0, length));
            server.Start();
            try
            {
                using (var client = new ClientWebSocket())
                {
                    await client.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/ws"), CancellationToken.None);
                    Assert.Equal(WebSocketState.Open, client.State);

                    var text = Encoding.UTF8.GetBytes("{\"ReqType\":1}");
                    await client.SendAsync(new ArraySegment<byte>(text), WebSocketMessageType.Text, true, CancellationToken.None);

                    var done = await Task.WhenAny(received.Task, Task.Delay(10000));
                    Assert.Same(received.Task, done);
                    Assert.Equal("{\"ReqType\":1}", await received.Task);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
