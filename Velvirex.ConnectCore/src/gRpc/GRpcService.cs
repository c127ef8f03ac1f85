/*
 * Implements the server side of a gRPC service that a local client calls to drive phone discovery,
 * connection and teardown, hotspot sharing, mirror casting, extended-screen control and radio
 * adapter state. Most unary handlers forward to singleton helpers such as NFBDHelper,
 * DiscoverLocalNetHelper, TccpClientHelper, LocalSocketServerHelper and EnvironmentHelper, then
 * turn a bool result or a caught exception into a Success or Error reply. Each streaming
 * subscription stores its response writer in a GRpcServiceStreamManager dictionary keyed by
 * request Id, then blocks and polls once a second until the matching UnSub call removes that key
 * or the client cancels, removing the entry itself on exit. While an entry exists the stream stays
 * open, so anything that looks up the Id can push events to that client. Connection data is shared
 * through SupplyProperties.Instance.currentPhone, which GetConnectedDeviceInfo reads and
 * HandleNetworkStateRequest uses for the phone IP.
 */
using System;
using System.Threading;
using gProgram;
using gProgram.Protos;
using gSystemService.Protos;
using Grpc.Core;
using Velvirex.Helper;
using Velvirex.Dictionary;
using Velvirex.ConnectCore.mDNS;
using Amira;
using Velvirex.Helper.TCCP.Models;
using static Velvirex.Helper.TCCP.Models.SupplyProperties;
using Velvirex.Helper.Tccp.Tcp;
using static Velvirex.Helper.TCCP.Models.TccpExAbilityModel;
using static Velvirex.Helper.TCCP.Models.EnumHelper;
using Velvirex.ConnectCore.BLE;
using Velvirex.ConnectCore.P2PConnect;
using Velvirex.ConnectCore.NFBD;
using Velvirex.ConnectCore.HttpServer;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using static Velvirex.Helper.TCCP.TccpConfigModel;
using Velvirex.Helper.Toast;
using static gSystemService.Protos.SystemService;
using Windows.Devices.WiFi;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Radios;
using Windows.ApplicationModel.Wallet;
using gExtendScreen.gRPC;

namespace Velvirex.ConnectCore.gRpc
{
    /// <summary>
    /// gRPC服务的具体实现类，继承自PCWelink.PCWelinkBase。
    /// </summary>
    public class GRpcService : PCWelink.PCWelinkBase
    {
        /// <summary>
        /// 开启BLE扫描。
        /// </summary>
        /// <param name="request">请求对象，包含请求ID。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>返回包含操作结果的Reply对象。</returns>
        public override async Task<Reply> StartBleScan(Request request, ServerCallContext context)
        {
            // Any exception from the radio check or from the start calls below is caught and
            // turned into an Error reply, so the client never sees an RPC failure from this
            // method.
            try
            {
                Log.D("StartBleScan requestId {0} 开始BLE扫描", request.Id);
              
                // Only the Off state triggers a power-on; Disabled or Unknown states skip straight
                // to advertising and scanning. The task from OpenBluetooth is not awaited here, so
                // the fixed one-second sleep is the only thing that gives the radio time to come
                // up before advertising starts.
                if (await EnvironmentHelper.Instance.GetBluetoothState() == RadioState.Off)
                {
                    EnvironmentHelper.Instance.OpenBluetooth();
                    System.Threading.Thread.Sleep(1000);
                }
                // Advertising, BLE scanning and local-network discovery all start together, so a
                // phone can be found either over BLE or on the LAN. StopBleScan stops the scan and
                // the discovery but leaves advertising running.
                NFBDHelper.Instance.StartAdvertisment();
                NFBDHelper.Instance.StartScan();
                DiscoverLocalNetHelper.Instance.StartDiscovery();
                // Awaiting Task.FromResult simply yields the reply; Success means only that none
                // of the calls above threw.
                return await Task.FromResult(new Reply() { State = ReplyState.Success });
            }
            catch (Exception)
            {
                return await Task.FromResult(new Reply() { State = ReplyState.Error });
            }
        }

        /// <summary>
        /// 停止BLE扫描。
        /// </summary>
        /// <param name="request">请求对象，包含请求ID。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>返回包含操作结果的Reply对象。</returns>
        public override Task<Reply> StopBleScan(Request request, ServerCallContext context)
        {
            // Exceptions from either stop call become an Error reply instead of an RPC failure.
            try
            {
                Log.D("StopBleScan requestId {0} 停止BLE扫描", request.Id);
                // Advertising is deliberately not stopped here; it is controlled separately by the
                // QR-code and teardown paths.
                NFBDHelper.Instance.StopScan();
                DiscoverLocalNetHelper.Instance.StopDiscovery();
                return Task.FromResult(new Reply() { State = ReplyState.Success });
            }
            catch (Exception)
            {
                return Task.FromResult(new Reply() { State = ReplyState.Error });
            }
        }

