/*
 * Reports two device-activation telemetry events to a remote service: a daily one and a one-time
 * first-activation one. The daily event is triggered by a shared power-state monitor whenever it
 * signals true. The first-activation event is triggered by a network monitor when the internet
 * becomes available. Both paths fetch configuration (key, IV, token, ksid) from TranCareService
 * before posting an encrypted payload of hardware details through the same ReportActive helper.
 * Success times are kept per event name in one JSON file next to the executable, and that file is
 * what stops repeat reports.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using WeLinkRTSvc.Util;

namespace WeLinkRTSvc.RootServiceSrc.PcDeviceActive
{
    /// <summary>
    /// Call PcDeviceActiveReport and PcDeviceActiveFirstReport to start reporting, and Destroy to
    /// stop the daily retries and power monitoring.
    /// </summary>
    public class PcDeviceActive
    {
        /// <summary>
        /// Does both the configuration fetch and the telemetry upload; its debug mode comes from
        /// the constructor argument.
        /// </summary>
        private readonly TranCareService _service;
        /// <summary>
        /// Both events share this one JSON file, keyed by event name, so each write must keep the
        /// other key's entry.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Event ids are sent with the event names; the two ids must stay paired with their
        /// matching names below.
        /// </summary>
        private readonly long pcDeviceActiveTid = 512860000002;
        private readonly string pcDeviceActiveName = "pc_device_active";
        private readonly long pcDeviceFirstActiveTid = 512861000001;
        private readonly string pcDeviceFirstActiveName = "pc_device_first_activated";

        /// <summary>
        /// Set to false only by Destroy. It is volatile because the retry loop may resume on
        /// another thread after an await and must see that write.
        /// </summary>
        private volatile bool pcDeviceActiveShouldRetry = true;

        private NetworkMonitor networkMonitor = new NetworkMonitor();

        /// <summary>
        /// The static monitorPowerState is initialised before this constructor runs, so the handler
        /// subscription here always has a target.
        /// </summary>
        public PcDeviceActive(bool isDebug)
        {
            this._service = new TranCareService(isDebug);
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            this._filePath = Path.Combine(basePath, "ActivationReport.json");
            monitorPowerState.OnMonitorPowerStateChanged += MonitorPowerStateChangedHandler;
        }

        /// <summary>
        /// Any exception from starting the monitor is logged and swallowed, so the returned task
        /// does not fault.
        /// </summary>
        public async Task PcDeviceActiveReport()
        {
            try
            {
                LogUtil.Debug("Starting monitor power state...");
                await monitorPowerState.StartMonitoringAsync();
            }
            catch (Exception ex)
            {
                LogUtil.Error($"PcDeviceActiveReport error: {ex.Message}");
            }
        }

        #region PcDeviceActive event

        /// <summary>
        /// Being async void, any exception escaping here would not reach the event raiser, so the
        /// whole body is wrapped in a catch that logs.
        /// </summary>
        private async void MonitorPowerStateChangedHandler(bool state)  // 使用 async void 处理事件
        {
            try
            {
                if (state)
                {
                    LogUtil.Debug($"Monitor power state changed: {state}");

                    if (state)
                    {
                        // Days are UTC days. For example, 100000 s gives 100000/86400*86400 =
                        // 86400 as the start and 86400+86400-1 = 172799 as the last second.
                        long currentUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        long todayStartUnixTime = currentUnixTime / 86400 * 86400;
                        long todayEndOfDayUnixTime = todayStartUnixTime + 86400 - 1;

                        LogUtil.Debug($"CurrentUnixTime: {currentUnixTime}, StartOfToday: {todayStartUnixTime}, EndOfToday: {todayEndOfDayUnixTime}");

                        long lastSuccessTimestamp = GetEventReportSuccessTimestamp(pcDeviceActiveName);
                        LogUtil.Debug($"Last success timestamp for {pcDeviceActiveName}: {lastSuccessTimestamp}");

                        // A stored time later than today's UTC start means today's event already
                        // went out. A zero means there is no record yet.
                        if (lastSuccessTimestamp != 0 && lastSuccessTimestamp > todayStartUnixTime)
                        {
                            LogUtil.Debug("Event already reported today. Exiting...");
                            return;
                        }

                        Random random = new Random();
                        // Next's upper bound is exclusive, so the wait between attempts is
                        // 250000–299999 ms (about 4–5 minutes), picked once per trigger.
                        int delay = random.Next(250000, 300000);
                        LogUtil.Debug($"Generated delay: {delay}ms");

                        // The loop ends on success, when the UTC day runs out, or once Destroy
                        // clears the flag. The flag is only read here, so a delay already in
                        // progress still completes first.
                        while (this.pcDeviceActiveShouldRetry)
                        {
                            long eventReportTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                            LogUtil.Debug($"Current event report time: {eventReportTime}");

                            // This keeps a failed attempt from spilling into tomorrow, where it
                            // would count as tomorrow's report.
                            if (eventReportTime > todayEndOfDayUnixTime)
                            {
                                LogUtil.Debug("Event report time exceeded end of today. Exiting...");
                                return;
                            }

                            int flag = await ReportActive(pcDeviceActiveTid, pcDeviceActiveName);
                            LogUtil.Debug($"ReportActive returned flag: {flag}");

                            if (flag == 1)
                            {
                                // The attempt's start time is stored rather than the finish time,
                                // so it is still inside today's window checked above.
                                UpdateEventReportSuccessTimestamp(pcDeviceActiveName, eventReportTime);
                                LogUtil.Debug($"Event report successful. Timestamp updated: {eventReportTime}");
                                return;
                            }
                            else
                            {
                                LogUtil.Debug("Report failed. Retrying after delay...");
                                await Task.Delay(delay);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("PcDeviceActive error: " + ex);
            }
        }
        #endregion




        #region pc_device_first_activated event

        /// <summary>
        /// Every call adds another handler to OnInternetAvailable before monitoring starts, so
        /// calling this more than once would run the report logic once per subscription.
        /// </summary>
        public async Task PcDeviceActiveFirstReport()
        {
            LogUtil.Debug("PcDeviceActiveFirstReport");

            networkMonitor.OnInternetAvailable += async () =>
            {
                try
                {
                    LogUtil.Debug($"pc_device_first_activated start report");

                    // Devices whose brand reads "Other" never send this event.
                    if (WindowsNativeMethods.GetBrand().Equals("Other"))
                    {
                        LogUtil.Debug($"pc_device_first_activated brand is Other. Exiting...");
                        return;
                    }

                    long lastSuccessTimestamp = GetEventReportSuccessTimestamp(pcDeviceFirstActiveName);
                    LogUtil.Debug($"Last success timestamp for {pcDeviceFirstActiveName}: {lastSuccessTimestamp}");

                    // Unlike the daily event, any non-zero timestamp blocks this one permanently.
                    if (lastSuccessTimestamp != 0)
                    {
                        LogUtil.Debug($"pc_device_first_activated event already reported. Exiting...");
                        return;
                    }

                    Random random = new Random();
                    int delay = random.Next(250000, 300000);
                    LogUtil.Debug($"Generated delay: {delay}ms");

                    int maxAttempts = 5;
                    int attempts = 0;
                    string regValue = null;

                    // Up to five attempts. An empty registry value, a failed report and a thrown
                    // exception each use up one attempt.
                    while (attempts < maxAttempts)
                    {
                        attempts++;
                        LogUtil.Debug($"Attempt {attempts}/{maxAttempts} to report first active or read registry key.");

                        try
                        {
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(AppConstant.REGISTRY_APP_DATA))
                            {
                                // If the key or the value is missing, regValue stays null and is
                                // handled as empty below.
                                regValue = key?.GetValue(AppConstant.PCDEVFIRSTSIGN)?.ToString();
                                LogUtil.Debug($"Registry value for PCDEVFIRSTSIGN: {regValue}");
                            }

                            // The continue skips the shared delay at the bottom of the loop, so
                            // this path waits only once per attempt.
                            if (string.IsNullOrEmpty(regValue))
                            {
                                LogUtil.Debug($"Registry value for PCDEVFIRSTSIGN is null or empty. Retrying...");
                                await Task.Delay(delay);
                                continue;
                            }

                            // Only the value "1" allows a report; any other non-empty value ends
                            // the handler without retrying.
                            if (!regValue.Equals("1"))
                            {
                                LogUtil.Debug($"Registry value for PCDEVFIRSTSIGN is reported. Exiting...");
                                return;
                            }

                            int flag = await ReportActive(pcDeviceFirstActiveTid, pcDeviceFirstActiveName);
                            LogUtil.Debug($"ReportActive returned flag: {flag}");

                            if (flag == 1)
                            {
                                // Storing the time makes the check at the top of this handler stop
                                // every later trigger.
                                UpdateEventReportSuccessTimestamp(pcDeviceFirstActiveName, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                                LogUtil.Debug($"First event report successful. Timestamp updated.");
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error($"PcDeviceActiveFirst error on attempt {attempts}: " + ex);
                        }

                        // Reached after a non-1 flag or a caught exception.
                        LogUtil.Debug($"Operation failed. Retrying after delay...");
                        await Task.Delay(delay);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("pc_device_first_activated report error: " + ex);
                }
            };
            // The handler is attached before monitoring starts, so an early availability signal is
            // not lost.
            networkMonitor?.MonitorNetwork();
        }

        #endregion


        /// <summary>
        /// monitorPowerState is static, so unsubscribing and stopping it here affects every
        /// instance of this class.
        /// </summary>
        public void Destroy()
        {
            this.pcDeviceActiveShouldRetry = false;
            monitorPowerState.OnMonitorPowerStateChanged -= MonitorPowerStateChangedHandler;
            monitorPowerState.StopMonitoring();
        }

        #region Common

        /// <summary>
        /// Returns 1 on success, -1 if the configuration fetch failed and -2 if the upload failed.
        /// Callers only compare against 1.
        /// </summary>
        private async Task<int> ReportActive(long tid, string _event)
        {
            object configRequestData = CreateConfigRequestData();
            // The key, IV and token from this fetch encrypt the upload below, and ksid is placed
            // in the payload as mksid.
            var (isSuccess, encryptKey, initVector, token, ksid) = await this._service.FetchConfigurationAsync(configRequestData);
            // Only whether the key, IV and token are present is logged, never their values.
            LogUtil.Debug($"FetchConfigurationAsync result: isSuccess={isSuccess}, encryptKey={encryptKey != null}, initVector={initVector != null}, token={token != null}, ksid={ksid}.");
            if (!isSuccess)
            {
                return -1;
            }

            // Each report carries exactly one event, stamped in milliseconds, whereas the stored
            // success times are in seconds.
            object[] events = new object[]
            {
                CreateEvent(tid, _event, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 1, GetDeviceEparam()),
            };
            object buriedPointData = CreateBuriedPointData(ksid, events);
            bool isReportSuccess = await this._service.ReportTelemetryAsync(buriedPointData, encryptKey, initVector, token);
            if (!isReportSuccess)
            {
                return -2;
            }

            return 1;
        }

        /// <summary>
        /// Reads the whole file, sets one key and rewrites it, so the other event's entry is kept.
        /// A missing file or JSON null starts from an empty dictionary.
        /// </summary>
        private void UpdateEventReportSuccessTimestamp(string key, long value)
        {
            Dictionary<string, object> dataDictionary;

            if (File.Exists(_filePath))
            {
                // 读取并解析现有的JSON文件内容
                string json = File.ReadAllText(_filePath);
                dataDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(json)
                                 ?? new Dictionary<string, object>();
            }
            else
            {
                // 如果文件不存在，则创建一个新的字典
                dataDictionary = new Dictionary<string, object>();
            }

            // 更新或添加键值对
            dataDictionary[key] = value;

            // 序列化字典并写回文件
            string updatedJson = JsonConvert.SerializeObject(dataDictionary);
            File.WriteAllText(_filePath, updatedJson);
        }

        /// <summary>
        /// Returns 0 when the file or the key is absent, which callers read as never reported.
        /// </summary>
        private long GetEventReportSuccessTimestamp(string key)
        {
            if (File.Exists(_filePath))
            {
                // 读取并解析现有的JSON文件内容
                string json = File.ReadAllText(_filePath);
                var dataDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

                // 检查是否存在指定的键
                if (dataDictionary != null && dataDictionary.ContainsKey(key))
                {
                    // Json.NET deserialises whole numbers stored as object into boxed Int64, which
                    // is why a direct unboxing cast to long works for values written by the update
                    // method.
                    return (long)dataDictionary[key];
                }
            }

            return 0;
        }

        private object CreateConfigRequestData()
        {
            // Anonymous object whose property names become the JSON field names of the
            // configuration request.
            return new
            {
                model = WindowsNativeMethods.GetProductModel(),
                brand = WindowsNativeMethods.GetBrand(),
                pcVer = WindowsNativeMethods.GetPcManagerVid(),
                userId = "0",
                osType = "winDef",
                packageName = "com.meldaria.pcmanager",
                uuid = StringToGuid(WindowsNativeMethods.GetBoisSerialNumber()).ToString(),
                bizId = "999",
                osLocale = WindowsNativeMethods.GetSystemLanguage(),
                appId = "YOUR_APP_ID"
            };
        }

        /// <summary>
        /// MD5 always yields 16 bytes, which is exactly the length the Guid byte-array constructor
        /// needs. The same input therefore always maps to the same Guid, so the config request and
        /// the telemetry payload carry the same uuid.
        /// </summary>
        private Guid StringToGuid(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.GetBytes throws ArgumentNullException on a null string, so a null
                // serial number would fail here.
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return new Guid(hashBytes);
            }
        }

        /// <summary>
        /// The outer object describes the device. The single bizCrowds entry carries the events
        /// with their count.
        /// </summary>
        private object CreateBuriedPointData(string mksid, object[] events)
        {
            return new
            {
                timeZone = WindowsNativeMethods.GetUtcOffset(),
                uuid = StringToGuid(WindowsNativeMethods.GetBoisSerialNumber()).ToString(),
                osVersion = WindowsNativeMethods.GetWindowsVersion(),
                osType = "winDef",
                production = "winDef",
                osLocale = WindowsNativeMethods.GetSystemLanguage(),
                brand = WindowsNativeMethods.GetBrand(),
                model = WindowsNativeMethods.GetProductModel(),
                accessNet = 1,
                business = 0,
                sendTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                pcExtCacheSize = 0,
                bizId = "999",
                channel = "99",
                netType = "winDef",
                netSignal = "winDef",
                mksid = mksid,
                bizCrowds = new object[]
                {
                new
                {
                    // eventSize is derived from the array passed in, so it always matches the
                    // number of events sent.
                    appId = 0,
                    business = 0,
                    packageName = "com.meldaria.pcmanager",
                    appVer = "1.0",
                    cpackage = "1",
                    cpackageVer = "1.0.0.1",
                    userId = "winDef",
                    isDebug = "false",
                    eventSize = events.Length,
                    events = events
                }
                }
            };
        }

        /// <summary>
        /// Projection initialisers make the JSON fields tid, eventName, eventTimestamp, net and
        /// eparam; only the timestamp is renamed.
        /// </summary>
        private object CreateEvent(long tid, string eventName, long timestamp, int net, string eparam)
        {
            return new
            {
                tid,
                eventName,
                eventTimestamp = timestamp,
                net,
                eparam
            };
        }

        /// <summary>
        /// Serialised to a string here, so the hardware details travel as a JSON string nested
        /// inside the event rather than as an object.
        /// </summary>
        private string GetDeviceEparam()
        {
            return JsonConvert.SerializeObject(new
            {
                model = WindowsNativeMethods.GetProductModel(),
                productSersies = WindowsNativeMethods.GetProductSeries(),
                area = WindowsNativeMethods.GetCountry(),
                diskSerialNumber = WindowsNativeMethods.GetHardDiskSerialNumber(),
                biosSerialNumber = WindowsNativeMethods.GetBoisSerialNumber(),
                brand = WindowsNativeMethods.GetBrand(),
                pcmVersion = WindowsNativeMethods.GetPcManagerVid(),
                cpuBrand = WindowsNativeMethods.GetCPUBrand(),
                cpuVersion = WindowsNativeMethods.GetCPUName(),
                ramCapacity = WindowsNativeMethods.GetMemorySize(),
                diskCapacity = WindowsNativeMethods.GetTotalDiskSize(),
                pcmVersionCode = "Windef",
                lastVersion = "Windef",
                pcPowerOnTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                newVersion = "Windef",
                modifyWay = "Windef",
                downloadSource = "Windef",
            });
        }

        /// <summary>
        /// Shared by all instances; each constructor adds its handler to this one monitor.
        /// </summary>
        private static MonitorPowerState monitorPowerState = new MonitorPowerState();
    }
}
#endregion
