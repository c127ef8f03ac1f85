/*
 * Builds the outgoing TCCP messages for a connected device and writes each finished frame to a
 * BinaryWriter. Most methods serialize a model to JSON, turn the string into bytes, and wrap it
 * either with TccpReceiverUtil.ResponeMaker, always with result code 200 and a request-code
 * constant in the request-id slot, or with TccpReceiverUtil.RequestMaker when this side starts the
 * exchange. The two connect-confirm methods are async void and await the local Bluetooth address
 * before writing, so their frames can reach the writer after frames the caller writes later.
 * GetProductModel reads the computer model through a WMI query and falls back to "N/A".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velvirex.Dictionary;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper.TCCP.Models;
using Windows.Devices.Bluetooth;

using static Velvirex.Helper.TCCP.Models.SupplyProperties;

namespace Velvirex.Helper.TCCP
{
    /// <summary>
    /// The class has no fields; each call builds one frame and writes it to the writer it is given.
    /// </summary>
    public class TccpSenderUtil
    {
        public static void SendExConfigResponse(BinaryWriter writer)
        {
            // A 200 response with no payload, so the frame holds only the code, the ids, the
            // timestamp and the CRC.
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, null, TCCPConstant.REQUEST_CODE_EX_CONFIG);
            writer.Write(sendData);
        }

        /// <summary>
        /// 发送扩展屏能力配置
        /// </summary>
        public static void SendExAbilityResponse(BinaryWriter writer)
        {
            // The ability list is a fixed set of 21 service names, each paired with 0, serialized
            // together with protocolVersion 1 as the response payload.
            List<TccpExAbilityModel.ServiceName> list = new List<TccpExAbilityModel.ServiceName>();
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.video", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.info", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.audio", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.input", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.file", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.hotspot", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.navigation", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.morewindow", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.copy_pictures_taking_photos", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.copy_pictures_with_screenshot", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.copy_files_with_gesture", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.copy_text_with_gesture", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.transfer_files_with_gesture", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.video_support_folding", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.heartbeat", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.screen_control", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.network_sharing", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.mouse_button", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.extendscreen_v3", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.backup", 0));
            list.Add(new TccpExAbilityModel.ServiceName("com.meldaria.pad_network_sharing", 0));
            var model = new TccpExAbilityModel()
            {
                contents = list,
                protocolVersion = 1
            };

            byte[] abilityData = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpExAbilityModel>(model));
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, abilityData, TCCPConstant.REQUEST_CODE_EX_ABILITY);
            writer.Write(sendData);
        }
        /// <summary>
        /// notifySdkPort
        /// </summary>
        public static void SendSdkPortResponse(BinaryWriter writer)
        {
            // Same shape as SendExConfigResponse: a 200 response with no payload, echoing
            // REQUEST_CODE_SDK_PORT.
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, null, TCCPConstant.REQUEST_CODE_SDK_PORT);
            writer.Write(sendData);
        }


        /// <summary>
        /// 设备请求
        /// </summary>
        public static async void SendConnectConfirmResponse(BinaryWriter writer, bool accept, TCCPConstant.NSD_CONNECT_TYPE _connectType)
        {
            // The computer name is capped at 15 characters and replaced by "Unknown" when blank.
            // Example: a 20-character name keeps its first 15, and a 9-character name is used
            // whole.
            const int kMaxLengthOfDeviceModel = 15;
            string name = DeviceUtil.GetComputerName();
            name = string.IsNullOrWhiteSpace(name) ? "Unknown" : name;
            string deviceName = name.Substring(0, name.Length >= kMaxLengthOfDeviceModel ? kMaxLengthOfDeviceModel : name.Length);
            var model = new TccpConnectConfirmResponseModel(accept ? 1 : 0, false, deviceName);

            // Stays 0 whenever the phone MAC cannot be parsed, and that 0 is then passed to the
            // trust lookup.
            ulong macL = 0;

            try
            {
                string[] mac = SupplyProperties.Instance.currentPhone.mac.Split(':');
                byte[] bs = new byte[6];
                // Each colon-separated part is parsed as hex into bs. Fewer than six parts leave
                // the trailing bytes zero, while more than six throw, and the catch then leaves
                // macL at 0. Example: six two-digit groups fill bs[0] to bs[5] in order.
                for (int i = 0; i < mac.Length; i++)
                {
                    byte b = Convert.ToByte(mac[i], 16);
                    bs[i] = b;
                }

                // Bytes6ToULong packs the six bytes into the value that NFBDUtil.IsTrustDevice
                // receives.
                macL = ByteUtil.Bytes6ToULong(bs);
            }
            catch (Exception ex)
            {
                Log.E("parse mac exception: {0}", ex.Message);
            }
            //解析手机USB MAC地址 转long类型相应处理 


            var isRemember = NFBDUtil.IsTrustDevice(macL);


            Log.D(" CONNECT_PHONE_MAC   string{0} ulong{1} isRemember{2}", SupplyProperties.Instance.currentPhone.mac, macL, isRemember.ToString());

            model.isRemember = isRemember;

            // The method may return to its caller here while the address is fetched, and the rest,
            // the write included, runs later. As an async void method, its exceptions outside the
            // try blocks cannot be caught by the caller.
            var macBytes = BluetoothUtil.ConvertToBluetoothAddressBytes(await BluetoothUtil.GetBluetoothAddressAsync());

            // The model carries two different things: isRemember comes from the phone's MAC above,
            // while mac is this machine's own Bluetooth address.
            model.mac = ByteUtil.ConvertByteArrayToStringInHex(macBytes, ":", false);

            byte[] configData = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpConnectConfirmResponseModel>(model));

            // The reply is built by ResponeMaker, so it echoes REQUEST_CODE_CONNECT_CONFIRM in its
            // request-id slot.
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, configData, TCCPConstant.REQUEST_CODE_CONNECT_CONFIRM);

            try
            {

                // A null writer drops the frame without a log entry; a disposed stream, possible
                // because the write comes after an await, is logged rather than thrown.
                if (writer == null) return;
                writer.Write(sendData);
            }
            catch (ObjectDisposedException ex)
            {
                // 捕获并记录异常
                Log.E("Stream has been disposed: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                Log.E("Unexpected error: {0}", ex.Message);
            }

        }//换成TCCP通用响应格式


        /// <summary>
        /// 我们单方向发送请求 设备请求
        /// </summary>
        public static async void SendConnectConfirmRequest(BinaryWriter writer)
        {
            // Here this side starts the connect confirm: the brand, the capped computer name and
            // the Bluetooth address go out through RequestMaker rather than as a response.
            string brandName = "VELVIREX";
            const int kMaxLengthOfDeviceModel = 15;
            string name = DeviceUtil.GetComputerName();
            name = string.IsNullOrWhiteSpace(name) ? "Unknown" : name;
            string deviceName = name.Substring(0, name.Length >= kMaxLengthOfDeviceModel ? kMaxLengthOfDeviceModel : name.Length);

            try
            {
                // Unlike in SendConnectConfirmResponse, the Bluetooth lookup sits inside the try,
                // so its failure is logged and no frame is written.
                string ourBluetoothMac = ByteUtil.ConvertByteArrayToStringInHex(BluetoothUtil.ConvertToBluetoothAddressBytes(await BluetoothUtil.GetBluetoothAddressAsync()), ":", true);

                TccpConnectConfirmModel connectConfirmModel = new TccpConnectConfirmModel(brandName, deviceName, ourBluetoothMac);

                byte[] configData = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpConnectConfirmModel>(connectConfirmModel));

                byte[] sendData = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_CONNECT_CONFIRM, configData);

                writer.Write(sendData);
            }
            catch (Exception ex)
            {
                Log.E("Unexpected error: {0}", ex.Message);
            }

        }//换成TCCP通用请求格式


        /// <summary>
        /// Serializes a NetWorkShareOperateModel, whose isSuccess keeps its default false, and
        /// sends it as a request.
        /// </summary>
        public static void SendNetWorkShareOperateRequest(BinaryWriter writer, bool isEnable)
        {

            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<NetWorkShareOperateModel>(new NetWorkShareOperateModel(isEnable)));

            byte[] sendData = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_NETSHARE_OPERATE, typeBytes);

            writer.Write(sendData);
        }//发送网络共享连接请求




        /// <summary>
        /// 要求关闭镜像 或者 仅为右屏 扩展屏
        /// </summary>
        public static void SendSocketDisconnectRequest(BinaryWriter writer, bool disconnect, bool isStartHeartbeat)
        {

            // The same TccpSocketDisconnectModel payload goes out here as a request and in
            // SendSocketDisconnectResponse as a 200 response; only the framing differs.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpSocketDisconnectModel>(new TccpSocketDisconnectModel(disconnect, isStartHeartbeat)));

            byte[] sendData = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT, typeBytes);

            writer.Write(sendData);
        }//发送断开镜像连接请求

        /// <summary>
        /// 通知工具端关闭镜像
        /// </summary>
        public static void SendSocketDisconnectResponse(BinaryWriter writer, bool disconnect, bool isStartHeartbeat)
        {

            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpSocketDisconnectModel>(new TccpSocketDisconnectModel(disconnect, isStartHeartbeat)));

            // REQUEST_CODE_SOCKET_DISCONNECT is the echoed code here, the same constant that the
            // request version sends as its command.
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, typeBytes, TCCPConstant.REQUEST_CODE_SOCKET_DISCONNECT);

            writer.Write(sendData);
        }//发送断开镜像连接响应


        /// <summary>
        /// 转化成TCCP通用响应的方式
        /// </summary>
        /// <param name="writer"></param>
        public static void SendOpenExpandResponse(BinaryWriter writer)
        {

            // SendOpenExpandResponse and SendTransferMirrorResponse write identical payloads with
            // Type 1, and SendTransferExpandResponse differs only by Type 0. All three answer
            // under REQUEST_CODE_CONNECT_MIRROR, so Type is the only difference in their payloads.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpExpandConfirmModel>(new TccpExpandConfirmModel() { Type = 1, Result = true }));
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, typeBytes, TCCPConstant.REQUEST_CODE_CONNECT_MIRROR);

            writer.Write(sendData);
        }
        /// <summary>
        /// 接收镜像数据--》发送请求给中转模式
        /// </summary>
        /// <param name="writer"></param>
        public static void SendTransferMirrorResponse(BinaryWriter writer)
        {

            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpExpandConfirmModel>(new TccpExpandConfirmModel() { Type = 1, Result = true }));
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, typeBytes, TCCPConstant.REQUEST_CODE_CONNECT_MIRROR);

            writer.Write(sendData);
        }
        /// <summary>
        /// 发送中转数据--》发送请求给扩展模式
        /// </summary>
        /// <param name="writer"></param>
        public static void SendTransferExpandResponse(BinaryWriter writer)
        {
            // Type 0 here, against 1 in the two methods above, is the only difference in the
            // payload.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpExpandConfirmModel>(new TccpExpandConfirmModel() { Type = 0, Result = true }));
            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, typeBytes, TCCPConstant.REQUEST_CODE_CONNECT_MIRROR);

            writer.Write(sendData);
        }

        public static void SendHeartbeat(BinaryWriter writer, bool isNextHearBeat)
        {
            // The heartbeat goes out as a 200 response, not as a request, carrying isNextHearBeat
            // inside TccpSocketHeartbeatModel.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpSocketHeartbeatModel>(new TccpSocketHeartbeatModel(isNextHearBeat)));
            //发送响应心跳

            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, typeBytes, TCCPConstant.REQUEST_CODE_SOCKET_HEARTBEAT);

            writer.Write(sendData);
        }

        //发送画面接受完成
        public static void SendReceiveSuccess(BinaryWriter writer, bool isNextHearBeat)
        {
            // Same 200-response framing as the heartbeat, echoing REQUEST_CODE_SCEEN_DISPLAY.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<TccpDisplayModel>(new TccpDisplayModel(isNextHearBeat)));

            byte[] sendData = TccpReceiverUtil.ResponeMaker(200, typeBytes, TCCPConstant.REQUEST_CODE_SCEEN_DISPLAY);

            writer.Write(sendData);
        }




        /// <summary>
        /// //发送PC client 断开请求
        /// </summary>
        public static void SendPCManagerDisConnnectRequest(BinaryWriter writer)
        {

            // Sent through RequestMaker, so it carries the fixed request id and this side's
            // timestamp instead of echoing a code from the peer.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<d<bool>>(new d<bool>(true)));
            byte[] sendData = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_DISCONNECT, typeBytes);
            writer.Write(sendData);
        }//PC 发送退出 请求


        /// <summary>
        /// 发送设备型号名称
        /// </summary>
        public static void SendSocketDeviceName(BinaryWriter writer)
        {

            // The payload wraps the WMI model string from GetProductModel, which is "N/A" when the
            // query fails or returns nothing.
            byte[] typeBytes = ByteUtil.String2Bytes(JsonUtil.Serialize<f<string>>(new f<string>(GetProductModel())));
            byte[] sendData = TccpReceiverUtil.RequestMaker(TCCPConstant.REQUEST_GETDEVICENAME, typeBytes);
            writer.Write(sendData);
        }//PC 发送设备名称 请求

        public static string GetProductModel()
        {
            return GetWMIProperty("Win32_ComputerSystem", "model");
        }

        /// <summary>
        /// Builds the query by concatenation: className Win32_ComputerSystem and propertyName model
        /// give "Select model from Win32_ComputerSystem". Only the first returned object is read,
        /// and a null property, an empty result or any exception all give "N/A".
        /// </summary>
        private static string GetWMIProperty(string className, string propertyName)
        {
            try
            {
                // 创建查询管理对象
                var searcher = new System.Management.ManagementObjectSearcher("Select " + propertyName + " from " + className);

                foreach (System.Management.ManagementObject managementObject in searcher.Get())
                {
                    // 返回指定的属性值
                    return managementObject[propertyName]?.ToString() ?? "N/A";
                }
            }
            catch (Exception ex)
            {
                // Errors go to the console, not to Log, and the method still returns "N/A" below.
                Console.WriteLine($"Error fetching {propertyName} from {className}: {ex.Message}");
            }
            return "N/A";
        }
    }
}