        /// <summary>
        /// 订阅BLE扫描结果。
        /// </summary>
        /// <param name="request">请求对象，包含请求ID。</param>
        /// <param name="responseStream">响应流，用于发送扫描结果。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>异步任务。</returns>
        public override Task SubBleScanResultById(Request request, IServerStreamWriter<PhoneList> responseStream, ServerCallContext context)
        {
            try
            {
                Log.D("SubBleScanResultById requestId {0} 订阅BLE扫描结果返回", request.Id);
                // TryAdd returns false when the Id is already registered; the earlier writer is
                // kept, and this call still waits on the same key, so whichever call leaves first
                // removes the shared entry and ends the other's wait as well.
                GRpcServiceStreamManager.Instance.startScanStreamDic.TryAdd(request.Id, responseStream);
                IServerStreamWriter<PhoneList> value;
                // The loop runs synchronously inside a Task-returning method, so the handler
                // thread stays blocked for the whole subscription. With a one-second sleep, an
                // unsubscribe or a cancellation takes up to about a second to end the stream.
                while (true)
                {
                    // 等待请求结束
                    if (!GRpcServiceStreamManager.Instance.startScanStreamDic.ContainsKey(request.Id) || context.CancellationToken.IsCancellationRequested)
                    {
                        // Removing the entry here covers the cancellation path, where
                        // UnSubBleScanResultById was never called and the writer would otherwise
                        // stay in the dictionary after the call has ended.
                        GRpcServiceStreamManager.Instance.startScanStreamDic.TryRemove(request.Id, out value);
                        break;
                    }
                    Thread.Sleep(1000);
                }
                // The base implementation is called only after the loop ends; any exception it
                // raises is caught below and converted into a completed task.
                return base.SubBleScanResultById(request, responseStream, context);
            }
            catch (Exception)
            {
                // The error is logged and a completed task is returned, so the client sees the
                // stream close normally rather than an error status.
                Log.E("SubBleScanResultById Stream Error  {0} ", request.Id);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// 取消订阅BLE扫描结果。
        /// </summary>
        /// <param name="request">请求对象，包含请求ID。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>返回包含操作结果的Reply对象。</returns>
        public override Task<Reply> UnSubBleScanResultById(Request request, ServerCallContext context)
        {
            // Removing the key is what makes the matching subscription loop exit on its next
            // one-second check. Removing an unknown Id is a no-op and still answers Success.
            Log.D("UnSubBleScanResultById requestId {0} 取消订阅BLE扫描结果返回", request.Id);
            IServerStreamWriter<PhoneList> value;
            GRpcServiceStreamManager.Instance.startScanStreamDic.TryRemove(request.Id, out value);
            return Task.FromResult(new Reply() { State = ReplyState.Success });
        }

        /// <summary>
        /// 通过BLE连接手机
        /// </summary>
        /// <param name="request">请求带BLE设备地址的请求</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<Reply> BleConnectPhone(ConnectRequest request, ServerCallContext context)
        {
            Velvirex.Helper.Log.D("BleConnectPhone request BleAddressInBytes  连接目标设备");
            // The same byte form of the address is used for both the mDNS attempt and the BLE
            // fallback below.
            byte[] bleAddressInBytes = BluetoothUtil.ConvertToBluetoothAddressBytes(request.BleAddress);

            // 计算特定延迟
            long? firstDiscoveredTime = NFBDHelper.Instance.GetBleFirstDiscoveredTimeStamp(request.BleAddress);
            // Both timestamps are Unix milliseconds, so their difference is the time since the
            // phone was first seen.
            long currentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); // 当前时间的Unix时间戳
            // deltaTime is the part of a 3000 ms window after first discovery that is still left.
            // Example: first seen 1200 ms ago gives 3000 - 1200 = 1800; first seen 5000 ms ago
            // gives -2000, clamped to 0; never seen (null) leaves 0.
            int deltaTime = 0;
            if (firstDiscoveredTime != null)
            {
                // The long difference is narrowed to int; this holds only while the gap fits in
                // int milliseconds, which any gap inside the 3000 ms window does.
                deltaTime = (int)(currentTime - firstDiscoveredTime);
                deltaTime = 3000 - deltaTime;
                if (deltaTime < 0)
                {
                    deltaTime = 0;
                }
            }
            // The LAN connection is tried first with the computed delay; only a false result moves
            // on to selecting the device over BLE.
            bool mdnsResult = await DiscoverLocalNetHelper.Instance.ConnectToDeviceAsync(bleAddressInBytes, "HandShake", deltaTime);
            //如果通过MDNS连接失败，则尝试通过Ble连接
            if (!mdnsResult)
            {
                try
                {
                    // A failure to select the BLE target is logged and swallowed, so it does not
                    // change the reply.
                    NFBDHelper.Instance.SelectTargetDeviceAddress(bleAddressInBytes);
                }
                catch (Exception e)
                {
                    Helper.Log.E(string.Format("SelectTargetDeviceAddress {0}", e));
                }
            }

            // Success is returned whether the mDNS path, the BLE path or neither actually
            // connected; the real outcome has to arrive through other channels.
            return new Reply { State = ReplyState.Success };
        }

        /// <summary>
        /// 断开与目标设备的连接
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<Reply> TearDown(Request request, ServerCallContext context)
        {
            Velvirex.Helper.Log.D("TearDown request BleAddressInBytes {0} 断开与目标设备的连接");
            // DisconnectAsync is not awaited, so the TCCP and local-socket disconnect messages
            // below are sent without waiting for the LAN disconnect to finish.
            DiscoverLocalNetHelper.Instance.DisconnectAsync();
            // The peer is told over TCCP, and the local socket server is sent a disconnect with
            // code 0, so both sides of the session drop it.
            TccpClientHelper.Instance.SendPCManagerDisConnnectRequest();
            LocalSocketServerHelper.Instance.SendDisconnect(0);
            //如果置于前端的是二维码页面，断开连接后重新启动广播
            if (Helper.TCCP.Models.SupplyProperties.Instance.pcConnectStatus.isPCManagerInQRPage)
            {
                NFBDHelper.Instance.SecularStartAdvertisment();
            }
            // The hotspot is turned off on every teardown, whether or not it was on; the response
            // is not inspected, and the reply is Success in all cases.
            var response = gRpcClient.Instance.SystemServiceClient.TurnOffHotspot(new TurnOffHotspotRequest());
            return Task.FromResult(new Reply { State = ReplyState.Success });
        }

        /// <summary>
        /// 获取已连接设备信息。
        /// </summary>
        /// <param name="request">请求对象，包含请求ID。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>返回包含已连接设备信息的CurrentPhone对象。</returns>
        public override Task<CurrentPhone> GetConnectedDeviceInfo(Request request, ServerCallContext context)
        {
            Log.D("GetConnectedDeviceInfo requestId {0} 获取当前已连接的设备信息", request.Id);
            
            // An empty CurrentPhone is created lazily and stored on the shared singleton, so the
            // reads below never dereference null and later callers see the same object.
            if(SupplyProperties.Instance.currentPhone == null)
            {
                SupplyProperties.Instance.currentPhone = new SupplyProperties.CurrentPhone();
            }

            // Protobuf string fields do not accept null, so each nullable string is replaced with
            // "". Numeric fields copy straight across, and IsCasting maps false to CastState 0 and
            // true to CastState 1.
            var currentPhone = new CurrentPhone()
            {
                PhoneIp = SupplyProperties.Instance.currentPhone.phoneIp != null ? SupplyProperties.Instance.currentPhone.phoneIp : "",
                BrandName = SupplyProperties.Instance.currentPhone.brandName != null ? SupplyProperties.Instance.currentPhone.brandName : "",
                DeviceName = SupplyProperties.Instance.currentPhone.deviceName != null ? SupplyProperties.Instance.currentPhone.deviceName : "",
                Port = SupplyProperties.Instance.currentPhone.port,
                WifiMac = SupplyProperties.Instance.currentPhone.mac != null ? SupplyProperties.Instance.currentPhone.mac : "",
                ModelId = SupplyProperties.Instance.currentPhone.modelId != null ? SupplyProperties.Instance.currentPhone.modelId : "",
                UsedSize = SupplyProperties.Instance.currentPhone.usedSize,
                TotalSize = SupplyProperties.Instance.currentPhone.totalSize,
                ConnectType = gRpcUtil.GetConnectType(SupplyProperties.Instance.currentPhone.connectType),
                PhoneType = gRpcUtil.GetDeviceType(SupplyProperties.Instance.currentPhone.phoneType),
                ConnectStatus = gRpcUtil.GetConnectState(SupplyProperties.Instance.currentPhone.connectStatus),
                IsCasting = (CastState)(SupplyProperties.Instance.currentPhone.isCasting ? 1 : 0)
            };

            // This loop expects contents to be non-null; the method has no try, so a null list
            // here would fault the call instead of returning a reply.
            foreach (var content in SupplyProperties.Instance.currentPhone.contents)
            {
                var serviceName = new ServiceName
                {
                    Servicename = content.servicename,
                    AbilityVersion = content.abilityVersion
                };
                // Each stored content entry becomes one ServiceName with its name and ability
                // version, in the same order.
                currentPhone.Contents.Add(serviceName);
            }
            
            return Task.FromResult(currentPhone);
        }

        /// <summary>
        /// 获取二维码信息。
        /// </summary>
        /// <param name="request">请求对象，包含请求ID。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>返回包含二维码信息的QrCodeInfo对象。</returns>
        public override Task<QRCodeInfo> GetQRCodeInfo(Request request, ServerCallContext context)
        {
            Log.D("GetQRCodeInfo requestId {0} 获取二维码内容", request.Id);

            // The order matters: the standing advertisement is stopped and the TCCP client
            // disconnected before the cast process starts and the P2P QR payload is read.
            // DisposeQrCode reverses this by restarting advertising and stopping P2P.
            NFBDHelper.Instance.SecularStopAdvertisment();
            TccpClientHelper.Instance.Disconnect();
            TccpCastUtil.StartCastProcess();
            string qrCodeData = NFBDHelper.Instance.GetP2PQrCode();
            // The QR string is passed through unchanged; the reply carries no error state, so a
            // failure here surfaces only as an exception.
            return Task.FromResult(new QRCodeInfo { QrCode = qrCodeData });
        }

        /// <summary>
        /// 开启镜像投屏界面
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<Reply> StartCast(Request request, ServerCallContext context)
        {
            Log.D("StartCast requestId {0} 开启镜像投屏界面", request.Id);
            // The reply mirrors the bool that the local socket server returns for the recast
            // request.
            bool isSuccess = LocalSocketServerHelper.Instance.SendReCast();
            return Task.FromResult(new Reply { State = isSuccess ? ReplyState.Success : ReplyState.Error });
        }

        /// <summary>
        /// 关闭镜像投屏界面
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<Reply> StopCast(Request request, ServerCallContext context)
        {
            Log.D("StopCast requestId {0} 关闭镜像投屏界面", request.Id);
            // The reply mirrors the bool that the local socket server returns for closing the cast
            // window.
            bool isSuccess = LocalSocketServerHelper.Instance.StopCastWindow();
            return Task.FromResult(new Reply { State = isSuccess ? ReplyState.Success : ReplyState.Error });
        }

        /// <summary>
        /// 设置一键热点网络共享开关。
        /// </summary>
        /// <param name="request">请求对象，包含网络共享状态。</param>
        /// <param name="context">gRPC服务器调用上下文。</param>
        /// <returns>返回包含操作结果的Reply对象。</returns>
        public async override Task<Reply> SetShareNetworkState(NetworkShareStateRequest request, ServerCallContext context)
        {
            Log.D("SetShareNetworkChange request State {0} 设置一键热点网络共享开启或关闭", request.State);
            // result starts false, so an exception inside HandleNetworkStateRequest is logged and
            // yields an Error reply.
            bool result = false;

            try
            {
                result = await HandleNetworkStateRequest(request.State);
               
            }
            catch (Exception)
            {
                Log.E("SetShareNetworkState Error!");
                
            }
            Log.D("开启结果 {0}", result);
            return new Reply { State = result ? ReplyState.Success : ReplyState.Error };
        }

        /// <summary>
        /// The flow is: notify the phone of the open or close request over TCCP; when opening, wait
        /// for the phone's answer; then ask the system service to turn the hotspot on or off. The
        /// system service's Success flag becomes the result.
        /// </summary>
        private async Task<bool> HandleNetworkStateRequest(NetworkShareState state)
        {
            // If the phone cannot be notified, the method returns false before touching the
            // hotspot, in either direction.
            if (!TccpClientHelper.Instance.SendNetWorkShareOperateRequest(state == NetworkShareState.Open))
            {
                Log.D("通知手机端失败");
                return false;
            }

            if (state == NetworkShareState.Open)
            {
                // Only opening waits for the phone's acknowledgement; closing goes straight on to
                // turning the hotspot off.
                if (!await TccpClientHelper.Instance.GetReceivedNetWorkShareOperateResponse())
                {
                    return false;
                }
            }
            // TurnOnHotspot takes the current phone's IP. A null currentPhone or a null phoneIp
            // makes this line throw, which the caller catches and reports as Error.
            var response = state == NetworkShareState.Open 
                ? gRpcClient.Instance.SystemServiceClient.TurnOnHotspot(new TurnOnHotspotRequest() {Ip = Helper.TCCP.Models.SupplyProperties.Instance.currentPhone.phoneIp}) 
                : gRpcClient.Instance.SystemServiceClient.TurnOffHotspot(new TurnOffHotspotRequest());
            // The hotspot call is a blocking client call, so this async method returns only once
            // the system service has answered.
            return response.Success;
        }

        /// <summary>
        /// 通知PC端对手机连接请求的回复。
        /// </summary>
        /// <param name="request">连接请求的信息</param>
        /// <param name="context">gRPC服务上下文</param>
        /// <returns></returns>
        public override Task<Reply> PhoneConnectAnswers(PhoneConnectRequest request, ServerCallContext context)
        {
            // IsAgree and DeviceId identify which pending connection request the answer belongs
            // to.
            Log.D("PhoneConnectAnswers PhoneConnectRequest IsAgree:{0} DeviceId:{1}  手机连接PC是否同意", request.IsAgree, request.DeviceId);
            try
            {
                //如果MDNS的TCP连接没连接上。那么可能是Ble连接，所以发Ble连接结果的消息
                if (!TccpClientHelper.Instance.SendConnectConfirmResponseByDialog(request.DeviceId, request.IsAgree))
                {
                    gRpcBleGattService.gRpcBleGattNotify(request.DeviceId, request.IsAgree);
                    if(DiscoverLocalNetHelper.Instance.MDnsTcpRequestById(request.DeviceId, request.IsAgree) == null)
                    {
                        NFBDHelper.Instance.PhoneConnectRequestArgee(request.IsAgree, request.DeviceId);
                    }
                }

                
                
            }
            catch (Exception e)
            {
                // Exceptions from any of these paths are logged only.
                Log.E("PhoneConnectAnswers " + e?.ToString());
            }

            // The reply is Success even if every path failed or threw.
            return Task.FromResult(new Reply { State = ReplyState.Success });
        }

        /// <summary>
        /// 执行批处理文件。
        /// </summary>
        /// <param name="batPath">批处理文件的完整路径。</param>
        /// <remarks>
        /// 此方法会启动一个新的进程来执行指定的批处理文件。
        /// 批处理文件将在其所在的目录下执行。
        /// 执行过程中，窗口将隐藏，并且会等待批处理文件执行完毕。
        /// </remarks>
        private void RunBat(string batPath) {
            // 创建一个新的进程实例
            System.Diagnostics.Process process = new System.Diagnostics.Process();

            // 获取批处理文件所在的目录信息
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(batPath);

            // 设置进程的工作目录为批处理文件所在的目录，确保批处理文件在正确的位置执行
            process.StartInfo.WorkingDirectory = fileInfo.Directory.FullName;

            // 指定要执行的批处理文件的完整路径
            process.StartInfo.FileName = batPath;

            process.StartInfo.CreateNoWindow = false;

            // 设置窗口为隐藏
            process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

            // 启动进程
            process.Start();

            // 等待进程完成，以确保批处理文件执行完毕后再继续执行代码
            process.WaitForExit();
        }


        /// <summary>
        /// gRpc:获取适配器状态
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<AdapterState> GetAdapterState(Adapter request, ServerCallContext context)
        {
            Log.D("GetAdapterState");

            // state starts as Unknown, so an adapter type other than WiFi or Bluetooth is reported
            // as Unknown.
            RadiosState state = RadiosState.Unknown;
            // 如果请求的适配器是WiFi
            if (request.Adapter_ == AdapterType.WiFi)
            {
                // The Windows RadioState values On, Off and Disabled map one to one onto the proto
                // enum; any other value, such as Unknown, maps to Unknown.
                switch (await EnvironmentHelper.Instance.GetWifiState())
                {
                    case RadioState.On:
                        state = RadiosState.On;
                        break;
                    case RadioState.Off:
                        state = RadiosState.Off;
                        break;
                    case RadioState.Disabled:
                        state = RadiosState.Disabled;
                        break;
                    default:
                        state = RadiosState.Unknown;
                        break;
                }

            }
            // 蓝牙
            else if (request.Adapter_ == AdapterType.BlueTooth)
            {
                // Same mapping as the WiFi branch, applied to the Bluetooth radio.
                switch (await EnvironmentHelper.Instance.GetBluetoothState())
                {
                    case RadioState.On:
                        state = RadiosState.On;
                        break;
                    case RadioState.Off:
                        state = RadiosState.Off;
                        break;
                    case RadioState.Disabled:
                        state = RadiosState.Disabled;
                        break;
                    default:
                        state = RadiosState.Unknown;
                        break;
                }
               
            }

            Log.D("Adapter {0} State{1}", request.Adapter_, state);
            // The reply echoes the requested adapter type, so a client can match replies to
            // requests when it queries both adapters.
            return await Task.FromResult(new AdapterState()
            {
                Adapter = request.Adapter_,
                AdapterState_ = state
            });
        }

        /// <summary>
        /// 处理客户端对适配器状态变化的订阅请求
        /// </summary>
        /// <param name="request">包含订阅请求的详细信息，如请求ID</param>
        /// <param name="responseStream">用于向客户端发送适配器状态变化响应的流</param>
        /// <param name="context">gRPC调用的上下文信息</param>
        /// <returns>一个任务，表示异步操作</returns>
        public override Task SubAdapterStateChangeById(Request request, IServerStreamWriter<AdapterState> responseStream, ServerCallContext context)
        {
            try
            {
                Log.D("SubAdapterStateChangeById requestId {0} 订阅适配器状态变化", request.Id);
                // The radio listeners are started as a fire-and-forget task before the stream is
                // registered; the task's result and any exception are discarded. Each new
                // subscription starts them again.
                _ = Task.Run(async () => { return await EnvironmentHelper.Instance.InitializeRadioStateListeners(); });
                
                // A duplicate Id keeps the first writer, and whichever call exits first removes
                // the shared entry, as in the BLE scan subscription.
                GRpcServiceStreamManager.Instance.adapterStateStreamDic.TryAdd(request.Id, responseStream);
                IServerStreamWriter<AdapterState> value;
                // The one-second polling loop holds the handler thread until unsubscribe or
                // cancellation.
                while (true)
                {
                    // 等待请求结束
                    if (!GRpcServiceStreamManager.Instance.adapterStateStreamDic.ContainsKey(request.Id) || context.CancellationToken.IsCancellationRequested)
                    {
                        // This removal covers cancellation without an UnSub call.
                        GRpcServiceStreamManager.Instance.adapterStateStreamDic.TryRemove(request.Id, out value);
                        break;
                    }
                    Thread.Sleep(1000);
                }
                // Any exception from the base call is caught below and ends the stream as a
                // completed task.
                return base.SubAdapterStateChangeById(request, responseStream, context);
            }
            catch (Exception)
            {
                Log.E("SubAdapterStateChangeById Stream Error  {0} ", request.Id);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// 处理客户端取消订阅适配器状态变化的请求
        /// </summary>
        /// <param name="request">包含取消订阅请求的详细信息，如请求ID</param>
        /// <param name="context">gRPC调用的上下文信息</param>
        /// <returns>一个任务，表示异步操作完成，并包含操作结果的响应</returns>
        public override Task<Reply> UnSubAdapterStateChangeById(Request request, ServerCallContext context)
        {
            Log.D("UnSubAdapterStateChangeById requestId {0} 取消订阅适配器状态变化", request.Id);
            IServerStreamWriter<AdapterState> value;
            // Removing the key ends the matching subscription loop within about a second; an
            // unknown Id still gets Success.
            GRpcServiceStreamManager.Instance.adapterStateStreamDic.TryRemove(request.Id, out value);
            return Task.FromResult(new Reply() { State = ReplyState.Success });
        }

        /// <summary>
        /// gRpc：打开适配器
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<Reply> OpenAdapter(Adapter request, ServerCallContext context)
        {
            Log.D("OpenAdapter 开启{0}适配器操作", request.Adapter_);
            // ret stays false for an adapter type other than WiFi or Bluetooth, so such a request
            // gets Error.
            bool ret = false;
            if (request.Adapter_ == AdapterType.WiFi)
            {
                // Unlike StartBleScan, the open call is awaited here and its bool decides the
                // reply.
                ret = await EnvironmentHelper.Instance.OpenWifi();
            }
            else if (request.Adapter_ == AdapterType.BlueTooth)
            {
                ret = await EnvironmentHelper.Instance.OpenBluetooth();
            }
            return new Reply { State = ret ? ReplyState.Success : ReplyState.Error };
        }

        public override System.Threading.Tasks.Task<Reply> DisposeQrCode(Request request, ServerCallContext context)
        {
            Log.D("DisposeQrCode");

            // This reverses GetQRCodeInfo: advertising is restarted first, then the P2P session
            // that served the QR code is stopped.
            NFBDHelper.Instance.SecularStartAdvertisment();
            NFBDHelper.Instance.P2PStop();
            return System.Threading.Tasks.Task.FromResult(new Reply() { State = ReplyState.Success });
        }

        public override Task<Reply> KeepAlive(Request request, ServerCallContext context)
        {
            // Keep-alive only logs and answers; it touches no state.
            Log.D("KeepAlive");

            return System.Threading.Tasks.Task.FromResult(new Reply() { State = ReplyState.Success });
        }

        /// <summary>
        /// 创建屏幕
        /// </summary>
        /// <param name="request">创建屏幕请求</param>
        /// <param name="context">gRPC调用上下文</param>
        /// <returns>异步任务</returns>
        public override Task<ExtendScreenReply> CreateScreen(CreateScreenRequest request, ServerCallContext context)
        {
            try
            {
                // IsFirstUse is forwarded to the local socket server below but not included in
                // this log line.
                Log.D("Creating screen proxy with Width: {0}, Height: {1}, Fps: {2}, Quality: {3}, Ctx: {4}, IsExtendMode:{5}",
                    request.Width, request.Height, request.Fps, request.Quality, request.Ctx,request.IsExtendMode);
                // The reply reports Success only when this call returns without throwing; any
                // result it produces is not checked.
                LocalSocketServerHelper.Instance.SendCreateScreen(request.Width, request.Height, request.Fps, request.Quality, request.IsFirstUse, request.Ctx,request.IsExtendMode);
                return Task.FromResult<ExtendScreenReply>(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("Error in CreateScreen: {0}", ex.Message);
                return Task.FromResult<ExtendScreenReply>(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Error });
            }
        }

        /// <summary>
        /// 销毁屏幕
        /// </summary>
        /// <param name="request">销毁屏幕请求</param>
        /// <param name="context">gRPC调用上下文</param>
        /// <returns>异步任务</returns>
        public override Task<ExtendScreenReply> DestroyScreen(DestroyScreenRequest request, ServerCallContext context)
        {
            try
            {
                Log.D("Destroying screen proxy with Id: {0}, Ctx: {1}", request.Id, request.Ctx);
                // As with CreateScreen, Success means only that the send returned without an
                // exception.
                LocalSocketServerHelper.Instance.SendDestroyScreen(request.Id, request.Ctx);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("Error in DestroyScreen: {0}", ex.Message);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Error });
            }
        }


        /// <summary>
        /// 暂停屏幕
        /// </summary>
        /// <param name="request">暂停屏幕请求</param>
        /// <param name="context">gRPC调用上下文</param>
        /// <returns>异步任务</returns>
        public override Task<ExtendScreenReply> PauseScreen(PauseScreenRequest request, ServerCallContext context)
        {
            try
            {
                Log.D("Pausing screen proxy with Id: {0}, Ctx: {1}", request.Id, request.Ctx);
                // The screen Id and Ctx are forwarded as given; Success means only that the send
                // did not throw.
                LocalSocketServerHelper.Instance.SendPauseScreen(request.Id, request.Ctx);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("Error in PauseScreen: {0}", ex.Message);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Error });
            }

        }


