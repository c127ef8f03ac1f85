using System;
using Newtonsoft.Json;

namespace Velvirex.Helper
{
    public static class JsonUtil
    {
        public static string Serialize<T>(this T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>Unix time in milliseconds, as text.</summary>
        public static string GetTimeStamp()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
        }

        /// <summary>Unix time in milliseconds.</summary>
        public static ulong GetTimeStampForUlong()
        {
            return (ulong)DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }
    }
}
