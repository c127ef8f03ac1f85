/*
 * Exposes BLE GATT characteristics 2 and 3 as a gRPC service. The unary ReadWriteCharacteristics
 * picks a handler from the first eight characters of the UUID. A write to characteristic 3 parses
 * a JSON device description into a PhoneSearched and keeps it per caller address in
 * _03requestedDict. SubscribeCharacteristics reads a stream of characteristic-3 requests. Flag 1
 * stores the caller's response stream in the static _activeStreams and, if that address wrote
 * characteristic 3 earlier, either notifies at once or asks for consent. gRpcBleGattNotify later
 * takes the stream out and writes Wi-Fi P2P connection details or an error byte.
 */
using BleGattRpc;
using Grpc.Core;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Google.Protobuf;
using Velvirex.Dictionary.NFBD;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary.Constant;
using static Velvirex.Helper.TCCP.Models.SupplyProperties;

namespace Velvirex.ConnectCore.gRpc
{
    /// <summary>
    /// The shared state has two scopes. _activeStreams is static and shared with the static notify
    /// methods. _03requestedDict is an instance field, so a characteristic-3 write and a later
    /// subscription see the same entry only when the same service instance serves both.
    /// </summary>
    public class gRpcBleGattService : BleGattService.BleGattServiceBase
    {
        /// <summary>
        /// 处理读/写特征请求
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<BleGattRpc.DataResponse> ReadWriteCharacteristics(BleGattRpc.DataRequest request, ServerCallContext context)
        {
            Log.D($"Received ReadWriteCharacteristics request: Cmd={request.Cmd}, RequestId={request.RequestId}, Address={request.Address}, Uuid={request.Uuid}");

            // Stays -1 for any UUID prefix other than the two handled, and for a characteristic-2
            // read that produced no data.
            int result = -1; // 默认返回值

            // The response echoes the request's identifying fields, and Data starts empty. An
            // unknown UUID or unknown Cmd therefore returns empty data.
            BleGattRpc.DataResponse response = new BleGattRpc.DataResponse()
            {
                Cmd = request.Cmd,
                ResponseId = request.RequestId,
                Address = request.Address,
                Uuid = request.Uuid,
                Data = ByteString.Empty,
            };
            // Substring throws ArgumentOutOfRangeException when Uuid has fewer than 8 characters;
            // nothing here catches it, so it reaches the gRPC runtime.
            string uuidPrefix = request.Uuid.Substring(0, 8); // 提取uuid的前8个字符
            switch (uuidPrefix)
            {
                // Result is 1 for any Cmd on this characteristic, even one that is neither "write"
                // nor "read", in which case Data stays empty.
                case "00000002": // 特征 2 的值为 0000000000000002
                    result = 1;
                    if (request.Cmd == "write")
                    {
                        // WriteRequest02 ignores its input and always yields empty data.
                        response.Data = WriteRequest02(request.Address, request.Data);
                        Log.D($"WriteRequest02 executed: Address={request.Address}, Data={request.Data}");
                    }
                    else if (request.Cmd == "read")
                    {
                        // Yields the connection JSON, or empty data when Wi-Fi P2P could not be
                        // started within the polling window of StartP2PAsync.
                        response.Data = await ReadRequest02(request.Address, request.Data);
                        Log.D($"ReadRequest02 executed: Address={request.Address}, Data={response.Data}");
                        // 设置错误结果
                        if (response.Data == ByteString.Empty)
                        {
                            // Empty data is ReadRequest02's only failure signal. ByteString
                            // equality compares content, so any zero-length result turns the
                            // result back to -1.
                            result = -1;
                        }
                    }
                    break;

                // A write here records the sender's device description and answers with empty data
                // and result 1, even when parsing fails. A read answers with one status byte.
                case "00000003": // 特征 3 的值为 0000000000000003
                    result = 1;
                    if (request.Cmd == "write")
                    {
                        response.Data = WriteRequest03(request.Address, request.Data);
                        Log.D($"WriteRequest03 executed: Address={request.Address}, Data={request.Data}");
                    }
                    else if (request.Cmd == "read")
                    {
                        response.Data = ReadRequest03(request.Address, request.Data);
                        Log.D($"ReadRequest02 executed: Address={request.Address}, Data={response.Data}");
                    }
                    break;
                default:
                    break;
            }
            // Set after the switch so the value chosen in whichever branch ran is the one
            // returned.
            response.Result = result;
            Log.D($"Response sent for Data: {response.Data}");
            return response;
        }
        /// <summary>
        /// Keyed by the gRPC request's Address, which is the same key SubscribeCharacteristics
        /// looks up. Holds the PhoneSearched from that address's latest characteristic-3 write and
        /// is cleared wholesale once it reaches 10 entries.
        /// </summary>
        private ConcurrentDictionary<string, PhoneSearched> _03requestedDict = new ConcurrentDictionary<string, PhoneSearched>();