        /// <summary>
        /// 重新设置屏幕配置
        /// </summary>
        /// <param name="request">重新设置屏幕配置请求</param>
        /// <param name="context">gRPC调用上下文</param>
        /// <returns>异步任务</returns>
        public override Task<ExtendScreenReply> ResetScreenConfig(ResetScreenConfigRequest request, ServerCallContext context)
        {
            try
            {
                Log.D("Resetting screen config proxy with Id: {0}, Width: {1}, Height: {2}, Fps: {3}, Quality: {4}, Ctx: {5}, IsExtendMode:{6}",
                request.Id, request.Width, request.Height, request.Fps, request.Quality, request.Ctx, request.IsExtendMode);
                // All new settings are forwarded in one message together with the screen Id;
                // Success means only that the send did not throw.
                LocalSocketServerHelper.Instance.SendResetScreenConfig(request.Id, request.Width, request.Height, request.Fps, request.Quality, request.Ctx, request.IsExtendMode);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("Error in ResetScreenConfig: {0}", ex.Message);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Error });
            }

        }


        /// <summary>
        /// 恢复屏幕
        /// </summary>
        /// <param name="request">恢复屏幕请求</param>
        /// <param name="context">gRPC调用上下文</param>
        /// <returns>异步任务</returns>
        public override Task<ExtendScreenReply> ResumeScreen(ResumeScreenRequest request, ServerCallContext context)
        {
            try
            {
                Log.D("Resuming screen proxy with Id: {0}, Ctx: {1}", request.Id, request.Ctx);
                // Success means only that the resume message was sent without an exception.
                LocalSocketServerHelper.Instance.SendResumeScreen(request.Id, request.Ctx);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("Error in ResumeScreen: {0}", ex.Message);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Error });
            }
        }

        /// <summary>
        /// 旋转屏幕
        /// </summary>
        /// <param name="request">旋转屏幕请求</param>
        /// <param name="context">gRPC调用上下文</param>
        /// <returns>异步任务</returns>
        public override Task<ExtendScreenReply> RotationScreen(RotationScreenRequest request, ServerCallContext context)
        {
            try
            {
                Log.D("Rotating screen proxy with Id: {0}, Facing: {1}, Ctx: {2}", request.Id, request.Facing, request.Ctx);
                // Facing is forwarded unchanged; Success means only that the send did not throw.
                LocalSocketServerHelper.Instance.SendRotationScreen(request.Id, request.Facing, request.Ctx);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("Error in RotationScreen: {0}", ex.Message);
                return Task.FromResult(new ExtendScreenReply() { State = ExtendScreenReply.Types.ReplyState.Error });
            }

        }


        /// <summary>
        /// 订阅屏幕事件类型
        /// </summary>
        /// <param name="request">ExtendScreenRequest请求对象，包含客户端订阅所需的信息</param>
        /// <param name="responseStream">IServerStreamWriter&lt;ScreenResultEvent&gt;对象，用于向客户端流式发送屏幕事件结果</param>
        /// <param name="context">ServerCallContext对象，表示RPC调用的上下文</param>
        public override Task SubScreenEventType(ExtendScreenRequest request, IServerStreamWriter<ScreenResultEvent> responseStream, ServerCallContext context)
        {
            try
            {
                Log.D("SubScreenEventType requestId {0}", request.Id);

                // A duplicate Id keeps the first writer; both calls then wait on the same key, and
                // whichever exits first removes it.
                GRpcServiceStreamManager.Instance.ScreenResultEventStreams.TryAdd(request.Id, responseStream);
                IServerStreamWriter<ScreenResultEvent> value;
                // The thread stays blocked until UnSubScreenEventType removes the key or the
                // client cancels, polling once a second.
                while (true)
                {
                    if (!GRpcServiceStreamManager.Instance.ScreenResultEventStreams.ContainsKey(request.Id) ||
                        context.CancellationToken.IsCancellationRequested)
                    {
                        // This removal covers cancellation without an unsubscribe call.
                        GRpcServiceStreamManager.Instance.ScreenResultEventStreams.TryRemove(request.Id, out value);
                        break;
                    }

                    Thread.Sleep(1000);
                }

                // Any exception from the base call is caught below and closes the stream as a
                // completed task.
                return base.SubScreenEventType(request, responseStream, context);
            }
            catch (Exception)
            {
                Log.E("SubScreenEventType Stream Error  {0} ", request.Id);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// 订阅屏幕TCCP事件
        /// </summary>
        /// <param name="request">ExtendScreenRequest请求对象，包含客户端订阅所需的信息</param>
        /// <param name="responseStream">IServerStreamWriter&lt;ScreenTccpEvent&gt;对象，用于向客户端流式发送屏幕TCCP事件</param>
        /// <param name="context">ServerCallContext对象，表示RPC调用的上下文</param>
        public override Task SubScreenTccpEvent(ExtendScreenRequest request, IServerStreamWriter<ScreenTccpEvent> responseStream, ServerCallContext context)
        {
            try
            {
                Log.D("SubScreenTccpEvent requestId {0}", request.Id);

                // TCCP screen events use their own dictionary, so this stream is ended only by
                // UnSubScreenTccpEvent or by cancellation, never by UnSubScreenEventType.
                GRpcServiceStreamManager.Instance.ScreenTccpEventStreams.TryAdd(request.Id, responseStream);
                IServerStreamWriter<ScreenTccpEvent> value;
                while (true)
                {
                    if (!GRpcServiceStreamManager.Instance.ScreenTccpEventStreams.ContainsKey(request.Id) ||
                        context.CancellationToken.IsCancellationRequested)
                    {
                        GRpcServiceStreamManager.Instance.ScreenTccpEventStreams.TryRemove(request.Id, out value);
                        break;
                    }
                    // The same once-a-second poll as the other subscriptions; the handler thread
                    // is held for the whole stream.
                    Thread.Sleep(1000);
                }
                // Any exception from the base call is caught below and closes the stream as a
                // completed task.
                return base.SubScreenTccpEvent(request, responseStream, context);
            }
            catch (Exception)
            {
                Log.E("SubScreenEventType Stream Error  {0} ", request.Id);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// 取消订阅屏幕事件
        /// </summary>
        /// <param name="request">请求，包含取消订阅所需的最小实体</param>
        /// <param name="context">gRPC调用的上下文</param>
        public override Task<ExtendScreenReply> UnSubScreenEventType(ExtendScreenRequest request, ServerCallContext context)
        {
            // Only the screen-result stream for this Id is removed; a TCCP event subscription
            // under the same Id stays open.
            IServerStreamWriter<ScreenResultEvent> value;
            GRpcServiceStreamManager.Instance.ScreenResultEventStreams.TryRemove(request.Id, out value);

            return Task.FromResult<ExtendScreenReply>(new ExtendScreenReply()
            {
                State = ExtendScreenReply.Types.ReplyState.Success
            });
        }
        /// <summary>
        /// This removes only the TCCP screen-event stream for the Id, which ends its subscription
        /// loop within about a second; an unknown Id still gets Success.
        /// </summary>
        public override Task<ExtendScreenReply> UnSubScreenTccpEvent(ExtendScreenRequest request, ServerCallContext context)
        {
            IServerStreamWriter<ScreenTccpEvent> value;
            GRpcServiceStreamManager.Instance.ScreenTccpEventStreams.TryRemove(request.Id, out value);
            return Task.FromResult<ExtendScreenReply>(new ExtendScreenReply()
            {
                State = ExtendScreenReply.Types.ReplyState.Success
            });
        }
        /// <summary>
        /// 发送备份消息
        /// </summary>
        /// <param name="request">备份消息，包含data字段</param>
        public override Task<Reply> SendBackupMessage(BackupRequest request, ServerCallContext context)
        {
            // The whole payload is written to the debug log.
            Log.D("SendBackupMessage:" + request.Data);
            // The reply mirrors the bool returned by the local socket server for this message.
            bool result = LocalSocketServerHelper.Instance.SendBackUpMsg(request.Data);
            if (!result)
            {
                return Task.FromResult<Reply>(new Reply()
                {
                    State = ReplyState.Error
                });
            }
            return Task.FromResult<Reply>(new Reply()
            {
                State = ReplyState.Success
            });
        }

        /// <summary>
        /// 获取WiFi直连状态
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<WiFiDirectStatusReply> GetWiFiDirectStatus(Request request, ServerCallContext context) 
        {
            WiFiDirectStatusReply reply = new WiFiDirectStatusReply();
            // The status defaults to Started and changes only when the P2P session is not running.
            reply.Status = WiFiDirectPublisherStatus.Started;
            if (!NFBDHelper.Instance.IsWiFiPtwoPStarted())
            {
                // When P2P is not started, an active Wi-Fi Direct hosted network is reported as
                // Aborted; otherwise the status is Stopped.
                if (NativeWifi.IsWiFiDirectHostedNetwork())
                {
                    reply.Status = WiFiDirectPublisherStatus.Aborted;
                }
                else {
                    reply.Status = WiFiDirectPublisherStatus.Stopped;
                }
            }
            return Task.FromResult<WiFiDirectStatusReply>(reply);
        }


        /// <summary>
        /// Registers the Wi-Fi Direct status stream and blocks with the same one-second poll as the
        /// other subscriptions. After the loop it returns a completed task directly instead of
        /// calling the base implementation.
        /// </summary>
        public override Task SubWiFiDirectStatusChanged(Request request, IServerStreamWriter<WiFiDirectStatusChangedEvent> responseStream, ServerCallContext context) 
        {
            try
            {
                Log.D("SubWiFiDirectStatusChanged requestId " + request.Id);
                // A duplicate Id keeps the first writer, and the first call to exit removes the
                // shared entry.
                GRpcServiceStreamManager.Instance.WiFiDirectStatusChangeStreams.TryAdd(request.Id, responseStream);
                IServerStreamWriter<WiFiDirectStatusChangedEvent> value;
                while (true)
                {
                    // 等待请求结束
                    if (!GRpcServiceStreamManager.Instance.WiFiDirectStatusChangeStreams.ContainsKey(request.Id) || context.CancellationToken.IsCancellationRequested)
                    {
                        // This removal covers cancellation without an UnSub call, so no stale
                        // writer is left behind.
                        GRpcServiceStreamManager.Instance.WiFiDirectStatusChangeStreams.TryRemove(request.Id, out value);

                        break;
                    }
                    Thread.Sleep(1000);
                }
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                // Unlike the other subscriptions, this log includes the exception message.
                Log.E("SubWiFiDirectStatusChanged Stream Error: " + ex.Message + ", requestId: " + request.Id);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Removing the key ends the Wi-Fi Direct subscription loop within about a second; an
        /// unknown Id still gets Success.
        /// </summary>
        public override Task<Reply> UnSubWiFiDirectStatusChanged(Request request, ServerCallContext context) 
        {
            IServerStreamWriter<WiFiDirectStatusChangedEvent> value;
            GRpcServiceStreamManager.Instance.WiFiDirectStatusChangeStreams.TryRemove(request.Id, out value);
            return Task.FromResult(new Reply()
            {
                State = ReplyState.Success
            });
        }


        // 订阅网络共享关闭事件
        public override Task SubPhoneNetworkShareClosed(Request request, IServerStreamWriter<PhoneNetworkShareClosedEvent> responseStream, ServerCallContext context)
        {
            try
            {
                Log.D("SubPhoneNetworkShareClosed requestId {0} 订阅网络共享关闭事件", request.Id);
                // A duplicate Id keeps the first writer; both calls then wait on the same key, and
                // whichever exits first removes it.
                GRpcServiceStreamManager.Instance.PhoneNetworkShareClosedStreams.TryAdd(request.Id, responseStream);
                IServerStreamWriter<PhoneNetworkShareClosedEvent> value;
                while (true)
                {
                    // 等待请求结束
                    if (!GRpcServiceStreamManager.Instance.PhoneNetworkShareClosedStreams.ContainsKey(request.Id) || context.CancellationToken.IsCancellationRequested)
                    {
                        // This removal covers cancellation without an unsubscribe call; the method
                        // then returns a completed task without calling the base implementation.
                        GRpcServiceStreamManager.Instance.PhoneNetworkShareClosedStreams.TryRemove(request.Id, out value);
                        break;
                    }
                    Thread.Sleep(1000);
                }
                return Task.CompletedTask;
            }
            catch (Exception)
            {
                Log.E("SubPhoneNetworkShareClosed Stream Error  {0} ", request.Id);
                return Task.CompletedTask;
            }
        }

        // 取消订阅网络共享关闭事件
        public override Task<Reply> UnSubPhoneNetworkShareClosed(Request request, ServerCallContext context)
        {
            // This is the only unsubscribe handler wrapped in a try, so an exception becomes an
            // Error reply instead of an RPC failure.
            try
            {
                Log.D("UnSubPhoneNetworkShareClosed requestId {0} 取消订阅网络共享关闭事件", request.Id);
                IServerStreamWriter<PhoneNetworkShareClosedEvent> value;
                // Removing the key ends the matching subscription loop on its next check; an
                // unknown Id is a no-op and still answers Success.
                GRpcServiceStreamManager.Instance.PhoneNetworkShareClosedStreams.TryRemove(request.Id, out value);
                return Task.FromResult(new Reply() { State = ReplyState.Success });
            }
            catch (Exception ex)
            {
                Log.E("UnSubPhoneNetworkShareClosed Error {0}", ex);
                return Task.FromResult(new Reply() { State = ReplyState.Error });
            }
        }
    }
}
