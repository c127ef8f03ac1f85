using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velvirex.Helper
{
    public static class TcpUtil
    {
        /// <summary>Listens on the address and port until one client connects, and returns that client.</summary>
        public static async Task<TcpClient> CreateTcpServer(IPAddress address, int port)
        {
            TcpListener listener = new TcpListener(address, port);
            listener.Start();
            try
            {
                return await listener.AcceptTcpClientAsync();
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
