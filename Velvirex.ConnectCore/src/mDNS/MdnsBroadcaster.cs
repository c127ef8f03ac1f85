/*
 * Hands service advertising to the native mDNSDiscovery.dll under the fixed id "uuid_1", passing
 * one JSON descriptor. A managed Makaretu.Dns multicast service is started alongside only to
 * listen for other instances of the same type. StartBroadcasting sends no discovery query, so
 * discovery events follow only after QueryService. StopBroadcasting stops the native advertising
 * with the same id and then the managed service.
 */
using Newtonsoft.Json;
using System;
using Velvirex.ConnectCore.mDNS.Interface;
using Makaretu.Dns;
using Velvirex.Helper;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;

namespace Velvirex.ConnectCore.mDNS
{
    public class MdnsBroadcaster : ILanDnsBroadcaster
    {
        private MulticastService _multicastService;
        private ServiceDiscovery _serviceDiscovery;
        ServiceProfile serviceProfile;
        private string _serviceType;
        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool startBroadcast(string id, string serviceJosn);

        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void stopBroadcast(string id);
        [DllImport("mDNSDiscovery.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern string getBroadcastingFullName(string id);
        string fullServiceName = "";

        public MdnsBroadcaster()
        {
        }

        public void StartBroadcasting(string wifiIpAddress, UInt16 port, string serviceName, string serviceType, Dictionary<string, int> services, byte[] advData)
        {
            // The full name is composed as name.type.local. For example, "dev" and "_x._tcp" give
            // "dev._x._tcp.local".
            fullServiceName = serviceName + "." + serviceType + ".local";
            Dictionary<string, string> extra = new Dictionary<string, string>();
            string servicesJson = Newtonsoft.Json.JsonConvert.SerializeObject(services);
            extra.Add("cmdSvc", servicesJson);
            string advDataHexStr = ByteArrayToHexString(advData);
            extra.Add("advData", advDataHexStr);
            // Serializes to {"port":…,"fullName":…,"extInfo":{"cmdSvc":…,"advData":…}}, where
            // cmdSvc is itself a JSON string nested as text.
            var bleStruct = new { port = port, fullName = fullServiceName, extInfo = extra };
            string advJson = Newtonsoft.Json.JsonConvert.SerializeObject(bleStruct);
            // The same fixed id must be passed to stopBroadcast to end this advertisement.
            startBroadcast("uuid_1", advJson);
            _multicastService = new MulticastService(null);
            _serviceDiscovery = new ServiceDiscovery(_multicastService);
            _serviceType = serviceType;
            // Starting the service and attaching the handler issues no query; instances are
            // reported only after QueryService sends one.
            _multicastService.Start();
            _serviceDiscovery.ServiceInstanceDiscovered += ServiceInstanceDiscovered;
        }
        string ByteArrayToHexString(byte[] bytes)
        {
            // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF". The
            // builder is sized to exactly twice the byte count.
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.AppendFormat("{0:X2}", b); // 格式化为两位十六进制字符，并追加到StringBuilder
            }
            return sb.ToString();
        }

        public void QueryService(string serviceType)
        {
            try
            {
                _serviceDiscovery?.QueryServiceInstances(serviceType);
            }
            catch (Exception ex)
            {
                Log.E($"QueryService Error {ex}");
            }
        }

        public void StopBroadcasting()
        {
            // Stops the native advertisement started under the same fixed id.
            stopBroadcast("uuid_1");
            if (_serviceDiscovery != null)
            {
                _serviceDiscovery.ServiceInstanceDiscovered -= ServiceInstanceDiscovered;
            }
            if (serviceProfile != null)
            {
                _serviceDiscovery?.Unadvertise(serviceProfile);
            }

            _multicastService?.Stop();
        }

        public string GetBroadcastingFullName()
        {
            // Empty until StartBroadcasting has composed the name.
            return fullServiceName;
        }
        /// <summary>
        /// Same filter and follow-up ANY query as the multicast-only broadcaster, serialized per
        /// instance by the Synchronized lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ServiceInstanceDiscovered(object sender, ServiceInstanceDiscoveryEventArgs e)
        {
            string needFind = _serviceType + ".local";
            if (!e.ServiceInstanceName.ToString().Contains(needFind))
            {
                return;
            }
            _multicastService.SendQuery(e.ServiceInstanceName, DnsClass.IN, DnsType.ANY);
        }
    }
}
