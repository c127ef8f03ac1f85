using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Velvirex.Helper
{
    public static class DeviceUtil
    {
        public static string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>True when Windows apps use the dark theme (AppsUseLightTheme is 0).</summary>
        public static bool IsWindowsDarkMode()
        {
            return "0".Equals(RegistryUtil.Read("Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", "1"));
        }

        /// <summary>The first TCP port from startPort on that no listener or connection of this PC holds; -1 when none is left.</summary>
        public static int GetFirstAvailablePort(int startPort)
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            HashSet<int> used = new HashSet<int>(properties.GetActiveTcpListeners().Select(endPoint => endPoint.Port));
            used.UnionWith(properties.GetActiveTcpConnections().Select(connection => connection.LocalEndPoint.Port));
            for (int port = startPort; port <= 65535; port++)
            {
                if (!used.Contains(port))
                {
                    return port;
                }
            }
            return -1;
        }
    }
}
