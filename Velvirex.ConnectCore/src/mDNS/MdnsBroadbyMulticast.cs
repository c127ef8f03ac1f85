/*
 * Advertises a DNS-SD service over multicast DNS with Makaretu.Dns on the network interface that
 * owns the given IPv4 address, and looks for other instances of the same service type.
 * StartBroadcasting builds the profile with 20-second record TTLs and two TXT properties,
 * advertises it, starts the service, hooks discovery and sends a first query. Each discovered
 * instance of the type triggers an ANY query for its records. QueryService and StopBroadcasting
 * null-check the fields that StartBroadcasting creates.
 */
using Makaretu.Dns;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using Velvirex.ConnectCore.mDNS.Interface;
using Velvirex.Helper;

namespace Velvirex.ConnectCore.mDNS
{
    public class MdnsBroadbyMulticast : ILanDnsBroadcaster
    {
        private MulticastService _multicastService;
        private ServiceDiscovery _serviceDiscovery;
        ServiceProfile serviceProfile;
        private string _serviceType;

        private const int DiscoveryTimeoutMilliseconds = 2000;
        private volatile bool _hasStop = false;

        public MdnsBroadbyMulticast()
        {
        }
        public void StartBroadcasting(string wifiIpAddress, UInt16 port, string serviceName, string serviceType, Dictionary<string, int> services, byte[] advData)
        {
            // Uses only interfaces that are up and have an IPv4 unicast address whose text equals
            // wifiIpAddress exactly.
            _multicastService = new MulticastService(interfaces =>
               interfaces.Where(ni =>
                   ni.GetIPProperties().UnicastAddresses.Any(ua => ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ua.Address.ToString() == wifiIpAddress) &&
                               ni.OperationalStatus == OperationalStatus.Up));
            _serviceDiscovery = new ServiceDiscovery(_multicastService);
            _serviceType = serviceType;
            // IPAddress.Parse throws FormatException for an invalid address before anything is
            // advertised or started.
            serviceProfile = new ServiceProfile(serviceName, serviceType, port, new List<IPAddress> { IPAddress.Parse(wifiIpAddress) });
            // 设置 SRV、TXT 和地址记录的 TTL 为 20 秒
            foreach (var record in serviceProfile.Resources)
            {
                // All SRV, TXT and address records get a 20-second TTL, so caches holding them
                // expire 20 s after their last refresh.
                if (record is SRVRecord srvRecord)
                {
                    srvRecord.TTL = TimeSpan.FromSeconds(20);
                }
                if (record is TXTRecord twtRecord)
                {
                    twtRecord.TTL = TimeSpan.FromSeconds(20);
                }
                if (record is AddressRecord addrRecord)
                {
                    addrRecord.TTL = TimeSpan.FromSeconds(20);
                }
            }
            // cmbSvc holds the services map as JSON, such as {"a":1}. advData holds the bytes as
            // uppercase hex without separators: BitConverter's "0A-FF" becomes "0AFF".
            string servicesJson = Newtonsoft.Json.JsonConvert.SerializeObject(services);
            serviceProfile.AddProperty("cmbSvc", servicesJson);
            string advDataHexStr = BitConverter.ToString(advData).Replace("-", "");
            serviceProfile.AddProperty(nameof(advData), advDataHexStr);

            // The profile is advertised and the service started before the discovery handler is
            // attached and the first query goes out.
            _serviceDiscovery.Advertise(serviceProfile);
            _multicastService.Start();
            _serviceDiscovery.ServiceInstanceDiscovered += ServiceInstanceDiscovered;
            _serviceDiscovery.QueryServiceInstances(serviceType);
        }

        public void StopBroadcasting()
        {

            // Each step is skipped when StartBroadcasting never ran, because every field is
            // null-checked.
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
        public string GetBroadcastingFullName(){
            // Null before StartBroadcasting has built a profile.
            return serviceProfile?.FullyQualifiedName.ToString();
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
        /// <summary>
        /// Synchronized locks on the instance, so discovery events are handled one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ServiceInstanceDiscovered(object sender, ServiceInstanceDiscoveryEventArgs e)
        {
            // Only names containing the type plus ".local" pass. For example, type "_x._tcp"
            // requires "_x._tcp.local".
            string needFind = _serviceType + ".local";
            if (!e.ServiceInstanceName.ToString().Contains(needFind))
            {
                return;
            }
            _multicastService.SendQuery(e.ServiceInstanceName, DnsClass.IN, DnsType.ANY);
        }
    }
}
