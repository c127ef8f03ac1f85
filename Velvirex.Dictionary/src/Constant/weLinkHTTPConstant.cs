namespace Velvirex.Dictionary.Constant
{
    public class weLinkHTTPConstant
    {
        /// <summary>
        /// 线上环境 (the appSetting PhoneListBaseUrl points it elsewhere, such as a local stand-in)
        /// </summary>
        public static readonly string BASE_URL = System.Configuration.ConfigurationManager.AppSettings["PhoneListBaseUrl"] ?? "https://api.devicecatalog.example/service/";
        /// <summary>
        /// Added after BASE_URL, which ends with '/', so no separator is needed between them.
        /// </summary>
        public static readonly string URL_REQUEST_RESOURCE = "appliance/pcconnect/phone/list";
        /// <summary>
        /// Folder name and file name for the phone list JSON.
        /// </summary>
        public static readonly string PhonelistJsonDirname = "DevicePreview";
        public static readonly string PhonelistJsonName = "phonelist.json";
    }
}
