/*
 * Holds the IP address, port and service name for one TCP server, all passed to the constructor
 * and settable later.
 */
namespace Velvirex.Helper.TCCP.Models.Local
{
    /// <summary>
    /// TCP服务器配置类
    /// </summary>
    class TccpServerConfig
    {
        public TccpServerConfig(string ip, int port, string serviceName)
        {
            this.ip = ip;
            this.port = port;
            this.serviceName = serviceName;
        }

        public string ip { get; set; }
        public int port { get; set; }
        public string serviceName { get; set; }
       
    }
}
