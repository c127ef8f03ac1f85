using Velvirex.Dictionary.Constant;

namespace WeLinkRTSvc.Util
{
    /// <summary>
    /// Registry names the service reads under HKLM. The PC manager's key and version value are the
    /// suite's own (RegistryConstant).
    /// </summary>
    public class AppConstant
    {
        public static readonly string REGISTRY_APP_DATA = RegistryConstant.REGISTRY_APP_DATA;
        public static readonly string REGISTRY_APP_VERSION = RegistryConstant.REGISTRY_APP_DATA_VERSION;
        /// <summary>
        /// Value under REGISTRY_APP_DATA that releases the first-activation report: "1" means it is
        /// still to be sent, any other value that it has been.
        /// </summary>
        public static readonly string PCDEVFIRSTSIGN = "PcDevFirstSign";
    }
}
