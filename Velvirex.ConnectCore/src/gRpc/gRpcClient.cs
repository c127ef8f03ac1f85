/*
 * Wraps loopback gRPC clients for a local PC manager process and for a system service, and pushes
 * server-stream events out to subscribed clients. A PC manager call takes one of two paths. It can
 * be queued onto a single static background thread, which runs it in order through a lock-held
 * synchronous retry loop. Or it can run on the thread pool through an async retry loop. Both loops
 * rebuild a broken channel before each attempt and may launch the manager process after a failure.
 * GRpcServiceStreamManager keeps one keyed dictionary of open response streams per event type,
 * writes each event to every stream, and turns radio on/off changes into adapter-state events.
 */
using Grpc.Core;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using CommonLib.Constant;
using gSystemService.Protos;

namespace Velvirex.ConnectCore.gRpc
{
    /// <summary>
    /// One process-wide client reached through Instance. The private constructor builds the first
    /// PC manager channel, and EnsurePcManagerClient may later replace both the channel and the
    /// client.
    /// </summary>
    public class gRpcClient
    {
        /// <summary>
        /// Channel to the PC manager. EnsurePcManagerClient replaces it when it is null or in
        /// TransientFailure or Shutdown.
        /// </summary>
        private Channel channel;
        /// <summary>
        /// Shared by SystemServiceClient and GeneralFunctionsClient, so both talk to the same port.
        /// Whichever getter runs first creates it.
        /// </summary>
        private Channel systemServicechannel;
        private PCManager.PCManagerClient pCManagerClient;
        private static gRpcClient _instance = null;
        private static readonly object _instanceLock = new object();
        /// <summary>
        /// Used when the registry value is missing or empty. A non-empty value overrides it, and
        /// Convert.ToInt32 throws on non-numeric text.
        /// </summary>
        private int pCManagerServerPort = 47777;

        /// <summary>
        /// Fixed port for the shared system-service channel. Unlike the PC manager port, it is
        /// never read from the registry.
        /// </summary>
        private int systemServiceServerPort = 33649;

        // ---- 连接和发送串行化(PCManager)----
        private static readonly BlockingCollection<Action> _pcManagerQueue = new BlockingCollection<Action>();
        /// <summary>
        /// The only consumer of the queue, so queued actions never overlap each other.
        /// </summary>
        private static readonly Thread _pcManagerWorker;
        /// <summary>
        /// Held for a whole RunWithRetrySync call, sleeps included, so synchronous sends from
        /// different threads cannot interleave.
        /// </summary>
        private static readonly object _pcManagerSendLock = new object();

        /// <summary>
        /// Starts the worker before any instance exists. GetConsumingEnumerable blocks while the
        /// queue is empty, and IsBackground keeps this thread from holding the process open.
        /// </summary>
        static gRpcClient()
        {
            _pcManagerWorker = new Thread(() =>
            {
                foreach (var act in _pcManagerQueue.GetConsumingEnumerable())
                {
                    // A failing action is logged and the loop continues, so one bad call does not
                    // stop the work queued after it.
                    try { act(); }
                    catch (Exception ex) { Log.E("PCManager SerialWorker error {0}", ex); }
                }
            })
            {
                IsBackground = true,
                Name = "PCManager-SerialWorker"
            };
            _pcManagerWorker.Start();
        }

