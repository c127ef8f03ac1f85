using Velvirex.Helper.TCCP.Models;

namespace Velvirex.Helper.TCCP
{
    /// <summary>
    /// The JSON payloads of the TCCP requests the phone sends, read into their models; a payload
    /// that is not JSON throws.
    /// </summary>
    public static class TccpModelParseUtil
    {
        public static TccpExAbilityModel ParseExAbilityModel(string json)
        {
            return JsonUtil.Deserialize<TccpExAbilityModel>(json);
        }

        public static TccpSdkPortModel ParseSdkPortModel(string json)
        {
            return JsonUtil.Deserialize<TccpSdkPortModel>(json);
        }

        public static TccpConnectConfirmModel ParseConnectConfirmModel(string json)
        {
            return JsonUtil.Deserialize<TccpConnectConfirmModel>(json);
        }

        public static TccpConnectConfirmResponseModel ParseConnectConfirmResponseModel(string json)
        {
            return JsonUtil.Deserialize<TccpConnectConfirmResponseModel>(json);
        }

        public static TccpSocketDisconnectModel ParseSocketDisconnectModel(string json)
        {
            return JsonUtil.Deserialize<TccpSocketDisconnectModel>(json);
        }

        public static TccpSocketHeartbeatModel HeartbeatInterval(string json)
        {
            return JsonUtil.Deserialize<TccpSocketHeartbeatModel>(json);
        }

        public static TccpDisplayModel ONOFFStateIntModel(string json)
        {
            return JsonUtil.Deserialize<TccpDisplayModel>(json);
        }

        public static TccpNetWorkShareChangeModel NetWorkShareChangeModel(string json)
        {
            return JsonUtil.Deserialize<TccpNetWorkShareChangeModel>(json);
        }

        public static Models.NetWorkShareOperateModel NetWorkShareOperateModel(string json)
        {
            return JsonUtil.Deserialize<Models.NetWorkShareOperateModel>(json);
        }
    }
}
