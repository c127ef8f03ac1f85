/*
 * Wraps native mDNS discovery in mDNSDiscovery.dll. Each discovery session is started and stopped
 * by a caller-chosen id, and the found and lost callbacks are passed to the native side once, on
 * the first start. ServiceInfo is a plain data holder with no behavior shown here.
 */
using System.Collections.Generic;
using Velvirex.ConnectCore.mDNS.Interface;
using System.Net;
using System.Runtime.InteropServices;
using Makaretu.Dns;

namespace Velvirex.ConnectCore.mDNS
{
    public class ServiceInfo
    {
        public string ServiceName { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public Dictionary<string, string> TXTRecords { get; set; }
    }


    public class MdnsScanner : ILanDnsDiscovery
    {
        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool startDiscovery(string id,string serviceName,string serviceType);

        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void stopDiscovery(string id);

        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void setServiceLostCallback(ServiceLostCallback callback);

        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void setServiceFoundCallback(ServiceFoundCallback callback);

        /// <summary>
        /// Handlers must be attached before the first StartServiceDiscovery. The native side
        /// receives the delegate value current at that moment, and later subscriptions create new
        /// delegates it never sees.
        /// </summary>
        public event ServiceFoundCallback OnServiceFound;
        public event ServiceLostCallback OnServiceLost;

        /// <summary>
        /// Makes sure the callbacks are registered only once per instance, however many discoveries
        /// are started.
        /// </summary>
        private volatile bool isCallbackSet = false;

        public void StartServiceDiscovery(string uuid, string serviceName, string serviceType)
        {
            // The session is started before the callbacks are registered.
            startDiscovery(uuid, serviceName, serviceType);
            if(!isCallbackSet)
            {
                isCallbackSet = true;
                setServiceFoundCallback(OnServiceFound);
                setServiceLostCallback(OnServiceLost);
            }
        }

        public void StopServiceDiscovery(string uuid)
        {
            // Stops only the session started under this id; the registered callbacks stay in
            // place.
            stopDiscovery(uuid);
        }
    }
}
