using System.Collections.Generic;
using System.Linq;
using Velvirex.Dictionary.Constant;
using Velvirex.Dictionary.NFBD;

namespace Velvirex.Helper
{
    public static class NFBDUtil
    {
        /// <summary>
        /// Whether the user chose to always trust the phone: its MAC is in the JSON list of
        /// TrustDevice kept under REGISTRY_APP_DATA_ALWAYS_TRUST.
        /// </summary>
        public static bool IsTrustDevice(ulong mac)
        {
            string value = (string)RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_ALWAYS_TRUST, "");
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            List<TrustDevice> devices = JsonUtil.Deserialize<List<TrustDevice>>(value);
            return devices != null && devices.Any(device => device.mac == mac);
        }
    }
}