        private void EnqueuePcManager(Action action)
        {
            _pcManagerQueue.Add(action);
        }
        /// <summary>
        /// Double-checked lock: the outer test skips locking once the instance exists, and the
        /// inner test keeps two threads that both saw null from each building one.
        /// </summary>
        public static gRpcClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new gRpcClient();
                        }
                    }
                }
                return _instance;
            }
        }

        private gRpcClient()
        {
            // A non-empty registry port replaces the default 47777 before the channel is built.
            string port = (string)RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA , RegistryConstant.REGISTRY_PCMANAGER_PORT, "");
            if (!string.IsNullOrEmpty(port))
            {
                this.pCManagerServerPort = Convert.ToInt32(port);
            }
            // Creating a Grpc.Core Channel does not connect, so this succeeds even when nothing is
            // listening yet.
            channel = new Channel("127.0.0.1", this.pCManagerServerPort, ChannelCredentials.Insecure);
            pCManagerClient = new PCManager.PCManagerClient(channel);
        }

        private SystemService.SystemServiceClient systemServiceClient;

        /// <summary>
        /// Every read runs the service check first, then creates the client on the shared channel
        /// if needed. The client is cached, but the service check is not.
        /// </summary>
        public SystemService.SystemServiceClient SystemServiceClient
        {
            get
            {
                EnsureServiceStarted("WeLinkRTSvc");
                if (systemServiceClient == null)
                {
                    if (systemServicechannel == null)
                    {
                        systemServicechannel = new Channel("127.0.0.1", this.systemServiceServerPort, ChannelCredentials.Insecure);
                    }

                    systemServiceClient = new SystemService.SystemServiceClient(systemServicechannel);
                }
                return systemServiceClient;
            }
        }

        private GeneralFunctions.GeneralFunctionsClient generalFunctionsClient;

        /// <summary>
        /// Same lazy pattern as SystemServiceClient under a different service name. If that getter
        /// already made the channel, this client reuses it.
        /// </summary>
        public GeneralFunctions.GeneralFunctionsClient GeneralFunctionsClient
        {
            get
            {
                // 确保 GeneralFunctions Windows 服务已启动
                EnsureServiceStarted("GeneralFunctions");
                if (generalFunctionsClient == null)
                {
                    if (systemServicechannel == null)
                    {
                        systemServicechannel = new Channel("127.0.0.1", this.systemServiceServerPort, ChannelCredentials.Insecure);
                    }

                    generalFunctionsClient = new GeneralFunctions.GeneralFunctionsClient(systemServicechannel);
                }
                return generalFunctionsClient;
            }
        }


        /// <summary>
        /// Makes up to maxRetries + 1 attempts. Example: maxRetries 10 with a 300 ms delay gives 11
        /// attempts and about 3 s of waiting in total. With callStartPcManagerOnException false, a
        /// failure while VelvirexPcManager is not running returns quietly without retrying or
        /// throwing.
        /// </summary>
        public async Task RunWithRetryAsync<T>(Func<PCManager.PCManagerClient, AsyncUnaryCall<T>> func, int maxRetries, int delayMilliseconds = 500, bool callStartPcManagerOnException = false)
        {
            // Counts failed attempts. The loop is left by break on success, by return, or by
            // rethrow.
            int retries = 0;

            while (retries <= maxRetries)
            {
                try
                {
                    // Runs before each attempt, so a retry after TransientFailure or Shutdown gets
                    // a fresh channel.
                    EnsurePcManagerClient();
                    // Awaiting the call raises an RpcException here, inside the try, instead of
                    // leaving it in an unobserved task.
                    await func.Invoke(pCManagerClient);
                    break; // 如果成功，退出重试循环
                }
                catch (Exception e)
                {
                    Log.E("RunWithRetryAsync error {0}", e);

                    // When allowed, each failure tries to launch the manager and still counts as
                    // an attempt. Otherwise the loop stops as soon as no manager process is found.
                    if(callStartPcManagerOnException) {
                        StartPcManager();
                    } else {
                        if(!AppUtil.AlreadyProcessRunning("VelvirexPcManager")) {
                            return;
                        }
                    }

                    retries++;
                    // With maxRetries 1, the first failure sets retries to 1 and waits. The second
                    // sets it to 2, which is more than 1, so the last exception is rethrown with
                    // its original stack.
                    if (retries > maxRetries)
                    {
                        throw; // 达到最大重试次数，重新抛出异常
                    }

                    // 等待一段时间后重试
                    await Task.Delay(delayMilliseconds);
                }
            }
        }

        /// <summary>
        /// Blocking counterpart of RunWithRetryAsync. Each attempt passes the current
        /// pCManagerClient, read after EnsurePcManagerClient, so a channel rebuilt between attempts
        /// is the one used.
        /// </summary>
        public void RunWithRetrySync<TRequest, TReply>(
            Func<PCManager.PCManagerClient, TRequest, TReply> func,
            PCManager.PCManagerClient client,
            TRequest request,
            int maxRetries,
            int delayMilliseconds,
            bool callStartPcManagerOnException)
        {
            lock (_pcManagerSendLock)
            {
                int retries = 0;
                while (retries <= maxRetries)
                {
                    try
                    {
                        EnsurePcManagerClient();
                        // The reply is discarded; success means only that no exception was thrown.
                        func.Invoke(pCManagerClient, request);
                        Log.D("Action succeeded.");
                        return;
                    }
                    catch (Exception ex)
                    {
                        Log.E("RunWithRetrySync error {0}", ex);
                        if (callStartPcManagerOnException)
                        {
                            StartPcManager();
                        }
                        else
                        {
                            // With launching disabled, a missing manager process ends the call
                            // quietly, without retrying or rethrowing.
                            if (!AppUtil.AlreadyProcessRunning("VelvirexPcManager"))
                                return;
                        }

                        // Pre-increment: with maxRetries 10, the eleventh failure makes retries 11
                        // and rethrows. With a 300 ms delay that is up to ten sleeps, about 3 s,
                        // all spent holding _pcManagerSendLock.
                        if (++retries > maxRetries) throw;

                        // A zero delay retries at once, as UpdateConnectState and
                        // UpConnectDeviceInfo request.
                        if (delayMilliseconds > 0) Thread.Sleep(delayMilliseconds);
                    }
                }
            }
        }

        /// <summary>
        /// Returns immediately. The request is built and sent later on the worker thread, after
        /// anything queued earlier.
        /// </summary>
        public void UpdateConnectState(string connectState)
        {
            // 改为加入 PCManager 串行队列
            EnqueuePcManager(() =>
            {
                Log.D("UpdateConnectState {0}", connectState);
                // Any value other than the exact, case-sensitive "DisConnected" first makes sure
                // the manager process is running.
                if (!connectState.Equals("DisConnected"))
                {
                    this.StartPcManager();
                }
                UpdateConnectStateRequest request = new UpdateConnectStateRequest
                {
                    State = gRpcUtil.GetConnectState(connectState)
                };
                // maxRetries 1 with no delay gives two immediate attempts. An exception that
                // escapes here is logged by the worker loop.
                this.RunWithRetrySync<UpdateConnectStateRequest, Reply>(
                    (client, req) => client.updateConnectState(req),
                    this.pCManagerClient,
                    request,
                    1,
                    0,
                    false
                );
            });
        }

        /// <summary>
        /// The cast state also decides the failure policy: true launches the manager and retries up
        /// to 10 times 300 ms apart, false gives up once the process is gone.
        /// </summary>
        public void UpdateCastState(bool state)
        {
            EnqueuePcManager(() =>
            {
                Func<PCManager.PCManagerClient, UpdateCastStateRequest, Reply> act = (client, req) => client.updateCastState(req);
                var request = new UpdateCastStateRequest
                {
                    State = state ? CastState.Success : CastState.Fail
                };
                this.RunWithRetrySync<UpdateCastStateRequest, Reply>(
                    act,
                    this.pCManagerClient,
                    request,
                    10,
                    300,
                    state
                );
            });
        }

        public void UpConnectDeviceInfo()
        {
            EnqueuePcManager(() =>
            {
                Log.D("UpConnectDeviceInfo");
                this.StartPcManager();
                // Read inside the queued action, so the values sent are those current when the
                // worker runs it, not when it was enqueued.
                SupplyProperties.CurrentPhone phone = SupplyProperties.Instance.currentPhone;
                // Null strings become empty strings, since generated protobuf string setters
                // reject null.
                var currentPhone = new CurrentPhone
                {
                    PhoneIp = phone.phoneIp ?? "",
                    BrandName = phone.brandName ?? "",
                    DeviceName = phone.deviceName ?? "",
                    Port = phone.port,
                    WifiMac = phone.mac ?? "",
                    ModelId = phone.modelId ?? "",
                    UsedSize = phone.usedSize,
                    TotalSize = phone.totalSize,
                    ConnectType = gRpcUtil.GetConnectType(phone.connectType),
                    PhoneType = gRpcUtil.GetDeviceType(phone.phoneType),
                    ConnectStatus = gRpcUtil.GetConnectState(phone.connectStatus),
                    IsCasting = phone.isCasting ? CastState.Success : CastState.Fail,
                };

                // Copies each service name and ability version into the repeated Contents field.
                foreach (var item in phone.contents)
                {
                    currentPhone.Contents.Add(new ServiceName()
                    {
                        Servicename = item.servicename,
                        AbilityVersion = item.abilityVersion
                    });
                }

                // Failures are logged here under this call's own message instead of reaching the
                // worker loop's generic log.
                try
                {
                    this.RunWithRetrySync<CurrentPhone, Reply>(
                        (client, req) => client.setConnectDeviceInfo(req),
                        pCManagerClient,
                        currentPhone,
                        1,
                        0,
                        false
                    );
                }
                catch (Exception e)
                {
                    Log.E("UpConnectDeviceInfo 调用失败 {0}", e);
                }
            });
        }

        /// <summary>
        /// Builds the message on the caller's thread, then sends without waiting. The caller never
        /// observes the send task's outcome.
        /// </summary>
        public void ShowAgreeConnectDialog(PhoneSearched item)
        {
            Log.D("ShowAgreeConnectDialog deviceId {0} deviceName {1} deviceUuid {2}", item.deviceId, item.deviceName, item.deviceUuid);

            this.StartPcManager();
            // For a trusted device, the caller blocks an extra 200 ms before the message is built.
            if (NFBDUtil.IsTrustDevice(item.deviceUuid))
            {
                Thread.Sleep(200);
            }
            var phone = new BleScanPhone
            {
                DeviceName = item.deviceName != null ? item.deviceName : "",
                BleAddress = item.deviceUuid,
                SignalDBm = item.rawSignalStrengthInDBm,
                IsRecent = item.isRecent,
                DeviceId = item.deviceId != null ? item.deviceId : "",
                UpdateTimeStamp = JsonUtil.GetTimeStampForUlong(),
                Brand = item.brand != null ? item.brand : "",
                ConnectType = item.connectType != null ? item.connectType : "",
                ModelId = item.modelId != null ? item.modelId : "",
                DeviceType = gRpcUtil.GetDeviceType(item.phoneType),
            };

            // Up to eleven attempts 300 ms apart, launching the manager after each failure. This
            // path is neither queued nor locked, so it can run alongside worker-thread sends.
            Task.Run(async () =>
                await RunWithRetryAsync(
                    client => client.showAgreeConnectDialogAsync(phone),
                    10,
                    300,
                    true
                )
            );
        }

        public void SendBackupMessage(string msg)
        {
            // Two attempts with no delay. If no manager process is running, the first failure ends
            // the call quietly.
            Task.Run(async () =>
                   await RunWithRetryAsync(
                       c => c.SendBackupMessageAsync(new BackupRequest { Data = msg }),
                       1,
                       0,
                       false
                   )
               );
        }

        private void EnsurePcManagerClient()
        {
            // Covers first use and broken channels. Idle, Connecting and Ready states keep the
            // existing channel.
            if (this.channel == null || this.pCManagerClient == null || this.channel.State == ChannelState.TransientFailure || this.channel.State == ChannelState.Shutdown)
            {
                // The registry is read again, so a port changed since the last build is used for
                // the new channel.
                string port = (string)RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_PCMANAGER_PORT, "");
                if (!string.IsNullOrEmpty(port))
                {
                    this.pCManagerServerPort = Convert.ToInt32(port);
                }
                this.channel = new Channel("127.0.0.1", this.pCManagerServerPort, ChannelCredentials.Insecure);
                this.pCManagerClient = new PCManager.PCManagerClient(this.channel);
            }
        }

        private void StartPcManager()
        {
            // Launches nothing if a process with that name already exists.
            if(AppUtil.AlreadyProcessRunning("VelvirexPcManager")) {
                return;
            }
            try
            {
                // Starts the path stored under the local-machine key through the shell. Start
                // errors, including an empty path, are logged and not thrown.
                Process.Start(new ProcessStartInfo
                {
                    FileName = RegistryUtil.ReadByLocalMachine(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_START, ""),
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                Log.E("StartPcManager failed {0}", e);
            }
        }

        public void EnsureServiceStarted(string serviceName)
        {
            // Exact, case-sensitive match on the service name. If the service is not installed,
            // nothing is done.
            var service = ServiceController.GetServices()
               .FirstOrDefault(s => s.ServiceName == serviceName);

            if (service == null)
            {
                return;
            }

            // Only Stopped triggers a start. Pending and running states are left alone.
            if (service.Status == ServiceControllerStatus.Stopped)
            {
                try
                {
                    // The batch file is written next to the application on each stopped check, so
                    // its content always matches serviceName, and it is passed to
                    // AppConstant.RunasRunBat.
                    string batPath = AppDomain.CurrentDomain.BaseDirectory + $"Start{serviceName}.bat";
                    File.WriteAllText(batPath, "sc start " + serviceName);
                    AppConstant.RunasRunBat(batPath);
                }
                catch (Exception e)
                {
                    Log.E("EnsureServiceStarted error {0}", e);

                }

            }
        }
    }

    /// <summary>
    /// Keeps open server-side response streams keyed by string, one dictionary per event type. The
    /// notify methods send one message to each stream listed when they read the keys.
    /// </summary>
    class GRpcServiceStreamManager
    {
        public static GRpcServiceStreamManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                            _instance = new GRpcServiceStreamManager();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Streams that receive whole scan lists from GRPCStreamBleScanResult.
        /// </summary>
        public ConcurrentDictionary<string, IServerStreamWriter<PhoneList>> startScanStreamDic = new ConcurrentDictionary<string, IServerStreamWriter<PhoneList>>();

        /// <summary>
        /// Streams that receive Bluetooth or Wi-Fi on/off events from GRPCAdapterStateChange.
        /// </summary>
        public ConcurrentDictionary<string, IServerStreamWriter<AdapterState>> adapterStateStreamDic = new ConcurrentDictionary<string, IServerStreamWriter<AdapterState>>();

        public ConcurrentDictionary<string, IServerStreamWriter<ScreenResultEvent>> ScreenResultEventStreams { get; } = new ConcurrentDictionary<string, IServerStreamWriter<ScreenResultEvent>>();

        public ConcurrentDictionary<string, IServerStreamWriter<ScreenTccpEvent>> ScreenTccpEventStreams { get; } = new ConcurrentDictionary<string, IServerStreamWriter<ScreenTccpEvent>>();

        public ConcurrentDictionary<string, IServerStreamWriter<WiFiDirectStatusChangedEvent>> WiFiDirectStatusChangeStreams { get; } = new ConcurrentDictionary<string, IServerStreamWriter<WiFiDirectStatusChangedEvent>>();

        public ConcurrentDictionary<string, IServerStreamWriter<PhoneNetworkShareClosedEvent>> PhoneNetworkShareClosedStreams { get; } = new ConcurrentDictionary<string, IServerStreamWriter<PhoneNetworkShareClosedEvent>>();

        private static GRpcServiceStreamManager _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// Each construction adds another handler to the radio event, so every instance built
        /// forwards radio changes.
        /// </summary>
        public GRpcServiceStreamManager()
        {
            EnvironmentHelper.Instance.RadioStateOnEventChange += MyRadioStateOnEventChange;
        }

        private void MyRadioStateOnEventChange(Windows.Devices.Radios.RadioKind radioKind, Windows.Devices.Radios.RadioState radioState)
        {
            try
            {
                Log.D("MyRadioStateOnEventChange RadioKind{0}  RadioState{1}", radioKind, radioState);

                AdapterType adapterType;
                RadiosState radiosState;
                // Only Bluetooth is matched by kind; every other radio kind is reported as WiFi.
                // Any state other than Off counts as On.
                if (radioKind == Windows.Devices.Radios.RadioKind.Bluetooth)
                {
                    adapterType = AdapterType.BlueTooth;
                    if (radioState == Windows.Devices.Radios.RadioState.Off)
                    {
                        radiosState = RadiosState.Off;
                    }
                    else
                    {
                        radiosState = RadiosState.On;
                    }
                }
                else
                {
                    adapterType = AdapterType.WiFi;
                    if (radioState == Windows.Devices.Radios.RadioState.Off)
                    {
                        radiosState = RadiosState.Off;
                        // Wi-Fi going off also stops P2P through NFBDHelper before the event is
                        // broadcast.
                        NFBDHelper.Instance.P2PStop();
                    }
                    else
                    {
                        radiosState = RadiosState.On;
                    }

                }
                // GRPCAdapterStateChange is async void, so this returns once its first write is
                // pending, and that method's own catch handles write errors.
                GRPCAdapterStateChange(adapterType, radiosState);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds one PhoneList from the whole scan and sends the same message to each stream in
        /// turn. A single catch wraps everything, so a failed write skips the streams after it.
        /// </summary>
        public async void GRPCStreamBleScanResult(System.Collections.Generic.IList<PhoneSearched> searchedPhoneList)
        {
            try
            {
                PhoneList phoneList = new PhoneList();
                foreach (var item in searchedPhoneList)
                {
                    var bleScanPhone = new BleScanPhone
                    {
                        DeviceName = item.deviceName != null ? item.deviceName : "",
                        BleAddress = item.deviceUuid,
                        SignalDBm = item.rawSignalStrengthInDBm,
                        IsRecent = item.isRecent,
                        DeviceId = item.deviceId != null ? item.deviceId : "",
                        UpdateTimeStamp = JsonUtil.GetTimeStampForUlong(),
                        Brand = item.brand != null ? item.brand : "",
                        ConnectType = item.connectType != null ? item.connectType : "",
                        ModelId = item.modelId != null ? item.modelId : "",
                        DeviceType = gRpcUtil.GetDeviceType(item.phoneType),
                    };
                    phoneList.ScanPhoneList.Add(bleScanPhone);
                }
                //迭代发送流数据到客户端
                IServerStreamWriter<PhoneList> valueStream = null;
                // ConcurrentDictionary.Keys returns a snapshot, so a stream added during sending
                // gets the next scan result instead.
                foreach (var key in this.startScanStreamDic.Keys)
                {
                    this.startScanStreamDic.TryGetValue(key, out valueStream);
                    // Writes are awaited one after another, because an IServerStreamWriter allows
                    // only one pending write at a time.
                    await valueStream?.WriteAsync(phoneList);
                }
            }
            catch (Exception e)
            {
                Log.E(" GRPCStreamBleScanResult valueStream WriteAsync {0}", e);
            }
        }

        public async void GRPCAdapterStateChange(AdapterType adapterType, RadiosState radiosState)
        {
            IServerStreamWriter<AdapterState> valueStream = null;
            // Each stream gets its own try, so a broken stream is logged and the rest still
            // receive the state.
            foreach (var key in this.adapterStateStreamDic.Keys)
            {
                try
                {
                    this.adapterStateStreamDic.TryGetValue(key, out valueStream);
                    await valueStream?.WriteAsync(new AdapterState
                    {
                        Adapter = adapterType,
                        AdapterState_ = radiosState
                    });
                }
                catch (Exception e)
                {
                    Log.E(" GRPCAdapterStateChange valueStream WriteAsync {0}", e);
                }
            }
        }

        // 发送 ScreenResultEvent 到所有订阅的客户端
        public async Task NotifyScreenResultEventStreams(ScreenResultEvent screenResultEvent)
        {
            // Returns a Task, unlike the async void senders, so callers can await the writes to
            // every stream. Per-stream failures are logged by message only.
            IServerStreamWriter<ScreenResultEvent> valueStream = null;
            foreach (var key in this.ScreenResultEventStreams.Keys)
            {
                try
                {
                    this.ScreenResultEventStreams?.TryGetValue(key, out valueStream);
                    await valueStream.WriteAsync(screenResultEvent);
                }
                catch (Exception ex)
                {
                    Log.E("Error while notifying screen result event: {0}", ex.Message);
                }
            }
        }

        // 发送 ScreenTccpEvent 到所有订阅的客户端
        public async Task NotifyScreenTccpEventStreams(ScreenTccpEvent screenTccpEvent)
        {
            // Same per-stream pattern as NotifyScreenResultEventStreams, for TCCP events.
            IServerStreamWriter<ScreenTccpEvent> valueStream = null;
            foreach (var key in this.ScreenTccpEventStreams.Keys)
            {
                try
                {
                    this.ScreenTccpEventStreams?.TryGetValue(key, out valueStream);
                    await valueStream.WriteAsync(screenTccpEvent);
                }
                catch (Exception ex)
                {
                    Log.E("Error while notifying screen TCCP event: {0}", ex.Message);
                }
            }
        }

        public async void NotifyWiFiDirectStatusChange(Windows.Devices.WiFiDirect.WiFiDirectAdvertisementPublisherStatus status)
        {
            IServerStreamWriter<WiFiDirectStatusChangedEvent> valueStream = null;
            foreach (var key in this.WiFiDirectStatusChangeStreams.Keys)
            {
                try
                {
                    this.WiFiDirectStatusChangeStreams.TryGetValue(key, out valueStream);
                    WiFiDirectPublisherStatus p2pStatus;
                    // The platform publisher status maps to the proto enum with the same member
                    // name, once for each stream.
                    switch (status)
                    {
                        case Windows.Devices.WiFiDirect.WiFiDirectAdvertisementPublisherStatus.Created:
                            p2pStatus = WiFiDirectPublisherStatus.Created;
                            break;
                        case Windows.Devices.WiFiDirect.WiFiDirectAdvertisementPublisherStatus.Started:
                            p2pStatus = WiFiDirectPublisherStatus.Started;
                            break;
                        case Windows.Devices.WiFiDirect.WiFiDirectAdvertisementPublisherStatus.Stopped:
                            p2pStatus = WiFiDirectPublisherStatus.Stopped;
                            break;
                        case Windows.Devices.WiFiDirect.WiFiDirectAdvertisementPublisherStatus.Aborted:
                            p2pStatus = WiFiDirectPublisherStatus.Aborted;
                            break;
                        default:
                            // Any other status throws into the per-stream catch, so it is logged
                            // once for each subscribed stream and nothing is sent.
                            throw new InvalidOperationException(string.Format("Unsupported status: {0}", status));
                    }
                    await valueStream?.WriteAsync(new WiFiDirectStatusChangedEvent { Status = p2pStatus });
                }
                catch (Exception ex)
                {
                    Log.E("Error while notifying WiFiDirectStatusChangedEvent: {0}", ex.Message);
                }
            }
        }

        public async void NotifyPhoneNetworkShareClosed(NetworkShareState state)
        {
            IServerStreamWriter<PhoneNetworkShareClosedEvent> valueStream = null;
            // Reads the streams through the static Instance rather than this, so a call on any
            // instance sends to the singleton's streams.
            foreach (var key in Instance.PhoneNetworkShareClosedStreams.Keys)
            {
                try
                {
                    Instance.PhoneNetworkShareClosedStreams.TryGetValue(key, out valueStream);
                    PhoneNetworkShareClosedEvent phoneNetworkShareClosedEvent = new PhoneNetworkShareClosedEvent { State = state };
                    await valueStream?.WriteAsync(phoneNetworkShareClosedEvent);
                }
                catch (Exception ex)
                {
                    Log.E("Error while notifying PhoneNetworkShareClosedEvent: {0}", ex.Message);
                }
            }
        }
    }
}
