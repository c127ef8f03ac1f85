/*
 * Static helpers that publish a string payload to one of the five fixed connectManager topics
 * through the shared MqttLinkCom instance and discard its 1/-1 result. The two properties helpers
 * also pass an id and isPost, which turns on MqttLinkCom's once-per-second resend. Those resends
 * go to the properties topic even when started from PropertiesReplyProperty.
 */
using Newtonsoft.Json;
using Velvirex.CommunicatingModule.LinkCom;
using Velvirex.Helper;

namespace Velvirex.CommunicatingModule.MSGClient
{
    public class WeLinkMsg
    {
        /// <summary>
        /// These topic strings must match MqttLinkCom's exactly, or its receive handler will not
        /// route them.
        /// </summary>
        public static void SendMsgByEvent(string payload)
        {
            MqttLinkCom.Instance.SendMsg("weLink/MQ/localOwnGroupNet/OneLeap/connectManager/event", payload);
        }

        public static void SendMsgByServiceReply(string payload)
        {
            MqttLinkCom.Instance.SendMsg("weLink/MQ/localOwnGroupNet/OneLeap/connectManager/serviceReply", payload);
        }

        public static void SendMsgByService(string payload)
        {
            MqttLinkCom.Instance.SendMsg("weLink/MQ/localOwnGroupNet/OneLeap/connectManager/service", payload);
        }

        public static void PropertiesProperty(string id, string payload, bool isPost = false)
        {
            MqttLinkCom.Instance.SendMsg(id, "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/properties", payload,isPost);
        }

        public static void PropertiesReplyProperty(string id, string payload, bool isPost = false)
        {
             MqttLinkCom.Instance.SendMsg(id, "weLink/MQ/localOwnGroupNet/OneLeap/connectManager/propertiesReply", payload, isPost);
        }

    }
}
