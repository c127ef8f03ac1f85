/*
 * Discovers and advertises peers on the local network over mDNS and negotiates connections with
 * them over WebSocket. Initializer reads the local device address, builds the advertising payload,
 * opens a WebSocket server whose status event supplies the HandShake port, and starts scanning;
 * that event and NetworkAddressChangedCallback keep one broadcaster per active IPv4 address.
 * Scanner callbacks validate each found record's TXT fields and store accepted peers in serviceMap
 * by their 6-byte address, and a 5-second poll pings them on /ping to confirm or drop them.
 * Incoming WebSocket requests are answered Ready, then Accepted, Rejected or timed out according
 * to ConnectionMap, which MDnsTcpRequestById updates, while ConnectToDeviceAsync connects out to a
 * peer found among the recorded raw records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading;

using Velvirex.ConnectCore.NFBD;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Velvirex.Helper.Socket;
using Velvirex.Helper.Socket.WebSocket;
using Velvirex.ConnectCore.mDNS.Interface;
using Velvirex.Dictionary.Entity;
using Velvirex.ConnectCore.mDNS;

namespace Velvirex.ConnectCore.mDNS
{
    public class DiscoverLocalNetHelper
    {
        private static DiscoverLocalNetHelper _DiscoverLocalNetHelperinstance = null;
        private static readonly object DiscoverLocalNetHelperObj = new object();
        /// <summary>
        /// Creating the instance only wires the scanner events; Initializer must still be called
        /// before it advertises, scans or accepts connections.
        /// </summary>
        public static DiscoverLocalNetHelper Instance
        {
            get
            {
                if (_DiscoverLocalNetHelperinstance == null) //双if 加锁，保证不会重复new
                {
                    lock (DiscoverLocalNetHelperObj)
                    {
                        if (_DiscoverLocalNetHelperinstance == null)
                        {
                            _DiscoverLocalNetHelperinstance = new DiscoverLocalNetHelper();
                        }
                    }
                }

                return _DiscoverLocalNetHelperinstance;
            }
        }
        /// <summary>
        /// Scanner whose OnServiceFound and OnServiceLost callbacks deliver raw UTF-8 bytes as a
        /// pointer and a length; it is started in Initializer under the id uuid_1, and Dispose
        /// stops it with that same id.
        /// </summary>
        private ILanDnsDiscovery mdnsDiscovery;
        /// <summary>
        /// One broadcaster per local IPv4 address string;
        /// CheckNetworkInterfacesAndUpdateBroadcasters adds entries for new addresses and stops and
        /// removes entries whose address has gone.
        /// </summary>
        private Dictionary<string, ILanDnsBroadcaster> mdnsBroadcasters = new Dictionary<string, ILanDnsBroadcaster>();
        private string serviceName = "transConnectService";                 //the service name defined as "transConnectService"
        /// <summary>
        /// Rebuilt for every new broadcaster from serviceName, the local address as a decimal
        /// number and a UTC ddHHmmss stamp, joined by dashes; OnServiceFound relies on the embedded
        /// address to skip this machine's own announcements.
        /// </summary>
        private string fullServiceName;                                     //the service name with sn
        private string serviceType = "_tranCast._tcp";                      //the service type defined as "_tranCast._tcp"
        private ushort serviceport;                                         //the service port
        /// <summary>
        /// Services announced in each broadcast, mapping HandShake to the WebSocket server's actual
        /// port; it stays null until the server reports a start, and no broadcaster is created
        /// before then.
        /// </summary>
        private Dictionary<string, int> cmdSvc;
        public const string HandShake = "HandShake";
        /// <summary>
        /// Keys are matched case-insensitively as substrings of the WMI manufacturer name; the
        /// value is the brand byte GetPCBrand returns, and any match makes GetProductEncodeNum
        /// return its first code pair.
        /// </summary>
        private Dictionary<string, byte> BrandList = new Dictionary<string, byte>() { { "Velteren", 4 }, { "VELVIREX", 3 } };

        /// <summary>
        /// Built once by GetAdvData in Initializer and handed unchanged to every broadcaster; it is
        /// a sequence of length-prefixed records that ExtractTypeData on a peer splits apart again.
        /// </summary>
        private byte[] advData;                                                            //build the adv data
        private WeLinkWebSocketServer webSocketServer;
        private ClientWebSocket _client;
        private readonly object _timerLock = new object();
        /// <summary>
        /// Six-byte form of ulongLocalMacAddress; it goes into every ServerResponse and outgoing
        /// request as colon-separated hex and into the 0x16 advertising record.
        /// </summary>
        private byte[] localMacAddress;
        private ulong ulongLocalMacAddress;
        public delegate void SearchListChangeEvent(IList<PhoneSearched> searchedPhoneList);

        public event EventHandler<DeviceChangedEventArgs> DeviceChanged;
        public event SearchListChangeEvent SearchListChanged;
        /// <summary>
        /// Keyed by WebSocket session id; OnMessage adds entries as pending, MDnsTcpRequestById
        /// moves them to accepted or rejected, and the server's close handler removes them.
        /// </summary>
        private ConcurrentDictionary<string, (int Status, string Address)> ConnectionMap = new ConcurrentDictionary<string, (int Status, string Address)>();

        //Array: [Status, Address]
        //Status: 0 -> Pending, 1 -> Accepted, 2 -> Rejected
        //Address: Client IP Address

        private Dictionary<ulong, ServiceData> serviceMap = new Dictionary<ulong, ServiceData>();

        /// <summary>
        /// Volatile because the scanner callback reads it on its own thread while StartDiscovery
        /// and StopDiscovery write it; when set, OnServiceFound still records the raw JSON but adds
        /// nothing to serviceMap.
        /// </summary>
        private volatile bool isStopDiscovery;

        private CancellationTokenSource _cancellationTokenSource;
        private Task _pollingTask;
        private readonly object _pollingLock = new object();
        private readonly object _networkCheckLock = new object();
        /// <summary>
        /// MinValue lets the very first address change pass the one-second throttle in
        /// NetworkAddressChangedCallback.
        /// </summary>
        private DateTime _lastCheckTime = DateTime.MinValue;
        private const int CheckInterval = 1000; // 设置检查间隔时间为 1000 毫秒
        /// <summary>
        /// Every distinct raw record OnServiceFound receives, kept as JSON text so
        /// FindServiceDataInUniqueStrings can search it later; ConnectToDeviceAsync empties it
        /// after each connection attempt.
        /// </summary>
        private HashSet<string> uniqueJsonStrings = new HashSet<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoverLocalNetHelper"/> class.
        /// This constructor creates the mDNS scanner and subscribes to its service events.
        /// <para>Must call the member variable <see cref="Initializer"/> to set up the service.</para>
        /// </summary>
        public DiscoverLocalNetHelper()
        {
            //create a service input and call start service input method
            mdnsDiscovery = new MdnsScanner();   //Windows MdnsScanner 
            // Both handlers are removed again in Dispose.
            mdnsDiscovery.OnServiceFound += OnServiceFound;
            mdnsDiscovery.OnServiceLost += OnServiceLost;
        }

        /// <summary>
        /// Runs as async void, so callers cannot await its completion. The address is read first
        /// because GetAdvData embeds it; the WebSocket server is opened before scanning starts, and
        /// broadcasting only begins once the server's status event reports a start and sets cmdSvc.
        /// </summary>
        public async void Initializer()
        {
            NetworkChange.NetworkAddressChanged += NetworkAddressChangedCallback;
            ulongLocalMacAddress = await Helper.BluetoothUtil.GetBluetoothAddressAsync();
            localMacAddress = Helper.BluetoothUtil.ConvertToBluetoothAddressBytes(ulongLocalMacAddress);
            advData = await GetAdvData();
            Random random = new Random();
            // Two independent random starting points are drawn: serviceport is what broadcasters
            // announce, while port goes to the WebSocket server, whose reported port later becomes
            // the HandShake entry.
            serviceport = (ushort)DeviceUtil.GetFirstAvailablePort(random.Next(10000, 60000));          //the port number would between 10000-60000
            int port = DeviceUtil.GetFirstAvailablePort(random.Next(10000, 60000));
            
            Log.D($"DiscoverLocalNet Init. Service Port: {serviceport}, Service Name: {serviceName}, Service Type: {serviceType}");
            WebSocketServerOpen(port);
            // Scanning starts last, so records found from now on can be checked against the local
            // address and payload set above.
            mdnsDiscovery.StartServiceDiscovery("uuid_1", serviceName, serviceType);
        }

        /// <summary>
        /// Tears down in roughly the reverse order of setup: the server, the scan, every
        /// broadcaster, then the event handlers.
        /// </summary>
        public void Dispose()
        {
            WebSocketServerClose();
            mdnsDiscovery.StopServiceDiscovery("uuid_1");
            foreach (ILanDnsBroadcaster broadcaster in mdnsBroadcasters.Values)
            {
                broadcaster.StopBroadcasting();
            }

            mdnsDiscovery.OnServiceFound -= OnServiceFound;
            mdnsDiscovery.OnServiceLost -= OnServiceLost;
            NetworkChange.NetworkAddressChanged -= NetworkAddressChangedCallback;

        }

        /// <summary>
        /// Re-enables handling of found records, asks every current broadcaster to query
        /// serviceType, and starts the liveness poll unless one is already running.
        /// </summary>
        public void StartDiscovery()
        {
            isStopDiscovery = false;                                          //set stop discovery to false
            foreach (ILanDnsBroadcaster broadcaster in mdnsBroadcasters.Values)
            {
                broadcaster.QueryService(serviceType);
            }
            StartPolling();
        }

        /// <summary>
        /// Stops the discovery of network services.
        /// </summary>
        public void StopDiscovery()
        {
            // The flag is set first so no new record enters serviceMap while the poll loop is
            // being cancelled and awaited.
            isStopDiscovery = true;
            StopPolling();
        }

        /// <summary>
        /// Bursts of address-change events inside one second start only one rescan; the lock
        /// serialises the time check, and the rescan runs on the thread pool so the event thread is
        /// not held up.
        /// </summary>
        private void NetworkAddressChangedCallback(object sender, EventArgs e)
        {
            lock (_networkCheckLock)
            {
                if ((DateTime.Now - _lastCheckTime).TotalMilliseconds >= CheckInterval)
                {
                    _lastCheckTime = DateTime.Now;
                    Task.Run(() => CheckNetworkInterfacesAndUpdateBroadcasters());
                }
            }
        }

        /// <summary>
        /// Collects the first IPv4 address of each Ethernet or Wi-Fi interface that is up, then
        /// reconciles mdnsBroadcasters with that set. For example, if the set changes from {A} to
        /// {B}, a broadcaster starts for B while A's is stopped and removed; addresses present in
        /// both keep their running broadcaster.
        /// </summary>
        private void CheckNetworkInterfacesAndUpdateBroadcasters()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            HashSet<string> ipSet = new HashSet<string>();

            foreach (var ni in networkInterfaces)
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet || ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    if (ni.OperationalStatus == OperationalStatus.Up)
                    {
                        // Only the first IPv4 unicast address of an interface is taken, so an
                        // interface with several addresses gets a single broadcaster.
                        var ipString = ni.GetIPProperties().UnicastAddresses
                            .Where(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            .Select(a => a.Address.ToString())
                            .FirstOrDefault();

                        // One fixed address is excluded, so no broadcaster is ever started for it.
                        if (ipString != null && !ipString.Equals("192.168.137.1"))
                        {
                            ipSet.Add(ipString);
                        }
                    }
                }
            }

            foreach (var ip in ipSet)
            {
                // New addresses get a broadcaster only once cmdSvc exists; when the server start
                // event later sets it, that event calls this method again to pick them up.
                if (!mdnsBroadcasters.ContainsKey(ip) && cmdSvc!=null)
                {
                    var mdnsBroad = new MdnsBroadbyMulticast();
                    mdnsBroadcasters[ip] = mdnsBroad;

                    // The stamp is day, hour, minute and second in UTC with no separators;
                    // ExtractTimestamp on a peer reads it back to prefer the newest record when
                    // several match.
                    string sn = DateTime.UtcNow.ToString("ddHHmmss");
                    fullServiceName = $"{serviceName}-{ulongLocalMacAddress}-{sn}";
                    // Each broadcaster announces serviceport, cmdSvc and the shared advData on its
                    // own interface address.
                    mdnsBroad.StartBroadcasting(ip, serviceport, fullServiceName, serviceType, cmdSvc, advData);
                    Log.D("Started mDNS broadcasting for new IP: " + ip);
                }
            }

            // Materialised with ToList before removing, because the dictionary cannot be changed
            // while its key sequence is still being enumerated.
            var ipsToRemove = mdnsBroadcasters.Keys.Except(ipSet).ToList();
            foreach (var ip in ipsToRemove)
            {
                if (mdnsBroadcasters.TryGetValue(ip, out var broadcaster))
                {
                    broadcaster.StopBroadcasting();
                    mdnsBroadcasters.Remove(ip);
                    Log.D("Stopped mDNS broadcasting for removed IP: " + ip);
                }
            }
        }
        /// <summary>
        /// Only one poll task runs at a time: a finished task is replaced with a new one, a running
        /// one is left alone.
        /// </summary>
        public void StartPolling()
        {
            lock (_pollingLock)
            {
                if (_pollingTask != null && !_pollingTask.IsCompleted)
                {
                    return; // Polling already in progress
                }

                _cancellationTokenSource = new CancellationTokenSource();
                _pollingTask = Task.Run(() => PollServices(_cancellationTokenSource.Token));
            }
        }

        /// <summary>
        /// Cancels, then blocks until the loop ends. Cancelling makes Task.Delay in PollServices
        /// throw, so Wait reports an AggregateException, which is swallowed here. Clearing both
        /// fields lets a later StartPolling create a fresh loop.
        /// </summary>
        public void StopPolling()
        {
            lock (_pollingLock)
            {
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }

                if (_pollingTask != null)
                {
                    try
                    {
                        _pollingTask.Wait();
                    }
                    catch (AggregateException)
                    {
                    }
                    _pollingTask.Dispose();
                    _pollingTask = null;
                }
            }
        }

        /// <summary>
        /// Each pass's errors are logged rather than rethrown so one failed pass does not end the
        /// loop; the loop ends through the cancellation exception thrown by Task.Delay.
        /// </summary>
        private async Task PollServices(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await PerformPollingLogic(cancellationToken);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Polling error: " + ex.Message);
                }

                await Task.Delay(5000, cancellationToken); // Wait 5000 ms before next iteration
            }
        }

        /// <summary>
        /// Snapshots the services under the lock so network calls run without holding it, then
        /// pings each peer's HandShake port with at most ten requests in flight; with 25 services,
        /// ten start and each finished one lets the next begin. A 200 reply whose body is exactly
        /// pong raises Added again; any other reply, a timeout or an error removes the service
        /// through RemoveServiceIfMatched.
        /// </summary>
        private async Task PerformPollingLogic(CancellationToken cancellationToken)
        {
            List<ServiceData> servicesToCheck;
            lock (serviceMap)
            {
                if (serviceMap.Count == 0)
                {
                    return;
                }
                servicesToCheck = new List<ServiceData>(serviceMap.Values);
            }

            // The semaphore is disposed only after WhenAll returns, when every task has released
            // it.
            SemaphoreSlim semaphore = new SemaphoreSlim(10); // Max 10 concurrent tasks
            try
            {
                await Task.WhenAll(servicesToCheck.Select(async service =>
                {
                    await semaphore.WaitAsync(cancellationToken);
                    try
                    {
                        // 构造 HTTP GET 请求 URL
                        string url = $"http://{service.IPAddress}:{service.ServicecmdSvc[DiscoverLocalNetHelper.HandShake]}/ping";

                        // A fresh client per ping with a one-second timeout; the peer's
                        // HttpRequestEventAsync handler in this same class answers GET /ping with
                        // a four-byte pong body.
                        using (var client = new HttpClient())
                        {
                            client.Timeout = TimeSpan.FromSeconds(1);
                            var response = await client.GetAsync(url, cancellationToken);
                            bool isPong = response.StatusCode == System.Net.HttpStatusCode.OK ? (await response.Content.ReadAsStringAsync() == "pong") : false;
                            if (isPong)
                            {
                                DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { ChangeType = DeviceChangeType.Added, ServiceData = service });
                            }
                            else
                            {
                                this.RemoveServiceIfMatched(service);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.E($"Error with service {service.ServiceName} (IP: {service.IPAddress}): {ex.Message}");
                        this.RemoveServiceIfMatched(service);
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }));
            }
            finally
            {
                semaphore.Dispose();
            }
        }

        /// <summary>
        /// Removes the entry for the service's 6-byte address only if it still has the same
        /// HandShake port and IP. A newer record for the same device stored by OnServiceFound in
        /// the meantime, for example after it moved to another IP, is kept even though the older
        /// copy failed its ping.
        /// </summary>
        private void RemoveServiceIfMatched(ServiceData service)
        {
            lock (serviceMap)
            {
                var macAddress = ByteUtil.Bytes6ToULong(service.BtAddress);
                if (serviceMap.TryGetValue(macAddress, out var existingService))
                {
                    if (existingService.ServicecmdSvc[DiscoverLocalNetHelper.HandShake] == service.ServicecmdSvc[DiscoverLocalNetHelper.HandShake] &&
                        existingService.IPAddress == service.IPAddress)
                    {
                        serviceMap.Remove(macAddress);
                        DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { ChangeType = DeviceChangeType.Removed, ServiceData = service });
                    }
                }
            }
        }

        ///<summary>
        /// In this method we receive a service record as UTF-8 JSON,
        /// which is converted into the C# class ServiceInfo
        /// and registered when it advertises a compatible device.
        ///</summary>  
        /// <param name="jsonPtr">the json pointer</param>
        /// <param name="length">the json length in bytes</param>
        private void OnServiceFound(IntPtr jsonPtr, int length)
        {
            // Null 或长度检查
            if (jsonPtr == IntPtr.Zero || length <= 0)
            {
                return;
            }
            // 长度限制检查 (1MB限制)
            if (length > 1024 * 1024)
            {
                return;
            }
            // Any exception from here on, such as malformed JSON or hex, is caught below and the
            // record is silently ignored.
            try
            {
                // The native bytes are copied into a managed array before UTF-8 decoding, so the
                // string is built from managed memory only.
                byte[] nameBuffer = new byte[length];
                Marshal.Copy(jsonPtr, nameBuffer, 0, length);
                string json = Encoding.UTF8.GetString(nameBuffer, 0, length);
                // The raw JSON is recorded before the stop check, so records seen while discovery
                // is stopped can still be found by FindServiceDataInUniqueStrings for outgoing
                // connections.
                uniqueJsonStrings.Add(json);
                if (isStopDiscovery) { return; }
                var service = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceInfo>(json);

                // The broadcast name carries ulongLocalMacAddress in decimal, so a name containing
                // that number is this machine's own announcement.
                if (service.ServiceName.Contains(ulongLocalMacAddress.ToString()))       //not search this win pc it self
                {
                    return;
                }
                if (!ParseAdvData(service.TXTRecords, out var advData))
                {
                    return;
                }
                // Checks read fixed byte positions. Tracing GetAdvData's own output: its 0xFF
                // record yields eight bytes, 0x42, 0x09 and the six standardService bytes, so
                // index 2 holds 0x0A, which equals 10 and is skipped here, and index 6 holds 0x14,
                // which is 20.
                byte[] companyIdentifier = ExtractTypeData(advData, 0xFF);      //Extract type: 0xFF
                if (companyIdentifier==null || companyIdentifier.Length < 8 || companyIdentifier[2] == 10 || companyIdentifier[0] != 0x42
                    || companyIdentifier[1] != 0x09)
                {
                    return;
                }
                byte[] standardService = ExtractTypeData(advData, 0x16);      //Extract type: 0x16
                // The 0x16 record must start with 0x35, 0xFD and hold at least eight bytes, enough
                // for the six address bytes read from offset 2 in the branch for index 6 below 20.
                if (standardService == null || standardService.Length < 8 || standardService[0] != 0x35 || standardService[1] != 0xFD)
                {
                    return;
                }
                // Only the presence of a 0x09 record is required; its bytes are stored in
                // ServiceData unchanged.
                byte[] SNString = ExtractTypeData(advData, 0x9);      //Extract type: 0x09
                if (SNString == null)
                {
                    return;
                }
                if (!ParseServices(service.TXTRecords, out var cmdSvc))
                {
                    return;
                }
                // A record is kept only if its cmbSvc map names a HandShake port, because the
                // liveness poll and RemoveServiceIfMatched index that entry directly.
                bool hasHandShakePort = false;
                foreach (var cmdData in cmdSvc)
                {
                    if (cmdData.Key == DiscoverLocalNetHelper.HandShake)
                    {
                        hasHandShakePort = true;
                    }
                }
                if (!hasHandShakePort)
                {
                    return;
                }
                byte[] BtAddress = null;
                // Where the address comes from depends on companyIdentifier[6]. At 20 the bytes
                // after the 0x35 0xFD prefix are type-length entries; for GetAdvData's layout
                // those are 0xAD, 0x06 and six address bytes, so the 0xFF lookup returns an empty
                // array and the 0xAD lookup returns the address. Below 20 the six bytes after the
                // prefix are the address; above 20 none is taken and the record is dropped.
                if (companyIdentifier[6] == 20)                                       //get the device mac address from product info
                {
                    int productDataLength = standardService.Length - 2;
                    byte[] productNameAndMac = new byte[productDataLength];
                    Array.Copy(standardService, 2, productNameAndMac, 0, productDataLength);
                    BtAddress = ParseDeviceInfo(productNameAndMac, 0xFF);
                    if (BtAddress == null || BtAddress.Length == 0)
                    {
                        BtAddress = ParseDeviceInfo(productNameAndMac, 0xAD);
                    }
                }
                else if (companyIdentifier[6] < 20)
                {
                    BtAddress = new byte[6];
                    Array.Copy(standardService, 2, BtAddress, 0, BtAddress.Length);
                }

                if (BtAddress != null && BtAddress.Length > 0)
                {
                    // Keyed by the address as a ulong, so a later record for the same device
                    // replaces the earlier one; Added is raised for every accepted record,
                    // replacements included.
                    var utf8 = ByteUtil.Bytes6ToULong(BtAddress);
                    lock (serviceMap)
                    {
                        serviceMap[utf8] = new ServiceData(service.ServiceName, service.IPAddress, cmdSvc, BtAddress, standardService, companyIdentifier, SNString);
                    }
                    DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { ChangeType = DeviceChangeType.Added, ServiceData = serviceMap[utf8] });
                }
            }
            catch (AccessViolationException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matches the lost name exactly against stored ServiceName values, raises Removed for each
        /// match and then deletes those keys; keys are collected first because entries cannot be
        /// removed while serviceMap is being enumerated.
        /// </summary>
        private void OnServiceLost(IntPtr nameBytes, int nameLength)
        {
            // Null 或长度检查
            if (nameBytes == IntPtr.Zero || nameLength <= 0)
            {
                return;
            }

            // 长度限制检查 (1MB限制)
            if (nameLength > 1024 * 1024)
            {
                return;
            }
            try
            {
                byte[] nameBuffer = new byte[nameLength];
                Marshal.Copy(nameBytes, nameBuffer, 0, nameLength);
                string name = Encoding.UTF8.GetString(nameBuffer);

                List<UInt64> keysToRemove = new List<UInt64>();

                foreach (var entry in serviceMap)
                {
                    if (entry.Value.ServiceName == name)
                    {
                        DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { ChangeType = DeviceChangeType.Removed, ServiceData = entry.Value });
                        keysToRemove.Add(entry.Key);
                    }
                }

                lock (serviceMap)
                {
                    foreach (var key in keysToRemove)
                    {
                        serviceMap.Remove(key);
                    }
                }
            }
            catch (AccessViolationException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads Manufacturer from every Win32_ComputerSystem instance through WMI, keeping the
        /// last one read, and returns the first code pair when it contains any BrandList key
        /// regardless of case, otherwise 0xFF 0xFF. With no instances the name stays empty and no
        /// key matches.
        /// </summary>
        private byte[] GetProductEncodeNum()
        {
            var MyMOS = new ManagementClass("Win32_ComputerSystem");
            var Instances = MyMOS.GetInstances();
            var Manufacture = "";
            byte[] productEncodeNum = new byte[] { 0x50, 0x02 };
            byte[] otherencodenum = new byte[] { 0xFF, 0xFF };        //PC or Laptop

            if (Instances.Count != 0)
            {
                foreach (var item in MyMOS.GetInstances())
                {
                    Manufacture = item["Manufacturer"].ToString();
                }
            }

            foreach (var pair in BrandList)
            {
                if (Manufacture.ToUpper().Contains(pair.Key.ToUpper()))
                {
                    return productEncodeNum;
                }
            }
            return otherencodenum;
        }
        /// <summary>
        /// Same manufacturer lookup as GetProductEncodeNum, but returns the BrandList value of the
        /// last matching key, or 3 when no key matches.
        /// </summary>
        private byte GetPCBrand()
        {
            var MyMOS = new ManagementClass("Win32_ComputerSystem");
            var Instances = MyMOS.GetInstances();
            var Manufacture = "";
            byte brandFlag = 3;        //PC or Laptop

            if (Instances.Count != 0)
            {
                foreach (var item in MyMOS.GetInstances())
                {
                    Manufacture = item["Manufacturer"].ToString();
                }
            }

            foreach (var pair in BrandList)
            {
                if (Manufacture.ToUpper().Contains(pair.Key.ToUpper()))
                {
                    brandFlag = pair.Value;
                }
            }

            return brandFlag;
        }

        /// <summary>
        /// Decodes the cmbSvc TXT entry, a JSON object of service names to ports, into services.
        /// Returns true only if the entry exists and holds at least one pair, so an empty object
        /// and a missing key both count as no match and leave services empty.
        /// </summary>
        private bool ParseServices(Dictionary<string, string> txt, out Dictionary<string, int> services)
        {
            services = new Dictionary<string, int>();
            var isMatch = false;
            if (txt.TryGetValue("cmbSvc", out string servicesString))
            {
                var decodedServices = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(servicesString);
                foreach (var pair in decodedServices)
                {
                    services[pair.Key] = pair.Value;
                    isMatch = true;
                }
            }
            return isMatch;
        }

        /// <summary>
        /// Returns true whenever the advData TXT entry exists, converting its hex text to bytes; a
        /// present but empty entry still returns true with an empty array.
        /// </summary>
        private bool ParseAdvData(Dictionary<string, string> txt, out byte[] advData)
        {
            advData = null;
            var isMatch = false;
            if (txt.TryGetValue("advData", out string advString))
            {
                advData = ConvertHexStringToByteArray(advString);
                isMatch = true;
            }
            return isMatch;
        }

        /// <summary>
        /// Each pair of hex characters becomes one byte, for example 0AFF gives 0x0A, 0xFF.
        /// </summary>
        private byte[] ConvertHexStringToByteArray(string hex)
        {
            int length = hex.Length;
            byte[] ret = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                ret[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return ret;
        }

        /// <summary>
        /// Builds three length-prefixed records in the order 0xFF, 0x09, 0x16, each as
        /// [length][type][data] with the length counting the type byte. Example: the 0xFF record is
        /// three prefix bytes plus six standardService bytes, so it is written as 9 followed by
        /// those nine bytes.
        /// </summary>
        public async Task<byte[]> GetAdvData()
        {
            List<byte> advDataList = new List<byte>();

            byte[] standardService = new byte[] { 0x0A, 0x03, 0x50, 0x02, 0x14, 0x00 };
            byte[] productEncodeNum = new byte[] { 0xFF, 0xFF };
            productEncodeNum = GetProductEncodeNum();
            // Bytes 1 to 3 of the six-byte block are overwritten with the brand byte and the
            // product code pair; bytes 0, 4 and 5 keep 0x0A, 0x14 and 0x00.
            standardService[1] = GetPCBrand();                   //PC or Laptop
            standardService[2] = productEncodeNum[0];
            standardService[3] = productEncodeNum[1];

            byte[] tclPD_0xFF = new byte[3 + standardService.Length];
            tclPD_0xFF[0] = 0xFF;
            tclPD_0xFF[1] = 0x42;
            tclPD_0xFF[2] = 0x09;
            Array.Copy(standardService, 0, tclPD_0xFF, 3, standardService.Length);

            advDataList.Add((byte)tclPD_0xFF.Length);
            advDataList.AddRange(tclPD_0xFF);                                  //0xFF

            // The 0x09 record carries the machine name as UTF-8; an eight-character ASCII name is
            // written as 9, then 0x09, then the eight bytes.
            string productName = System.Environment.MachineName;
            byte[] productNameByte = System.Text.Encoding.UTF8.GetBytes(productName);     //Product Name
            byte[] productName_0x09 = new byte[1 + productNameByte.Length];
            productName_0x09[0] = 0x09;                                   //SN Type
            Array.Copy(productNameByte, 0, productName_0x09, 1, productNameByte.Length);

            advDataList.Add((byte)productName_0x09.Length);
            advDataList.AddRange(productName_0x09);

            // The 0x16 payload is an inner type-length entry, 0xAD with length 6, followed by the
            // six address bytes, which is what ParseDeviceInfo looks up with type 0xAD on the
            // receiving side.
            byte[] payload0x16 = new byte[6 + 1 + 1];                            //product mac length        
            payload0x16[0] = 0xAD;
            payload0x16[1] = 0x06;
            // Reads the address again when Initializer has not yet filled localMacAddress.
            if (localMacAddress==null || localMacAddress.Length==0)
            {
                localMacAddress = Helper.BluetoothUtil.ConvertToBluetoothAddressBytes(await Helper.BluetoothUtil.GetBluetoothAddressAsync());
            }
            Array.Copy(localMacAddress, 0, payload0x16, 2, localMacAddress.Length);
            byte[] tclPD_0x16 = new byte[3 + payload0x16.Length];
            tclPD_0x16[0] = 0x16;
            tclPD_0x16[1] = 0x35;
            tclPD_0x16[2] = 0xfD;
            Array.Copy(payload0x16, 0, tclPD_0x16, 3, payload0x16.Length);
            advDataList.Add((byte)tclPD_0x16.Length);
            advDataList.AddRange(tclPD_0x16);

            return advDataList.ToArray();
        }

        /// <summary>
        /// Walks [type][length][data] entries, the opposite byte order to ExtractTypeData, and
        /// returns a copy of the first entry of dataType, or an empty array rather than null when
        /// none matches. Example: {0xAD, 0x02, 0x11, 0x22} with 0xAD gives {0x11, 0x22}.
        /// </summary>
        public byte[] ParseDeviceInfo(byte[] data, byte dataType)
        {
            int offset = 0;
            // 检查数据长度
            while (offset < data.Length)
            {
                byte adType = data[offset];
                byte length = data[offset + 1];

                if (adType == dataType)
                {
                    byte[] mac = new byte[length];
                    Array.Copy(data, offset + 2, mac, 0, length);
                    return mac;
                }

                offset += 2 + length;
            }
            return new byte[0];
        }

        /// <summary>
        /// All handlers are attached before Start, so the status event that publishes cmdSvc and
        /// starts broadcasting finds its handler in place.
        /// </summary>
        private void WebSocketServerOpen(int port)
        {
            webSocketServer = new WeLinkWebSocketServer(port);

            webSocketServer.OnOpen += (sessionId) =>
            {
                Log.D("Client  Connected sessionId: " + sessionId + " ip:"+webSocketServer?.GetClientIp(sessionId));
            };

            webSocketServer.OnClose += (sessionId) =>
            {
                // Closing a session drops its ConnectionMap entry, after which a pending
                // HandleMessageAsync for that session sends no final reply.
                TryRemoveConnection(sessionId);
            };

            webSocketServer.OnMessage += (sessionId, data, length) =>
            {
                try
                {
                    // While the PC is marked busy, every message is answered Rejected without
                    // being parsed.
                    if (SupplyProperties.Instance.pcConnectStatus.isPCBusy)
                    {
                        string guestResponseData = Newtonsoft.Json.JsonConvert.SerializeObject(new ServerResponse
                        {
                            Version = "1.0",
                            Encrypt = 0,
                            ReqType = 47872,
                            DeviceId = ConvertMacToString(localMacAddress),
                            Mac = ConvertMacToString(localMacAddress),
                            state = GattServerStatus.Rejected,
                            ServerP2pMode = 0
                        });
                        webSocketServer?.Send(sessionId, guestResponseData);
                    }
                    else
                    {
                        //1.after receive the connection request, reply the hand shake success
                        ConnectionRequest request = Newtonsoft.Json.JsonConvert.DeserializeObject<ConnectionRequest>(Encoding.UTF8.GetString(data));
                        if (string.IsNullOrWhiteSpace(request.DeviceName) || string.IsNullOrWhiteSpace(request.DeviceId))        //1.check the data
                        {
                            Log.D("Message ignored due to missing DeviceName or DeviceId.");        //the phone no send device id and configuration
                            return;
                        }
                        // DeviceId must be six colon-separated hex bytes; otherwise the message is
                        // dropped without any reply.
                        byte[] macAddress = ConvertMacAddressToByteArray(request.DeviceId);
                        if (macAddress == null)
                        {
                            Log.D("macAddress ToByteArray is null." + request.DeviceId);
                            return;
                        }
                        //2.after receive the hand shake request, first reply the hand shake success
                        string responseData = Newtonsoft.Json.JsonConvert.SerializeObject(new ServerResponse
                        {
                            Version = "1.0",
                            Encrypt = 0,
                            ReqType = 47872,
                            DeviceId = ConvertMacToString(localMacAddress),
                            Mac = ConvertMacToString(localMacAddress),
                            state = GattServerStatus.Ready,               //request received, going to next handshake step
                            ServerP2pMode = 0
                        });
                        // Ready goes out before the accept decision, so the peer learns its
                        // request arrived while a user choice may still be pending.
                        webSocketServer?.Send(sessionId, responseData);

                        SupplyProperties.PCConnectDeviceType deviceType = (SupplyProperties.PCConnectDeviceType)0;
                        Log.D($"ProductSubType: {request.ProductSubType}");
                        // Only ProductSubType 0x12 maps to Tablet; every other value keeps the
                        // zero enum value.
                        if (request.ProductSubType == 0x12) {
                     
                            deviceType = SupplyProperties.PCConnectDeviceType.Tablet;
                        }

                        PhoneSearched blePhoneSearched = new PhoneSearched()
                        {
                            deviceName = request.DeviceName,
                            phoneType = deviceType,
                            deviceUuid = ByteUtil.Bytes6ToULong(macAddress),
                            rawSignalStrengthInDBm = -50,
                            isRecent = false,
                            deviceId = sessionId,
                            brand = null,
                            connectType = "PHONE_2_PC",
                            modelId = null
                        };        //3.check the device is the accept list
                        string phoneIp = webSocketServer?.GetClientIp(sessionId);
                        // The session is recorded as pending before the decision, so
                        // MDnsTcpRequestById can find it when a user answers the dialog.
                        AddConnection(sessionId, phoneIp);
                        Log.D("deviceUuidByString: " + request.DeviceId.ToUpper());
                        PhoneSearched searchedPhoneData = NFBDHelper.Instance.GetBlePhoneSearched(request.DeviceId.ToUpper());
                        
                        // If the lookup returns null, the version test is false and the encrypt
                        // test is true, so an unknown device also goes to the dialog. Only a
                        // record whose encrypt Request is accept and whose version is not the
                        // empty string skips it.
                        if (searchedPhoneData?.version == "" || searchedPhoneData?.encrypt?.Request != "accept")   // Not Accepted
                        {
                            gRpc.gRpcClient.Instance.ShowAgreeConnectDialog(blePhoneSearched);
                            // The wait is not awaited, so this handler returns at once while
                            // HandleMessageAsync polls ConnectionMap for the user's choice.
                            _ = HandleMessageAsync(sessionId);
                        }
                        else                                                        // Accepted
                        {
                            Log.D("blePhoneSearched device accept");
                            string ackData = Newtonsoft.Json.JsonConvert.SerializeObject(new ServerResponse
                            {
                                Version = "1.0",
                                Encrypt = 0,
                                ReqType = 47872,
                                DeviceId = ConvertMacToString(localMacAddress),
                                Mac = ConvertMacToString(localMacAddress),
                                state = GattServerStatus.Accepted,                //4.accept the connection, going to next step
                                ServerP2pMode = 0
                            });
                            webSocketServer?.Send(sessionId, ackData);                
                            // For an already accepted device the reply and the NSD start happen
                            // immediately, and the ConnectionMap entry stays at pending.
                            NSD.NsdSocketHelper.Instance.Start(phoneIp, AppModel.NSD_OPTIMIZE_PORT);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.E("mDNS WebSocket Server OnMessage Error: " + e.Message);
                }

            };

            // Plain HTTP requests on the same port are answered here: GET /ping gets the pong
            // reply PerformPollingLogic on peers expects, anything else a 404 whose Content-Length
            // of 12 matches its body.
            webSocketServer.HttpRequestEventAsync += async (stream, request) =>
            {
                string httpResponse;

                if (request.StartsWith("GET /ping"))
                {
                    httpResponse = "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 4\r\n\r\npong";
                }
                else
                {
                    httpResponse = "HTTP/1.1 404 Not Found\r\nContent-Type: text/plain\r\nContent-Length: 12\r\n\r\nget not find";
                }

                // 将响应字符串转换为字节
                byte[] responseBytes = Encoding.UTF8.GetBytes(httpResponse);
                try
                {
                    // 发送响应
                    await stream.WriteAsync(responseBytes, 0, responseBytes.Length);
                }
                catch (Exception e)
                {
                    Log.E("mDNS WebSocket Server HttpRequestEvent Error: " + e.Message);
                }
            };
            // On code 1, logged as a start, the reported port becomes the HandShake entry and
            // interfaces are scanned at once so broadcasting begins; codes 0 and -1 are only
            // logged.
            webSocketServer.ServerStatusChangeEvent += (_code, _port) =>
            {
                if (_code == 1)
                {
                    Log.D($"WebSocket Server started on port: {_port}");
                    cmdSvc = new Dictionary<string, int> { { DiscoverLocalNetHelper.HandShake, _port } };
                    CheckNetworkInterfacesAndUpdateBroadcasters();
                }
                else if (_code == 0)
                {
                    Log.D($"WebSocket Server stop on port: {_port}");
                }
                else if (_code == -1)
                {
                    Log.D($"WebSocket Server error stop on port: {_port}");
                }
            };
            webSocketServer.Start();
        }

        private void WebSocketServerClose()
        {
            webSocketServer.Stop();
        }

        /// <summary>
        /// Waits for MDnsTcpRequestById to change the session's status, checking every 100 ms for
        /// up to 260 checks, about 26 seconds while the entry exists; a check that finds no entry
        /// waits an extra 400 ms. Accepted sends Accepted and starts NSD on the stored address,
        /// Rejected sends Rejected. If the checks run out with the status still 0, RejectTimeout is
        /// sent; after an accept or reject the status is non-zero, so nothing more is sent.
        /// </summary>
        private async Task HandleMessageAsync(string sessionId)
        {
            try
            {
                for (int i = 0; i < 4 * 65; i++)
                {
                    await Task.Delay(100);
                    if (ConnectionMap.TryGetValue(sessionId, out var entry))
                    {
                        if (entry.Status == 1)                        // Accepted
                        {
                            string ackData = Newtonsoft.Json.JsonConvert.SerializeObject(new ServerResponse
                            {
                                Version = "1.0",
                                Encrypt = 0,
                                ReqType = 47872,
                                DeviceId = ConvertMacToString(localMacAddress),
                                Mac = ConvertMacToString(localMacAddress),
                                state = GattServerStatus.Accepted,        //4.accept the connection, going to next step
                                ServerP2pMode = 0
                            });
                            webSocketServer?.Send(sessionId, ackData);                
                            NSD.NsdSocketHelper.Instance.Start(entry.Address, AppModel.NSD_OPTIMIZE_PORT);
                            break;
                        }
                        else if (entry.Status == 2)                   // Rejected
                        {
                            string ackData = Newtonsoft.Json.JsonConvert.SerializeObject(new ServerResponse
                            {
                                Version = "1.0",
                                Encrypt = 0,
                                ReqType = 47872,
                                DeviceId = ConvertMacToString(localMacAddress),
                                Mac = ConvertMacToString(localMacAddress),
                                state = GattServerStatus.Rejected,        //reject the client
                                ServerP2pMode = 0
                            });
                            webSocketServer?.Send(sessionId, ackData);
                            break;
                        }
                    }
                    else
                    {
                        await Task.Delay(400);
                    }
                }
                if (ConnectionMap.TryGetValue(sessionId, out var entry2))
                {
                    if (entry2.Status == 0)                            // timeout
                    {
                        string ackData = Newtonsoft.Json.JsonConvert.SerializeObject(new ServerResponse
                        {
                            Version = "1.0",
                            Encrypt = 0,
                            ReqType = 47872,
                            DeviceId = ConvertMacToString(localMacAddress),
                            Mac = ConvertMacToString(localMacAddress),
                            state = GattServerStatus.RejectTimeout,        //reject the client on timeout
                            ServerP2pMode = 0
                        });
                        webSocketServer?.Send(sessionId, ackData);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.E("mdns HandleMessageAsync error", ex);
            }
        }

        /// <summary>
        /// Try to remove the connection after save socket id.
        /// </summary>
        /// <param name="id"></param>
        public void TryRemoveConnection(string id)
        {
            // If the removed address equals the current phone's IP, a disconnect is sent through
            // LocalSocketServerHelper; other sessions are only logged.
            if (ConnectionMap.ContainsKey(id)) //optimize of thread lock
            {
                if (ConnectionMap.TryRemove(id, out var address))
                {
                    if (address.Address == SupplyProperties.Instance.currentPhone.phoneIp)
                    {
                        LocalSocketServerHelper.Instance.SendDisconnect(0);
                        Log.D("Connection closed: " + id);
                    }
                    else
                    {
                        Log.D("Client closed remove id: " + id);
                    }
                }
            }
        }

        /// <summary>
        /// Compares element by element; null or differing lengths give false.
        /// </summary>
        private bool AreMacAddressesEqual(byte[] mac1, byte[] mac2)
        {
            if (mac1 == null || mac2 == null || mac1.Length != mac2.Length)
            {
                return false;
            }

            for (int i = 0; i < mac1.Length; i++)
            {
                if (mac1[i] != mac2[i])
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Formats six bytes as uppercase colon-separated hex, for example {0x0A, 0x1B, 0, 0, 0,
        /// 0xFF} gives 0A:1B:00:00:00:FF; null or any other length gives an empty string, which
        /// then fills DeviceId and Mac in responses.
        /// </summary>
        public static string ConvertMacToString(byte[] macAddress)
        {
            if (macAddress == null || macAddress.Length != 6)
            {
                return "";
            }

            return string.Join(":", macAddress.Select(b => b.ToString("X2")));
        }
        /// <summary>
        /// Overwrites any earlier entry for the same session, so a repeated request puts a decided
        /// session back to pending.
        /// </summary>
        private void AddConnection(string id, string address)
        {
            ConnectionMap[id] = (0, address);
            Log.D("Added connection:" + id + " -> " + address);
        }

        /// <summary>
        /// Inverse of ConvertMacToString: AA:BB:CC:DD:EE:FF gives six bytes, while null, blank, a
        /// part count other than six or a non-hex part gives null.
        /// </summary>
        private byte[] ConvertMacAddressToByteArray(string macAddress)
        {
            if (string.IsNullOrWhiteSpace(macAddress))
            {
                return null;
            }

            // Split the MAC address on colons
            string[] parts = macAddress.Split(':');
            if (parts.Length != 6)
            {
                return null;
            }

            byte[] byteArray = new byte[6];
            for (int i = 0; i < parts.Length; i++)
            {
                try
                {
                    byteArray[i] = Byte.Parse(parts[i], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            return byteArray;
        }

        /// <summary>
        /// Records the user's decision for a session as status 1 or 2, keeping its address, and
        /// returns that address; blank or unknown ids return null and change nothing.
        /// HandleMessageAsync notices the new status within about 100 ms.
        /// </summary>
        public string MDnsTcpRequestById(string id, bool isAccept)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            if (ConnectionMap.TryGetValue(id, out var entry))
            {
                if (isAccept)
                {
                    Log.D("Request accepted for ID: " + id + " with address " + entry.Address);
                    ConnectionMap[id] = (1, entry.Address);           //Accepted
                }
                else
                {
                    ConnectionMap[id] = (2, entry.Address);           //Rejected
                }
                return entry.Address;
            }
            else
            {
                Log.D("ID not found: " + id);
                return null;
            }
        }

        // 手动解析和提取数据
        //serviceAdvData: Info After A Byte
        public byte[] ExtractTypeData(byte[] serviceAdvData, byte TypeData)
        {
            // Records are [length][type][data] with the length counting the type byte, so a match
            // returns length - 1 data bytes and the next record starts length + 1 bytes further
            // on. Example: {0x03, 0x09, 0x41, 0x42} with type 0x09 gives {0x41, 0x42}; no match
            // returns null.
            int index = 0;
            while (index < serviceAdvData.Length)
            {
                byte length = serviceAdvData[index];
                if (serviceAdvData[index + 1] == TypeData)
                {
                    byte[] ExtractData = new byte[length - 1];
                    Array.Copy(serviceAdvData, index + 2, ExtractData, 0, length - 1);
                    return ExtractData;
                }
                index += length + 1;
            }
            return null;
        }



        /// <summary>
        /// Re-parses every recorded JSON record with the same checks as OnServiceFound except that
        /// no 0x09 record is needed, keeps those whose extracted address equals remoteMacAddress
        /// and whose cmbSvc names serviceName, and returns the one with the largest
        /// ExtractTimestamp when several match, else the single match or null.
        /// </summary>
        private ServiceData FindServiceDataInUniqueStrings(byte[] remoteMacAddress, string serviceName)
        {
            // 创建字符串数组以避免修改集合时的问题
            var uniqueJsons = uniqueJsonStrings.ToArray();

            // 存储结果
            var localServiceDataMap = new List<ServiceData>();

            foreach (var jsonString in uniqueJsons)
            {
                var service = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceInfo>(jsonString);
                if (!ParseAdvData(service.TXTRecords, out var advData))
                    continue;

                byte[] companyIdentifier = ExtractTypeData(advData, 0xFF);      //Extract type: 0xFF
                if (companyIdentifier==null || companyIdentifier.Length < 8 ||companyIdentifier[2] == 10
                    || companyIdentifier[0] != 0x42
                    || companyIdentifier[1] != 0x09)
                {
                    continue;
                }

                byte[] standardService = ExtractTypeData(advData, 0x16);      //Extract type: 0x16
                if (standardService == null ||standardService.Length < 8 ||standardService[0] != 0x35 || standardService[1] != 0xFD)
                {
                    continue;
                }

                if (!ParseServices(service.TXTRecords, out var cmdSvc))
                {
                    continue;
                }

                // Match device by MAC address
                byte[] extractedMacAddress = null;
                // Same address rules as OnServiceFound: type-length entries at 20, a fixed six
                // bytes below 20, nothing above.
                if (companyIdentifier[6] == 20)
                {
                    int productDataLength = standardService.Length - 2;
                    byte[] productNameAndMac = new byte[productDataLength];
                    Array.Copy(standardService, 2, productNameAndMac, 0, productDataLength);
                    extractedMacAddress = ParseDeviceInfo(productNameAndMac, 0xFF);
                    
                    if (extractedMacAddress == null || extractedMacAddress.Length == 0)
                    {
                        extractedMacAddress = ParseDeviceInfo(productNameAndMac, 0xAD);
                    }
                }
                else if (companyIdentifier[6] < 20)
                {
                    extractedMacAddress = new byte[6];
                    Array.Copy(standardService, 2, extractedMacAddress, 0, extractedMacAddress.Length);
                }

                if (extractedMacAddress != null)
                {
                    if (extractedMacAddress.SequenceEqual(remoteMacAddress))
                    {
                        bool hasTargetService = false;
                        if (ParseServices(service.TXTRecords, out var matchedService))
                        {
                            foreach (var cmdData in matchedService)
                            {
                                if (cmdData.Key == serviceName)
                                {
                                    hasTargetService = true;
                                }
                            }
                        }

                        if (hasTargetService)
                        {
                            // Stored with a null 0x09 field, since this path does not extract that
                            // record.
                            localServiceDataMap.Add(new ServiceData(service.ServiceName, service.IPAddress, cmdSvc, extractedMacAddress, standardService, companyIdentifier, null));
                        }
                    }
                }
            }

            // 当查找到多个符合条件的数据时，选取最新的数据
            if (localServiceDataMap.Count >= 2)
            {
                // Records with equal stamps keep their scan order, because OrderByDescending is a
                // stable sort.
                var latestServiceData = localServiceDataMap.OrderByDescending(sd => ExtractTimestamp(sd.ServiceName)).FirstOrDefault();
                return latestServiceData;
            }

            // 返回最先扫描到的 ServiceData（如果只有一个符合条件的数据）
            return localServiceDataMap.FirstOrDefault();
        }
        //提取时间戳的函数
        //serviceName: Mac-UTCTimestamp
        private long ExtractTimestamp(string serviceName)
        {
            // 匹配字符串末尾的时间戳
            int lastDashIndex = serviceName.LastIndexOf('-');
            // Takes the text after the last dash and drops as many trailing characters as
            // ._tranCast._tcp.local has before parsing. Example:
            // transConnectService-42-12345678._tranCast._tcp.local gives 12345678; text that fails
            // to parse gives 0, so such names sort last.
            if (lastDashIndex != -1 && long.TryParse(serviceName.Substring(lastDashIndex + 1, serviceName.Length - lastDashIndex - 1 - "._tranCast._tcp.local".Length), out long timestamp))
            {
                return timestamp;
            }
            return 0;
        }


        /// <summary>
        /// Retries every 500 ms, with the attempt count taken from the caller's time difference:
        /// 1200 ms gives 1200/500 + 1 = 3, and anything from 3500 ms up is capped at 8. Each
        /// attempt searches the recorded records again, so records arriving during the retries can
        /// still be used; the result is true after the first successful connect and request send.
        /// </summary>
        public async Task<bool> ConnectToDeviceAsync(byte[] remoteMacAddress, string serviceName, int timeDifferenceInMilliseconds)
        {
            bool isConnected = false;
            int maxRetries = Math.Min(timeDifferenceInMilliseconds / 500 + 1, 8);
            try
            {
                ulong uLongMacAddress = ByteUtil.Bytes6ToULong(remoteMacAddress);
                Log.D($"ConnectToDeviceAsync remoteMacAddress:{uLongMacAddress} serviceName:{serviceName}" +
                    $" timeDifferenceInMilliseconds:{timeDifferenceInMilliseconds} maxRetries:{maxRetries}");
                for (int attempt = 0; attempt < maxRetries; attempt++)
                {
                    var serviceData = GetServiceData(uLongMacAddress, remoteMacAddress, serviceName);
                    if (serviceData == null)
                    {
                        if (attempt < maxRetries - 1)
                        {
                            await Task.Delay(500);
                        }
                        continue;
                    }

                    if (await TryConnectToWebSocketAsync(serviceData, serviceName))
                    {
                        isConnected = true;
                        break;
                    }
                    else
                    {
                        if (attempt < maxRetries - 1)
                        {
                            await Task.Delay(500);
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                Log.E("ConnectToDevice Exception: " + ex.Message);
            }
            finally
            {
                // Clearing the record set on every outcome means a later call only sees records
                // found after this one.
                uniqueJsonStrings.Clear(); 
            }

            return isConnected;
        }
        /// <summary>
        /// Wraps the search and logs each attempt that finds no matching record.
        /// </summary>
        private ServiceData GetServiceData(ulong macAddress, byte[] remoteMacAddress, string serviceName)
        {
            var serviceData = FindServiceDataInUniqueStrings(remoteMacAddress, serviceName);
            if (serviceData == null)
            {
                Log.E("Failed to retrieve service data.");
            }
            return serviceData;
        }

        private async Task<bool> TryConnectToWebSocketAsync(ServiceData serviceData, string serviceName)
        {
            if (serviceData.ServicecmdSvc.TryGetValue(serviceName, out int cmdPort))
            {
                string ip = serviceData.IPAddress;
                string uri = $"ws://{ip}:{cmdPort}/ws";
                _client = new ClientWebSocket();
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1)))
                {
                    try
                    {
                        Log.D("WebSocket Connect to " + uri);
                        await _client.ConnectAsync(new Uri(uri), cts.Token);
                        await SendConnectionRequestAsync(ip);
                        return true;
                    }
                    catch (OperationCanceledException)
                    {
                        Log.E("Connection attempt timed out.");
                        return false;
                    }
                    catch (WebSocketException ex)
                    {
                        Log.E("WebSocket error: " + ex.Message);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Log.E("Unexpected error: " + ex.Message);
                        return false;
                    }
                }
            }
            Log.E("Service command not found.");
            return false;
        }

        /// <summary>
        /// The receive loop is started before the request is sent, so the peer's replies, such as
        /// Ready followed by Accepted from OnMessage, are read as they arrive.
        /// </summary>
        private async Task SendConnectionRequestAsync(string ip)
        {
            // Send binding request which notifies Service of Client device information
            _ = Task.Run(() => ReceiveMessagesAsync(_client, ip));
            // DeviceId carries the local address in the colon form that
            // ConvertMacAddressToByteArray expects on the receiving side.
            string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                Version = "1.0",
                Encrypt = 0,
                ReqType = 0,
                DeviceId = ConvertMacToString(localMacAddress),
                ClientSupportP2pLinkWidth = 0,
                ClientSupportP2pSpeedUp = 0,
                CliSysUpgradeType = 0,
                DeviceNickname = "",
                NicknameType = 0,
                BussinessNickname = "",
                StoreDefaultNickname = "",
                StoreNickname = "",
                CastAuthMode = -1,
                CastMode = 0,
                ClientIp = "xx.xx.xx.xx",
                ClientD2dMode = 0,
                Netmask = 0,
                BleName = Environment.MachineName,
                SerialNumber = ConvertMacToString(localMacAddress),     // SN number
                ProductSubType = 10,                                    // Device type
                CompanyManufacturerNumber = 3,                          // device brand
                Num = "0001",
                cliCapInfoBitmap = 0,
                DataType = 0,
                Data = Convert.ToBase64String(new byte[] { 0x02, 0x00 }),
                SupportP2pBand = "5G 2.4G 6G P2P"
            });

            byte[] requestBuffer = Encoding.UTF8.GetBytes(requestData);
            await _client.SendAsync(new ArraySegment<byte>(requestBuffer), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// Reads one message per receive into a 1024-byte buffer and acts on its state: Accepted
        /// starts the NSD socket to the server, Idle and Ready are only logged, and every other
        /// state closes the client. A close frame or a receive error also sends a local disconnect
        /// when the server is the current phone.
        /// </summary>
        private async Task ReceiveMessagesAsync(ClientWebSocket client, string serverIp)
        {
            byte[] buffer = new byte[1024];

            while (client.State == WebSocketState.Open)
            {
                try
                {
                    WebSocketReceiveResult result = await client.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        Log.D("Connection closed by server.");
                        if (serverIp == SupplyProperties.Instance.currentPhone.phoneIp)
                        {
                            LocalSocketServerHelper.Instance.SendDisconnect(0);
                        }
                        await DisconnectAsync();
                        break;
                    }

                    string dataString=Encoding.UTF8.GetString(buffer, 0, result.Count);
                    var response = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse>(dataString);
                    switch (response.state)
                    {
                        case GattServerStatus.Idle:
                            Log.D($"Service {serverIp} say Idle");
                            break;
                        case GattServerStatus.Accepted:
                            Log.D($"Service {serverIp} say Accept");
                            NSD.NsdSocketHelper.Instance.Start(serverIp, AppModel.NSD_OPTIMIZE_PORT);
                            break;
                        case GattServerStatus.Rejected:
                            Log.D($"Service {serverIp} say Reject");
                            await DisconnectAsync();
                            break;                        
                        case GattServerStatus.P2PInfo:
                            Log.D($"Service {serverIp} say P2PInfo");
                            await DisconnectAsync();
                            break;
                        case GattServerStatus.UnSupportFormat:
                            Log.D($"Service {serverIp} say Unsupported");
                            await DisconnectAsync();
                            break;
                        case GattServerStatus.UnDataFormat:
                            Log.D($"Service {serverIp} say Unrecognized");
                            await DisconnectAsync();
                            break;
                        case GattServerStatus.RejectTimeout:
                            Log.D($"Service {serverIp} say RejectTimeout");
                            await DisconnectAsync();
                            break;
                        case GattServerStatus.RejectUnavailable:
                            Log.D($"Service {serverIp} say RejectUnavailable");
                            await DisconnectAsync();
                            break;
                        case GattServerStatus.RejectUnknown:
                            Log.D($"Service {serverIp} say RejectUnknown");
                            await DisconnectAsync();
                            break;
                        case GattServerStatus.Ready:
                            Log.D($"Service {serverIp} say Ready");
                            break;
                        default:
                            Log.D($"mDNS Service Unknown");
                            await DisconnectAsync();
                            break;
                    }
                }
                catch (WebSocketException ex)
                {
                    Log.E("WebSocket receive error: " + ex.Message);
                    if (serverIp == SupplyProperties.Instance.currentPhone.phoneIp)
                    {
                        LocalSocketServerHelper.Instance.SendDisconnect(0);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    Log.E("Unexpected error during receiving: " + ex.Message);
                    if (serverIp == SupplyProperties.Instance.currentPhone.phoneIp)
                    {
                        LocalSocketServerHelper.Instance.SendDisconnect(0);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sends a normal close only while the socket is Open or CloseReceived, then always
        /// disposes and clears _client, so a second call just logs that nothing is connected.
        /// </summary>
        public async Task DisconnectAsync()
        {
            if (_client != null)
            {
                try
                {
                    if (_client.State == WebSocketState.Open || _client.State == WebSocketState.CloseReceived)
                    {
                        await _client.CloseAsync(WebSocketCloseStatus.NormalClosure, "Disconnecting", CancellationToken.None);
                        Log.D("Disconnected from WebSocket server using protocol.");
                    }
                }
                catch (Exception ex)
                {
                    Log.E("Error during WebSocket disconnection: " + ex.Message);
                }
                finally
                {
                    _client.Dispose();
                    _client = null;
                    Log.D("WebSocket client disposed.");
                }
            }
            else
            {
                Log.D("No active WebSocket connection to disconnect.");
            }
        }

    }
}
