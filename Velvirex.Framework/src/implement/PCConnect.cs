/*
 * Handles incoming service requests by calling a device or socket helper and then sending a JSON
 * reply through WeLinkMsg. Each lowercase handler takes a RequestModel, performs its action, and
 * replies with flag 200, the request's id echoed back and a serviceId naming the handler. The
 * reply is sent only after the action returns normally, and no handler inspects an outcome before
 * reporting 200. The capitalized methods implement IPCConnect by forwarding to the NFBDHelper
 * singleton, and the scan, advertising and connect handlers go through them.
 */
using System;
using System.Text.RegularExpressions;
using Velvirex.CommunicatingModule.MSGClient;
using Velvirex.ConnectCore;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Framework.Interface;
using Velvirex.Helper;
using Velvirex.Helper.Socket.Models.WeLinkJson.Server;
using Velvirex.Helper.Socket.Models.WeLinkJson.ServerModels;
using Velvirex.Helper.TCCP;
using Velvirex.Helper.TCCP.Models;

namespace Velvirex.Framework.implement
{
	/// <summary>
	/// Holds no fields; handlers reach shared state only through helper singletons, so any instance
	/// behaves the same.
	/// </summary>
	public class PCConnect : IPCConnect
    {
        public void startScan(RequestModel requestModel)
        {
            this.StartScan();
            // The empty anonymous object becomes the reply's ret payload, so the caller gets only
            // the id, status and serviceId.
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "startScan",
                msg = "servce.reply"
            }));
        }

        public void stopScan(RequestModel requestModel)
        {
            this.StopScan();
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "stopScan",
                msg = "servce.reply"
            }));
        }

        public void startAdvertisment(RequestModel requestModel)
        {
            this.StartAdvertisment();
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "startAdvertisment",
                msg = "servce.reply"
            }));
        }

        public void stopAdvertisment(RequestModel requestModel)
        {
            this.StopAdvertisment();
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "StopAdvertisment",
                msg = "servce.reply"
            }));
        }

        public void connect(RequestModel requestModel)
        {
            // objectParams.bleAddressInBytes is passed on as received, and the reply waits on
            // nothing beyond this call returning.
            this.SelectTargetDevice(requestModel.objectParams.bleAddressInBytes);
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "connect",
                msg = "servce.reply"
            }));
        }

        public void disconnect(RequestModel requestModel)
        {
            // Disconnect goes through the local socket server rather than NFBDHelper, passing 0 to
            // SendDisconnect.
            LocalSocketServerHelper.Instance.SendDisconnect(0);
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "disconnect",
                msg = "servce.reply"
            }));
        }

        public void getQRCodeInfo(RequestModel requestModel)
        {
            // While GetP2PQrCode returns the exact text "Wait P2PStart", no reply is sent at all,
            // so the requester hears nothing for that id.
            string p2PQrCode = NFBDHelper.Instance.GetP2PQrCode();
            if (!p2PQrCode.Equals("Wait P2PStart"))
            {
                // ret pairs the request's objectParams.context with the code string, letting the
                // caller match the code to its own context value.
                Tuple<int, string> value = new Tuple<int, string>(requestModel.objectParams.context, p2PQrCode);
                WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
                {
                    id = requestModel.id,
                    flag = 200,
                    ret = value,
                    serviceId = "getQRCodeInfo",
                    msg = "servce.reply"
                }));
            }
        }

        public void startCast(RequestModel requestModel)
        {
            // Starting a cast is a recast request to the local socket server; no NFBDHelper step
            // is involved.
            LocalSocketServerHelper.Instance.SendReCast();
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "startCast",
                msg = "servce.reply"
            }));
        }

        public void stopCast(RequestModel requestModel)
        {
            // Stops the cast window through the local socket server before replying.
            LocalSocketServerHelper.Instance.StopCastWindow();
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "stopCast",
                msg = "servce.reply"
            }));
        }

        public void phoneConnectRequest(RequestModel requestModel)
        {
            // objectParams.isAgree and objectParams.deviceId go to PhoneConnectRequestArgee as
            // given.
            NFBDHelper.Instance.PhoneConnectRequestArgee(requestModel.objectParams.isAgree, requestModel.objectParams.deviceId);
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "phoneConnectRequest",
                msg = "servce.reply"
            }));
        }

        public void startShareNetwork(RequestModel requestModel)
        {
            // Only sends the success reply; unlike stopShareNetwork, no network-share or
            // button-state request is issued.
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "startShareNetwork",
                msg = "servce.reply"
            }));
        }

        public void stopShareNetwork(RequestModel requestModel)
        {
            // The order is fixed: the TCCP client is first asked to turn network sharing off, then
            // the socket server is told the AP-open button state is false, and the reply follows
            // both.
            TccpClientHelper.Instance.SendNetWorkShareOperateRequest(false);
            LocalSocketServerHelper.Instance.SendAPOPENButtonState(false);
            var value = new { };
            WeLinkMsg.SendMsgByServiceReply(JsonUtil.Serialize(new ResponseModel
            {
                id = requestModel.id,
                flag = 200,
                ret = value,
                serviceId = "stopShareNetwork",
                msg = "servce.reply"
            }));
        }

        public void GetAppProperty(PropertiesModel propertiesModel)
        {
            ObjectParams objectParams = new ObjectParams();
            // Values come from GetCurrentPhoneProperties for exactly the requested keys; the reply
            // carries code 200, a fresh timestamp and method "property.readReply".
            objectParams.property = SupplyProperties.Instance.GetCurrentPhoneProperties(propertiesModel.objectParams.keys);
            string s = JsonUtil.Serialize(new PropertiesReplyModel
            {
                id = propertiesModel.id,
                code = 200,
                time = JsonUtil.GetTimeStamp(),
                objectParams = objectParams,
                method = "property.readReply"
            });
            // The serialized reply holds the text "propertiesName" where key names belong. Each
            // pass replaces only the first remaining occurrence, so keys are matched to
            // placeholders by order. For keys [a, b], the first placeholder becomes a and the
            // second becomes b. This requires one placeholder per key, in the same order as the
            // keys.
            Regex regex = new Regex("propertiesName");
            foreach (string replacement in propertiesModel.objectParams.keys)
            {
                s = regex.Replace(s, replacement, 1);
            }
            // The rewritten string goes out through PropertiesReplyProperty with the request id
            // and false, not through the service-reply path the other handlers use.
            WeLinkMsg.PropertiesReplyProperty(propertiesModel.id, s, false);
        }

        /// <summary>
        /// These IPCConnect methods each forward in one line to the matching NFBDHelper singleton
        /// method and keep no state of their own.
        /// </summary>
        public void StartScan()
        {
            NFBDHelper.Instance.StartScan();
        }

        public void StopScan()
        {
            NFBDHelper.Instance.StopScan();
        }

        public void StartAdvertisment()
        {
            NFBDHelper.Instance.StartAdvertisment();
        }

        public void StopAdvertisment()
        {
            NFBDHelper.Instance.StopAdvertisment();
        }

        public void SelectTargetDevice(byte[] bleAddressInBytes)
        {
            // The address bytes are handed over as received, with no length check.
            NFBDHelper.Instance.SelectTargetDeviceAddress(bleAddressInBytes);
        }
    }
}
