using System;

namespace Velvirex.Helper
{
    public static class DateTimeUtil
    {
        /// <summary>Local time as "yyyy-MM-dd HH:mm:ss:fff", the form log lines and QR codes carry.</summary>
        public static string CurrentDataTimeInMs()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
        }

        /// <summary>Unix time in milliseconds.</summary>
        public static long GetTimeStampInLong()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }
    }
}
