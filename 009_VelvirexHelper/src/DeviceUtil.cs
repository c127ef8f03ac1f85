using System;

namespace Velvirex.Helper
{
    public static class DeviceUtil
    {
        public static string GetComputerName()
        {
            return Environment.MachineName;
        }
    }
}