        /// <summary>
        /// Keyed by the subscription request message itself, not by address, so every lookup by
        /// address scans all entries. Protobuf-generated messages compare by field values, so
        /// re-sending an identical request replaces the stored writer.
        /// </summary>
        private static readonly ConcurrentDictionary<BleGattRpc.DataRequest, IServerStreamWriter<BleGattRpc.DataResponse>>  _activeStreams 
            = new ConcurrentDictionary<BleGattRpc.DataRequest, IServerStreamWriter<BleGattRpc.DataResponse>>();

        /// <summary>
        /// 处理订阅请求
        /// </summary>
        /// <param name="requestStream"></param>
        /// <param name="responseStream"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task SubscribeCharacteristics(IAsyncStreamReader<BleGattRpc.DataRequest> requestStream, IServerStreamWriter<BleGattRpc.DataResponse> responseStream, ServerCallContext context)
        {
            // Any exception, including a short UUID, ends the loop and is only logged; the call
            // then completes normally.
            try
            {
                // Runs until the client closes its side or a break below. Every break ends the
                // whole subscription call, not just the current request.
                while (await requestStream.MoveNext()) // 异步等待并检查是否有新的请求
                {
                    var request = requestStream.Current;
                    // 检查请求的特征值是否为 00000003
                    string uuidPrefix2 = request.Uuid.Substring(0, 8); // 取 UUID 前8位
                    Log.D($"Subscription request with UUID prefix: {uuidPrefix2}, Address: {request.Address}, Data: {request.Data}");

                    // A request for any other characteristic ends the call instead of being
                    // skipped.
                    if (uuidPrefix2 != "00000003")
                    {
                        break; // 不是 00000003，直接返回
                    }

                    // 确保 Data 长度为 1 字节
                    if (request.Data.Length != 1)
                    {
                        // Only a single-byte payload is accepted, because its one byte is the
                        // on/off flag.
                        break; // 长度不符，直接返回
                    }

                    // 检查 request.Data 的第一个字节
                    int dataFlag = request.Data.ToByteArray()[0];
                    // Flags other than 0 and 1 fall through both branches and are ignored; the
                    // loop just waits for the next request.
                    if (dataFlag == 0x00)
                    {
                        // 停止订阅
                        foreach (var kvp in _activeStreams)
                        {
                            // ConcurrentDictionary allows removal while enumerating. Every stream
                            // registered for this address is dropped, not only the one from this
                            // call.
                            if (kvp.Key.Address == request.Address)
                            {
                                _activeStreams.TryRemove(kvp.Key, out _);
                            }
                        }
                        Log.D("Subscription stopped for Address: " + request.Address);
                        break;
                    }
                    else if (dataFlag == 0x01)
                    {
                        // 开启订阅
                        var address = request.Address;
                        // Registering first lets the gRpcBleGattNotify calls below find this
                        // stream.
                        _activeStreams.AddOrUpdate(
                            request,
                            responseStream,
                            (key, oldValue) => responseStream // 如果 request 已存在，则更新对应的 responseStream
                        );
                        Log.D("Subscription started for Address: " + address);

                        // The consent logic runs only when the same address already wrote
                        // characteristic 3; otherwise the stream waits until gRpcBleGattNotify is
                        // called for this address.
                        if (_03requestedDict.ContainsKey(address))
                        {
                            PhoneSearched nfbdPhoneSearched = _03requestedDict[address];
                            var isPhoneConnectedThisBoot = AppUtil.IsPhoneConnectedThisBoot();
                            Log.D($"{nameof(isPhoneConnectedThisBoot)}: {isPhoneConnectedThisBoot}");
                            // A non-empty version with a decrypted Request of "accept" is approved
                            // without asking. For example, version "1.0" with Request "accept" is
                            // notified at once. WriteRequest03 stores "" when the version is
                            // missing, so such clients skip this shortcut.
                            if (nfbdPhoneSearched?.version != "")
                            {
                                if (nfbdPhoneSearched?.encrypt?.Request == "accept")
                                {
                                    // gRpcBleGattNotify removes the stream just added, so the
                                    // client must subscribe again to get another notification. The
                                    // loop keeps reading requests.
                                    gRpcBleGattNotify(address, true);
                                    continue;
                                }
                            }

                            // The first phone since boot is approved automatically and its time is
                            // recorded. Any later phone goes through the consent dialog, and its
                            // stream stays registered until something calls gRpcBleGattNotify for
                            // this address.
                            if (!AppUtil.IsPhoneConnectedThisBoot())
                            {
                                gRpcBleGattNotify(address, true);
                                AppUtil.RecordFirstPhoneConnectionTime();
                            }
                            else
                            {
                                gRpcClient.Instance.ShowAgreeConnectDialog(nfbdPhoneSearched);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.E("Error in SubscribeCharacteristics: " + ex.Message);
            }
        }

        /// <summary>
        /// 发送数据给特定客户端
        /// </summary>
        /// <param name="address"></param>
        /// <param name="isAgree"></param>
        /// <returns></returns>
        public static bool gRpcBleGattNotify(string address, bool isAgree)
        {
            // Stops at the first entry for the address, so only one stream per call is notified.
            // True means the write was scheduled, not delivered.
            foreach (var kvp in _activeStreams)
            {
                if (kvp.Key.Address == address)
                {
                    if (_activeStreams.TryRemove(kvp.Key, out var responseStream))
                    {
                        // 将写入通知操作移到后台线程
                        Task.Run(() => HandleClientNotification(kvp.Key, responseStream, isAgree));
                        return true;
                    }
                }
            }
            return false; // 如果没有匹配的客户端或写入失败，则返回 false
        }

        /// <summary>
        /// 处理客户端通知
        /// </summary>
        /// <param name="key"></param>
        /// <param name="responseStream"></param>
        /// <param name="isAgree"></param>
        /// <returns></returns>
        private static async Task HandleClientNotification(BleGattRpc.DataRequest key, IServerStreamWriter<BleGattRpc.DataResponse> responseStream, bool isAgree)
        {
            try
            {
                // 打印传入参数
                Log.D($"HandleClientNotification started for RequestId: {key.RequestId}, Cmd: {key.Cmd}, Address: {key.Address}, Uuid: {key.Uuid}, IsAgree: {isAgree}");

                // Notifications carry Result 0, unlike the 1 or -1 of the unary call.
                var response = new BleGattRpc.DataResponse()
                {
                    ResponseId = key.RequestId,
                    Result = 0,
                    Cmd = key.Cmd,
                    Address = key.Address,
                    Uuid = key.Uuid
                };

                if (isAgree)
                {
                    Log.D("Agreement is true, checking WiFi P2P status...");

                    // 如果同意连接，获取 WiFi P2P 信息并发送
                    ByteString byteString = ByteString.Empty;

                    // Starts Wi-Fi P2P on demand and waits for it through StartP2PAsync before
                    // reading channel and MAC.
                    if (!NFBDHelper.Instance.IsWiFiPtwoPStarted())
                    {
                        var isSuccess = await StartP2PAsync();
                        Log.D($"P2P start result: {isSuccess}");
                        if (!isSuccess)
                        {
                            // A single 0xFF byte signals failure, the same byte that a refusal
                            // sends below.
                            response.Data = ByteString.CopyFrom(0xFF); // 设置错误结果
                            await responseStream.WriteAsync(response);
                            Log.D("Response sent with error data due to P2P start failure.");
                            return;
                        }
                    } 

                    var nfbdGoChannel = P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel();

                    Log.D($"P2P channel: {nfbdGoChannel}");

                    // Two ports are reserved: the first free one from 10000, and a second searched
                    // from one past the first. For example, 10000 gives a search from 10001. The %
                    // 65535 wraps a first port of 65534 to a search starting at 0.
                    var firstAvailablePort1 = DeviceUtil.GetFirstAvailablePort(10000); // 从端口 10000 开始找第一个可用端口
                    var firstAvailablePort2 = DeviceUtil.GetFirstAvailablePort((firstAvailablePort1 + 1) % 65535); // 从 firstAvailablePort1 后一个端口找可用端口
                    var ssid = SupplyProperties.Instance.pcConnectStatus.ssid;
                    var pwd = WifiP2PConstant.AP_PWD;
                    int p1 = firstAvailablePort1;
                    int p2 = firstAvailablePort2;
                    var mac = await NFBDUtil.GetWiFiDirectMacAddress();
                    var channel = (int)nfbdGoChannel;

                    // Carries ssid, password, both ports, MAC and channel. ReadRequest02 builds
                    // the same set plus the host name.
                    string gattResponseJson = JsonUtil.Serialize(new GattChar0003Response(
                        ssid,
                        pwd,
                        p1,
                        p2,
                        mac,
                        channel
                    ));

                    Log.D($"GattChar0003Response: {gattResponseJson}");

                    // The JSON travels as UTF-8 bytes in the notification payload.
                    response.Data = ByteString.CopyFromUtf8(gattResponseJson);
                }
                else
                {
                    // Refusal sends the single error byte instead of connection details.
                    response.Data = ByteString.CopyFrom(0xFF);
                    Log.D("Agreement is false, setting response data to error byte.");
                }

                // 发送响应数据
                await responseStream.WriteAsync(response);
                Log.D("Response successfully sent.");
            }
            catch (Exception ex)
            {
                Log.E("Error handling notification: " + ex.Message);
            }
        }


        /// <summary>
        /// 处理读请求 Characteristic 2
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private async Task<ByteString> ReadRequest02(string address, ByteString data)
        {
            // Empty data is the failure sentinel that ReadWriteCharacteristics turns into result
            // -1.
            ByteString byteString = ByteString.Empty;
            if (!NFBDHelper.Instance.IsWiFiPtwoPStarted())
            {
                var isSuccess = await StartP2PAsync();
                if (!isSuccess)
                {
                    return byteString;
                }
            } 

            // The group-owner channel, both ports and the MAC are gathered the same way as in
            // HandleClientNotification. The MAC comes from GetWiFiDirectDefMacAddress rather than
            // the awaited GetWiFiDirectMacAddress.
            var nfbdGoChannel = P2PConnect.P2pChannnelUtil.NfbdQueryGoChannel();

            var firstAvailablePort1 = DeviceUtil.GetFirstAvailablePort(10000); // 从端口 10000 开始找第一个可用端口
            var firstAvailablePort2 = DeviceUtil.GetFirstAvailablePort((firstAvailablePort1 + 1) % 65535); // 从 firstAvailablePort1 后一个端口找可用端口
            var hostname = Velvirex.Helper.DeviceUtil.GetComputerName();

            // Field order follows the GattChar0002Response constructor: host name first, then
            // ssid, password, ports, MAC and channel.
            string gattResponseJson = JsonUtil.Serialize(new GattChar0002Response(
                hostname,
                SupplyProperties.Instance.pcConnectStatus.ssid,
                WifiP2PConstant.AP_PWD,
                firstAvailablePort1,
                firstAvailablePort2,
                Velvirex.Helper.NFBDUtil.GetWiFiDirectDefMacAddress(),
                (int)nfbdGoChannel
                ));

            byteString = ByteString.CopyFromUtf8(gattResponseJson);

            return byteString; // 返回读取的结果
        }

        /// <summary>
        /// Requests the start, then polls every 150 ms. The timeout is tested before each delay and
        /// fails only when elapsed exceeds 3000, so it gives up after 21 delays (3150 ms). If P2P
        /// is already up at the first check, it returns true without waiting.
        /// </summary>
        private async static Task<bool> StartP2PAsync()
        {
            NFBDHelper.Instance.P2PStart();

            // 超时时间设置
            int timeout = 3000; // 最大等待时间（毫秒）
            int elapsed = 0;    // 已等待时间
            int delayInterval = 150; // 每次检查的间隔时间（毫秒）

            // 异步轮询检查
            while (!NFBDHelper.Instance.IsWiFiPtwoPStarted())
            {
                if (elapsed > timeout)
                {
                    return false; // 超时逻辑
                }

                await Task.Delay(delayInterval); // 异步延时
                elapsed += delayInterval;        // 更新已等待时间
            }
            return true;
        }

        /// <summary>
        /// 处理写请求 Characteristic 2
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private ByteString WriteRequest02(string address, ByteString data)
        {
            // Both arguments are ignored, so a characteristic-2 write never has an effect.
            return ByteString.Empty; // 返回写请求的结果
        }

        /// <summary>
        /// 处理读请求 Characteristic 3
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private ByteString ReadRequest03(string address, ByteString data)
        {
            // One status byte: 0x10 when the PC is not busy, 0xF0 when it is.
            if (!SupplyProperties.Instance.pcConnectStatus.isPCBusy)
            {
                return ByteString.CopyFrom(0x10); // 返回可连接状态
            }
            else
            {
                return ByteString.CopyFrom(0xF0); // 返回忙碌状态
            }
        }

        /// <summary>
        /// 处理写请求 Characteristic 3
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private ByteString WriteRequest03(string address, ByteString data)
        {

            // Payloads of zero or one byte are ignored and nothing is recorded.
            if (data.Length > 1)
            {
                string jsonString = data.ToStringUtf8();
                try
                {
                    // A null result leaves every field at its default below. Any exception inside
                    // this try, including from decryption or JSON parsing, returns empty data and
                    // stores nothing.
                    var gattCharRsp = JsonUtil.Deserialize<GattChar0003Request>(jsonString);
                    var name = gattCharRsp != null && !string.IsNullOrWhiteSpace(gattCharRsp.DeviceName)
                        ? gattCharRsp.DeviceName
                        : "Unknown Device"; // 如果为空，则返回默认值
                    var mac = gattCharRsp != null && !string.IsNullOrWhiteSpace(gattCharRsp.DeviceMac)
                        ? gattCharRsp.DeviceMac
                        : ""; // 如果为空，则返回默认值
                    var connectType = gattCharRsp != null && !string.IsNullOrWhiteSpace(gattCharRsp.ConnectType)
                        ? gattCharRsp.ConnectType
                        : ""; // 如果为空，则返回默认值
                    var version = gattCharRsp != null && !string.IsNullOrWhiteSpace(gattCharRsp.Version)
                        ? gattCharRsp.Version
                        : ""; // 如果为空，则返回默认值
                    // The Encrypt field is decrypted first and only then parsed as EncryptData at
                    // the next steps.
                    var encrypt = NFBDUtil.DecryptAES(gattCharRsp != null && !string.IsNullOrWhiteSpace(gattCharRsp.Encrypt)
                        ? gattCharRsp.Encrypt
                        : "", "<AES_SECRET_KEY>"); // 如果为空，则返回默认值
                    byte byData = gattCharRsp != null
                        ? gattCharRsp.ProductSubType
                        : (byte)0x00; // 如果为空，则返回默认值
                    Log.DBle($"ProductSubType: {byData}");
                    PCConnectDeviceType eType = PCConnectDeviceType.Phone;
                    // Sub-type 0x12 becomes Tablet; every other value, including a missing
                    // payload's 0x00, stays Phone.
                    if (byData == 0x12) eType = PCConnectDeviceType.Tablet; // 如果 type 是 0x12，则设置为平板
                    EncryptData encryptData = JsonUtil.Deserialize<EncryptData>(encrypt); // 解析加密数据
                    // Without a MAC nothing is recorded, so a later subscription from this address
                    // never reaches the consent logic.
                    if (string.IsNullOrWhiteSpace(mac))
                    {
                        return ByteString.Empty; // 如果 MAC 地址为空，则返回空字节数组
                    }
                    ulong ulMac;
                    try
                    {
                        // 分割 MAC 地址字符串并解析为字节数组
                        var macParts = mac.Split(':');
                        byte[] macBytes = new byte[6];

                        for (int i = 0; i < macParts.Length; i++)
                        {
                            // 将每个 MAC 地址部分解析为字节
                            byte macByte = Convert.ToByte(macParts[i], 16);
                            macBytes[i] = macByte;
                        }
                        ulMac = macBytes.Bytes6ToULong(); // 将字节数组转换为 ulong 类型的 MAC 地址
                    }
                    catch (Exception)
                    {
                        return ByteString.Empty; // 如果解析失败，则返回空字节数组
                    }

                    // 返回解析结果
                    PhoneSearched nfbdPhoneSearched = new PhoneSearched(name, ulMac, PCConnectDeviceType.Phone);
                    // The gRPC caller's address is stored as deviceId and is also the dictionary
                    // key.
                    nfbdPhoneSearched.deviceId = address;
                    nfbdPhoneSearched.connectType = connectType;
                    nfbdPhoneSearched.version = version;
                    nfbdPhoneSearched.encrypt = encryptData;
                    nfbdPhoneSearched.phoneType = eType;
                   
                    // Reaching 10 entries wipes all of them before adding, even when this address
                    // is already present. The 11th distinct address leaves a dictionary with one
                    // entry.
                    if (_03requestedDict.Count >= 10)
                    {
                        _03requestedDict.Clear();
                    }
                    // The latest write from an address replaces the earlier one.
                    _03requestedDict.AddOrUpdate(
                            address,
                            nfbdPhoneSearched,
                            (key, oldValue) => nfbdPhoneSearched
                        );

                    return ByteString.Empty; // 返回写请求的结果
                }
                catch (Exception)
                {
                    // 如果解析失败，返回空字节数组
                    return ByteString.Empty; // 返回空字节数组
                }
            }
            else
            {
                return ByteString.Empty; // 返回空字节数组
            }
        }
    }
}
