using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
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

        /// <summary>The BLE MAC of the phone that connected last (REGISTRY_APP_DATA_RECENT_PHONE), 0 when none.</summary>
        public static ulong GetRecentPhoneBleMac()
        {
            ulong.TryParse(RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_RECENT_PHONE, ""), out ulong mac);
            return mac;
        }

        public static void SetRecentPhone(ulong mac)
        {
            RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_RECENT_PHONE, mac.ToString());
        }

        /// <summary>
        /// Remembers the user's accept/refuse choice for the phone: its MAC joins the JSON list of
        /// PhoneAcceptOrRefuseRemember under REGISTRY_APP_DATA_PHONE_ACCEPT_REFUSE_REMEMBER.
        /// </summary>
        public static void SetPhoneAcceptOrRefuseRemember(ulong mac)
        {
            string key = RegistryConstant.REGISTRY_APP_DATA_PHONE_ACCEPT_REFUSE_REMEMBER;
            string value = RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, key, "");
            List<PhoneAcceptOrRefuseRemember> phones = string.IsNullOrEmpty(value) ? null : JsonUtil.Deserialize<List<PhoneAcceptOrRefuseRemember>>(value);
            phones = phones ?? new List<PhoneAcceptOrRefuseRemember>();
            if (phones.Any(phone => phone.mac == mac))
            {
                return;
            }
            phones.Add(new PhoneAcceptOrRefuseRemember(mac));
            RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, key, JsonUtil.Serialize(phones));
        }

        /// <summary>
        /// The 0xFB record is a capability bitmap; its lowest bit says the phone can cast. Null
        /// when the advertisement has no such record.
        /// </summary>
        public static FBFieldResult ProcessFBField(byte[] field)
        {
            if (field == null || field.Length == 0)
            {
                return null;
            }
            return new FBFieldResult { AirCast = (field[0] & 0x01) != 0 };
        }

        /// <summary>The 0xCA record (the phone's extended capabilities) is only logged.</summary>
        public static void ProcessCAField(byte[] field)
        {
            Log.DBle("NFBDUtil CA field: {0}", ByteUtil.ByteArrayInHexString(field));
        }

        /// <summary>
        /// Decrypts Base64 text encrypted with AES (ECB, PKCS7) under the UTF-8 bytes of the key;
        /// "" when the text is empty or does not decrypt with that key.
        /// </summary>
        public static string DecryptAES(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return "";
            }
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;
                    byte[] cipher = Convert.FromBase64String(cipherText);
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                    }
                }
            }
            catch (Exception e)
            {
                Log.E("DecryptAES failed: {0}", e.Message);
                return "";
            }
        }

        /// <summary>The Wi-Fi Direct address the PC's group owner uses (see NFCBean).</summary>
        public static Task<string> GetWiFiDirectMacAddress()
        {
            return Socket.Models.NFCBean.GetWiFiDirectMacAddress();
        }

        /// <summary>
        /// The default Wi-Fi Direct address: the Wi-Fi adapter's MAC with the locally administered
        /// bit set, "02:00:00:00:00:00" when the PC has no Wi-Fi adapter.
        /// </summary>
        public static string GetWiFiDirectDefMacAddress()
        {
            NetworkInterface wifi = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(adapter => adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && adapter.GetPhysicalAddress().GetAddressBytes().Length == 6);
            if (wifi == null)
            {
                return "02:00:00:00:00:00";
            }
            byte[] mac = wifi.GetPhysicalAddress().GetAddressBytes();
            mac[0] |= 0x02;
            return ByteUtil.ConvertByteArrayToStringInHex(mac, ":", true);
        }
    }
}
