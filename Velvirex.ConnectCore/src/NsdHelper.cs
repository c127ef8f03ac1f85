using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Makaretu.Dns;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;

namespace Velvirex.ConnectCore
{
    /// <summary>
    /// DNS-SD search (mDNS, UDP 5353) for a TCP service on the local networks: the phone
    /// announces "_&lt;name&gt;._tcp" with its TCCP port, and the TXT key "connectType" gives the
    /// NSD_CONNECT_TYPE number (none: NSD_CONNECT_NONE). Each instance found is reported once per search.
    /// </summary>
    public class NsdHelper
    {
        private static readonly Lazy<NsdHelper> instance = new Lazy<NsdHelper>(() => new NsdHelper());
        public static NsdHelper Instance => instance.Value;

        public static NsdHelper NewInstantce()
        {
            return new NsdHelper();
        }

        public delegate void NsdSearchedSuccessEvent(string ip, int port, TCCPConstant.NSD_CONNECT_TYPE connectType);
        public event NsdSearchedSuccessEvent OnNsdSearchedSuccess;

        private readonly object searchLock = new object();
        private MulticastService mdns;
        private ServiceDiscovery serviceDiscovery;
        private readonly Dictionary<DomainName, SRVRecord> services = new Dictionary<DomainName, SRVRecord>();
        private readonly Dictionary<DomainName, TCCPConstant.NSD_CONNECT_TYPE> connectTypes = new Dictionary<DomainName, TCCPConstant.NSD_CONNECT_TYPE>();
        private readonly Dictionary<DomainName, string> addresses = new Dictionary<DomainName, string>();
        private readonly HashSet<DomainName> reported = new HashSet<DomainName>();

        public void Search(string serviceName)
        {
            SearchStop();
            lock (searchLock)
            {
                Log.DTag("NSD", "NsdHelper Search {0}", serviceName);
                MulticastService multicast = new MulticastService();
                mdns = multicast;
                serviceDiscovery = new ServiceDiscovery(multicast);
                multicast.AnswerReceived += (sender, e) => OnMessage(e.Message);
                serviceDiscovery.ServiceInstanceDiscovered += (sender, e) =>
                {
                    OnMessage(e.Message);
                    multicast.SendQuery(e.ServiceInstanceName, type: DnsType.SRV);
                    multicast.SendQuery(e.ServiceInstanceName, type: DnsType.TXT);
                };
                multicast.Start();
                serviceDiscovery.QueryServiceInstances("_" + serviceName + "._tcp");
            }
        }

        public void SearchStop()
        {
            MulticastService stoppedMdns;
            ServiceDiscovery stoppedDiscovery;
            lock (searchLock)
            {
                stoppedMdns = mdns;
                stoppedDiscovery = serviceDiscovery;
                serviceDiscovery = null;
                mdns = null;
                services.Clear();
                connectTypes.Clear();
                addresses.Clear();
                reported.Clear();
            }
            // Stopped outside the lock: a message being handled on the receive thread waits for it.
            stoppedDiscovery?.Dispose();
            stoppedMdns?.Stop();
        }

        private void OnMessage(Message message)
        {
            List<Tuple<string, int, TCCPConstant.NSD_CONNECT_TYPE>> found = new List<Tuple<string, int, TCCPConstant.NSD_CONNECT_TYPE>>();
            lock (searchLock)
            {
                foreach (ResourceRecord record in message.Answers.Concat(message.AdditionalRecords))
                {
                    if (record is SRVRecord srv)
                    {
                        services[srv.Name] = srv;
                    }
                    else if (record is TXTRecord txt)
                    {
                        string value = txt.Strings.FirstOrDefault(s => s.StartsWith("connectType="))?.Substring("connectType=".Length);
                        connectTypes[txt.Name] = int.TryParse(value, out int type) ? (TCCPConstant.NSD_CONNECT_TYPE)type : TCCPConstant.NSD_CONNECT_TYPE.NSD_CONNECT_NONE;
                    }
                    else if (record is ARecord a && a.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        addresses[a.Name] = a.Address.ToString();
                    }
                }
                foreach (KeyValuePair<DomainName, SRVRecord> service in services)
                {
                    if (!reported.Contains(service.Key) && addresses.TryGetValue(service.Value.Target, out string ip))
                    {
                        reported.Add(service.Key);
                        connectTypes.TryGetValue(service.Key, out TCCPConstant.NSD_CONNECT_TYPE connectType);
                        found.Add(Tuple.Create(ip, (int)service.Value.Port, connectType));
                    }
                }
            }
            foreach (Tuple<string, int, TCCPConstant.NSD_CONNECT_TYPE> service in found)
            {
                Log.DTag("NSD", "NsdHelper found ip:{0}, port:{1}, connectType:{2}", service.Item1, service.Item2, service.Item3);
                OnNsdSearchedSuccess?.Invoke(service.Item1, service.Item2, service.Item3);
            }
        }
    }
}
