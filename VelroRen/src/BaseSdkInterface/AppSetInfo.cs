/*
 * Holds app identity fields laid out for native interop: two integers, then five strings, each
 * marshaled inline as a fixed 256-character buffer so that the struct has a fixed size.
 */
using System.Runtime.InteropServices;

namespace BaseSdkInterface
{
    public struct AppSetInfo
    {
        public int appid;
        public int hostid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string pkg;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string vn;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string vc;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sdkv;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ins;
    }
}
