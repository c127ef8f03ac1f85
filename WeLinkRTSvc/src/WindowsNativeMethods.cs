/*
 * Gathers descriptions of the local Windows machine as strings: hardware identity and sizes
 * through WMI, locale and time zone through .NET globalization APIs, an application version from
 * the registry, and the public IP address over HTTP. Single-value lookups go through
 * GetWMIProperty, which reads only the first instance returned and falls back to "N/A". GetBrand
 * and GetCPUBrand then normalise that text, while the memory and disk size helpers query WMI
 * themselves and sum over every instance. Every method is static and none keeps state between
 * calls.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Management;
using WeLinkRTSvc.Util;

namespace WeLinkRTSvc.RootServiceSrc.PcDeviceActive
{
    public class WindowsNativeMethods
    {
        // Native methods
        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        // Helper to fetch product model
        public static string GetProductModel()
        {
            return GetWMIProperty("Win32_ComputerSystem", "model");
        }

        // Helper to fetch product series
        public static string GetProductSeries()
        {
            return GetWMIProperty("Win32_ComputerSystem", "SystemFamily");
        }

        public static string GetCountry()
        {
            // The region comes from the current culture's name; for example, a culture of fr-CA
            // gives the region code CA.
            var regionInfo = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.Name);
            return regionInfo.TwoLetterISORegionName;
        }

        public static string GetHardDiskSerialNumber()
        {
            // Only the first disk returned by WMI is read, so on a machine with several drives the
            // serial belongs to whichever one WMI lists first.
            return GetWMIProperty("Win32_DiskDrive", "SerialNumber");
        }

        public static string GetBoisSerialNumber()
        {
            return GetWMIProperty("Win32_BIOS", "SerialNumber");
        }

        public static string GetBrand()
        {
            var rt = GetWMIProperty("Win32_ComputerSystem", "Manufacturer");
            // The manufacturer is upper-cased and checked for one recognised name. Anything else,
            // including the "N/A" fallback, is reported as Other.
            if(rt.ToUpper().Contains("VELVIREX"))
            {
                return "VELVIREX";
            }
            else
            {
                return "Other";
            }
        }

        public static string GetCPUBrand()
        {
            var rt = GetWMIProperty("Win32_Processor", "Manufacturer");
            // Known vendors are folded into a fixed spelling, e.g. a manufacturer of GenuineIntel
            // becomes Intel. Unrecognised text, or "N/A", is returned unchanged.
            if (rt.ToUpper().Contains("INTEL"))
            {
                rt = "Intel";
            }
            else if(rt.ToUpper().Contains("AMD"))
            {
                rt = "AMD";
            }else if(rt.ToUpper().Contains("QUALCOMM"))
            {
                rt = "Qualcomm";
            }
            return rt;
        }

        public static string GetCPUName()
        {
            return GetWMIProperty("Win32_Processor", "Name");
        }

        public static string GetWindowsVersion()
        {
            return GetWMIProperty("Win32_OperatingSystem", "Caption");
        }

        public static string GetSystemLanguage()
        {
            // InstalledUICulture is the language the OS was installed with, not the current user's
            // display language. The result is a two-letter code such as en.
            var ret =  System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            return ret;
        }

        public static string GetMemorySize()
        {
            ulong totalMemorySize = 0;
            ManagementObjectSearcher Search = new ManagementObjectSearcher("Select Capacity from Win32_PhysicalMemory");
            foreach (ManagementObject mo in Search.Get())
            {
                // Capacity is summed over every memory module, and the unboxing cast expects the
                // value to be a ulong.
                totalMemorySize += (ulong)mo["Capacity"];
            }

            // Integer division floors to whole binary gigabytes. For example, two 8 GiB modules
            // total 17179869184 bytes and print as 16 GB, while 12.5 GiB prints as 12 GB.
            return string.Format("{0} GB", totalMemorySize / (1024UL * 1024UL * 1024UL));
        }
        
        public static string GetTotalDiskSize()
        {
            // 获取DiskDrive类的实例
            var diskClass = new ManagementClass("Win32_DiskDrive");
            var disks = diskClass.GetInstances();
            ulong totalSize = 0; // 存储总硬盘大小
            if (disks.Count != 0)
            {// 遍历所有硬盘，累加每个硬盘的大小
                foreach (ManagementObject disk in disks)
                {
                    // A disk whose Size is null counts as zero, so a drive without a reported size
                    // adds nothing to the total.
                    var diskSize = (ulong)(disk["Size"] ?? (ulong)0);
                    totalSize += diskSize;
                }
            }
            
            // Unlike GetMemorySize, this uses decimal gigabytes. For example, 512110190592 bytes
            // gives 512.11, which prints as 512 GB after flooring.
            double totalSizeInGB = totalSize / 1000000000.0; // 转换为GB
            return $"{Math.Floor(totalSizeInGB)} GB"; // 格式化为GB输出
        }
        
        
        public static string GetUtcOffset()
        {
            // BaseUtcOffset ignores daylight saving, so the standard offset is reported all year.
            TimeSpan offset = TimeZoneInfo.Local.BaseUtcOffset;
            // The sign comes from TotalHours and the digits from absolute parts, e.g. -3:30 gives
            // UTC-03:30. An offset of -0:30 still gets its minus sign because TotalHours is -0.5
            // while Hours is 0.
            return $"UTC{(offset.TotalHours >= 0 ? "+" : "-")}{Math.Abs(offset.Hours):D2}:{Math.Abs(offset.Minutes):D2}";
        }
        
        public static string GetPcManagerVid()
        {
            // This literal is returned when the registry key or the value is missing. A value that
            // is present is converted with ToString.
            string value = "1.2.2.0";
            using (var subkey = Registry.LocalMachine.OpenSubKey(AppConstant.REGISTRY_APP_DATA))
            {
                value = subkey?.GetValue(AppConstant.REGISTRY_APP_VERSION)?.ToString() ?? value;
            }
            return value;
        }
        
        // 获取公网IP
        public static async Task<string> GetPublicIpAsync()
        {
            // Works in two steps. An endpoint first returns a JSON list of provider URLs in ret,
            // then each provider is tried in order until one answers with a success status, and
            // its raw body becomes the result.
            string publicIp = "";
            var getIpUrl = "https://api.ipservice.example/welife/appliance/pc/get/ip/url";
            using var httpClient = new HttpClient();
            // These headers sit on the client's defaults, so they also go out with every provider
            // request, not just the first call.
            httpClient.DefaultRequestHeaders.Add("transId", Guid.NewGuid().ToString());
            httpClient.DefaultRequestHeaders.Add("Date", DateTime.Now.ToUniversalTime().ToString("r"));
            httpClient.DefaultRequestHeaders.Add("eDevId", "1000");
            httpClient.DefaultRequestHeaders.Add("version", "1.0.0.1");
            httpClient.DefaultRequestHeaders.Add("appName", "pc");
            var response = await httpClient.GetAsync(getIpUrl);
            // If the first request fails, an exception leaves this method instead of an empty
            // string being returned.
            response.EnsureSuccessStatusCode();
            var responseBody = await response.Content.ReadAsStringAsync();
            var ipResponse = JsonConvert.DeserializeObject<IpResponse>(responseBody);
            var ipServiceProviders = ipResponse.ret;
            foreach(var url in ipServiceProviders)
            {
                try
                {
                    var ipResponse2 = await httpClient.GetAsync(url);
                    // A non-success status moves on to the next provider. If none succeeds, the
                    // empty initial value is returned.
                    if (ipResponse2.IsSuccessStatusCode)
                    {
                        publicIp = await ipResponse2.Content.ReadAsStringAsync();
                        break;
                    }
                }
                catch (Exception)
                {
                    // An exception from any provider ends the whole search with an empty string,
                    // without trying the remaining URLs.
                    return "";
                }
            }
            
            return publicIp;
        }
        

        // Generic helper to fetch WMI properties
        private static string GetWMIProperty(string className, string propertyName)
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher($"Select {propertyName} from {className}");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Returns on the first instance. A null property value yields "N/A", as do an
                    // empty result set and a query error.
                    return obj[propertyName]?.ToString() ?? "N/A";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error fetching {propertyName} from {className}: {ex.Message}");
            }
            return "N/A";
        }
        
        /// <summary>
        /// Shape of the JSON returned by the IP-lookup endpoint. GetPublicIpAsync reads only ret,
        /// the list of provider URLs.
        /// </summary>
        public class IpResponse
        {
            public int flag { get; set; }
            public string msg { get; set; }
            public List<string> ret { get; set; }
        }
    }
}
