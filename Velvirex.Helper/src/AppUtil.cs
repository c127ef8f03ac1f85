using System.Diagnostics;
using Velvirex.Dictionary.Constant;

namespace Velvirex.Helper
{
    public static class AppUtil
    {
        /// <summary>Whether a process of that name (without ".exe") runs on this PC.</summary>
        public static bool AlreadyProcessRunning(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        /// <summary>
        /// Whether a phone has connected since the PC last started: the time of the first
        /// connection (REGISTRY_APP_FIRSTDCTIME, Unix ms) is later than the boot.
        /// </summary>
        public static bool IsPhoneConnectedThisBoot()
        {
            string value = RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_FIRSTDCTIME, "");
            if (!long.TryParse(value, out long firstConnectionTime))
            {
                return false;
            }
            long bootTime = DateTimeUtil.GetTimeStampInLong() - Stopwatch.GetTimestamp() * 1000 / Stopwatch.Frequency;
            return firstConnectionTime > bootTime;
        }

        public static void RecordFirstPhoneConnectionTime()
        {
            RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_FIRSTDCTIME, DateTimeUtil.GetTimeStampInLong().ToString());
        }
    }
}
