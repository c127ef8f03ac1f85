/*
 * Watches console session switches and power-line changes, and starts or kills programs whose
 * paths are stored in the registry and listed in config.json. Main runs the login logic once at
 * startup, records the current user, subscribes to SystemEvents and then blocks forever. Every
 * handler rereads config.json, resolves each entry's Key and Path to a program path in the
 * HKEY_LOCAL_MACHINE registry view matching the machine, and filters entries by Action or
 * StartPolicy. Kills are limited to processes owned by the user recorded at startup, and every
 * outcome is appended to log.txt beside the executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace AppHubUsers
{
    /// <summary>
    /// Holds all state in static fields shared by the event handlers, so handlers raised by
    /// SystemEvents read the same config path, log path and user name.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Both files resolve against the executable's directory rather than the working directory,
        /// so the program behaves the same however it is launched.
        /// </summary>
        private static readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
        private static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
        /// <summary>
        /// These strings are compared ordinally and case-sensitively against each entry's Action
        /// and StartPolicy, so "start" in config.json would not match.
        /// </summary>
        private static readonly string STARTACTION = "Start";
        private static readonly string KILLACTION = "Kill";
        private static readonly string STARTPOLICY = "SkipStartOnBattery";
        /// <summary>
        /// Set once in Main and never refreshed; KillProcessByName only closes processes whose
        /// owner name equals this value exactly.
        /// </summary>
        private static string currentUserName = null; // 当前联机的登录用户名

        /// <summary>
        /// The initial ConsoleConnect call runs before currentUserName is set, but that branch only
        /// starts programs, so it does not depend on the user name.
        /// </summary>
        static void Main()
        {
            WriteLog("Program started.");
            //打印出WMI查询到的系统信息：Win32_ComputerSystemProduct、Family
            string family = GetWMIProperty("Win32_ComputerSystemProduct", "Family");
            Console.WriteLine("family: " + family);
            //开始读取配置文件进行游戏程序处理
            HandleUserSwitch(SessionSwitchReason.ConsoleConnect);

            var currentProc = Process.GetCurrentProcess();
            Process.GetProcessesByName(currentProc.ProcessName);
            
            // 获取联机用户信息
            currentUserName = WindowsIdentity.GetCurrent().Name;
            WriteLog($"Initial user: {currentUserName}");
            // Session switches other than ConsoleConnect and ConsoleDisconnect, such as lock or
            // unlock, fall through HandleUserSwitch without effect.
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler((sender, e) =>
            {
                HandleUserSwitch(e.Reason);
            });
            SystemEvents.PowerModeChanged += (sender, e) => OnPowerModeChanged(e.Mode);

            // Nothing ever signals this event, so WaitOne blocks the main thread indefinitely and
            // keeps the process alive for the SystemEvents handlers.
            EventWaitHandle waitHandle = new AutoResetEvent(false);

            // **添加无限循环，避免程序立即退出**
            while (true)
            {
                waitHandle.WaitOne();  // **使程序保持运行**
            }
        }
        
        // 添加方法来获取 WMI 属性
        static string GetWMIProperty(string className, string propertyName)
        {
            // Any WMI failure is written to the console, not to log.txt, and the method falls
            // through to "N/A".
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher($"Select {propertyName} from {className}");
                foreach (ManagementObject mo in searcher.Get())
                {
                    // Only the first returned instance is read; a null property also maps to
                    // "N/A", so "N/A" covers missing, null and failed lookups alike.
                    return mo[propertyName]?.ToString() ?? "N/A";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error fetching {propertyName} from {className}: {ex.Message}");
            }
            return "N/A";  // 如果发生错误或没有找到值，返回 "N/A"
        }
        
        /// <summary>
        /// On console connect, starts every "Start" entry except those also marked
        /// SkipStartOnBattery; on console disconnect, kills every "Kill" entry. Each call rereads
        /// config.json, so edits apply on the next switch.
        /// </summary>
        private static void HandleUserSwitch(SessionSwitchReason switchReason)
        {
            // 读取游戏进程列表
            if (switchReason == SessionSwitchReason.ConsoleConnect)
            {
                // ========  登录逻辑  ========
                List<string> values_start   = ReadTargetProcessesValues(STARTACTION);
                List<string> values_start_policy = ReadTargetProcessesByStartPolicy(STARTPOLICY);
                // Names are reduced to the file name without extension and compared
                // case-insensitively, so "C:\A\Game.exe" and "d:\b\game.EXE" both map to "game"
                // and count as the same program.
                HashSet<string> policySet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string v in values_start_policy)
                {
                    
                    policySet.Add(Path.GetFileNameWithoutExtension(v));
                }
                //只执行登录逻辑
                foreach (string process_start in values_start)
                {
                    string key = Path.GetFileNameWithoutExtension(process_start);
                    // Entries marked SkipStartOnBattery are left here for WriteCurrentPowerStatus,
                    // which starts them only once AC power is reported online.
                    if (!policySet.Contains(key))
                    {
                        StartProcess(process_start);
                    }
                }
            }
            else if (switchReason == SessionSwitchReason.ConsoleDisconnect)
            {
                // ========  退出逻辑  ========
                List<string> values_kill   = ReadTargetProcessesValues(KILLACTION);
                // Each Kill value is a full path, but KillProcessByName matches on its file name
                // alone, so every running process with that name and the recorded owner is closed.
                foreach (string process_kill in values_kill)
                {
                    KillProcessByName(process_kill);
                }
            }

        }
        
        /// <summary>
        /// Suspend does nothing. Resume and StatusChange both run the full start/kill logic of
        /// WriteCurrentPowerStatus and differ only in the title written to the log.
        /// </summary>
        private static void OnPowerModeChanged(PowerModes powerModes)
        {
            switch (powerModes)
            {
                case PowerModes.Suspend:
                    break;
                case PowerModes.Resume:
                    // 恢复后顺便再读一次，方便确认
                    WriteCurrentPowerStatus("恢复后电源状态");
                    break;
                case PowerModes.StatusChange:
                    WriteCurrentPowerStatus("电源切换");
                    break;
            }
        }
        
        /// <summary>
        /// Reacts to the current power line state: on AC it starts only the Start entries that are
        /// also SkipStartOnBattery, and on battery it kills every SkipStartOnBattery entry whatever
        /// its Action. An Unknown line status skips both branches and only logs.
        /// </summary>
        private static void WriteCurrentPowerStatus(string title)
        {
            var powerStatus = SystemInformation.PowerStatus;
            List<string> values_start_policy = ReadTargetProcessesByStartPolicy(STARTPOLICY);
            if (powerStatus.PowerLineStatus == PowerLineStatus.Online)
            {
                // ========  ac插入  ========
                List<string> values_start       = ReadTargetProcessesValues(STARTACTION);
                HashSet<string> policySet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string v in values_start_policy)
                {
                    
                    policySet.Add(Path.GetFileNameWithoutExtension(v));
                }
                //只执行 插入ac 逻辑
                foreach (string process_start in values_start)
                {
                    string key = Path.GetFileNameWithoutExtension(process_start);
                    // This is the inverse of the filter in HandleUserSwitch, so a skipped entry is
                    // started here only if its Action is also "Start".
                    if (policySet.Contains(key))
                    {
                        StartProcess(process_start);
                    }
                }
            }
            else if (powerStatus.PowerLineStatus == PowerLineStatus.Offline)
            {
                // ========  ac拔出  ========
                foreach (string process_kill in values_start_policy)
                {
                    // The policy list is used directly, so an entry with StartPolicy
                    // SkipStartOnBattery is killed on battery even if its Action is neither
                    // "Start" nor "Kill".
                    KillProcessByName(process_kill);
                }
            }

            // BatteryLifePercent is a fraction from 0 to 1, and the P0 format scales it, so 0.85
            // is written as about "85 %" with culture-dependent spacing.
            string battery = $"{powerStatus.BatteryLifePercent:P0}";
            string percent = powerStatus.BatteryChargeStatus.ToString();
            WriteLog($"{title} | 电源状态: {powerStatus.PowerLineStatus} | 电池剩余: {battery} | 电池状态: {percent}");
        }

        // 获取进程所属的用户名
        private static string GetProcessUserName(Process process)
        {
            try
            {
                // Reading Process.Handle opens the process and can throw for protected or exited
                // processes; the catch then yields the fallback name.
                IntPtr hProcess = process.Handle;
                IntPtr hToken = IntPtr.Zero;
                // TOKEN_QUERY is enough to build a WindowsIdentity from the token, and the token
                // handle is closed in the finally even after the return.
                if (Utility.OpenProcessToken(hProcess, Utility.TOKEN_QUERY, out hToken))
                {
                    try
                    {
                        using (WindowsIdentity identity = new WindowsIdentity(hToken))
                        {
                            return identity.Name;
                        }
                    }
                    finally
                    {
                        if (hToken != IntPtr.Zero)
                        {
                            Utility.CloseHandle(hToken);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("获取进程用户名失败: " + ex.Message);
            }
            return "未知用户";
        }

        /// <summary>
        /// Returns the program paths of config entries whose Action equals the given string. Each
        /// entry's Path is a registry subkey under HKEY_LOCAL_MACHINE and Key the value name read
        /// from it. A missing file, section or any exception yields an empty or partial list plus a
        /// log line.
        /// </summary>
        private static List<string> ReadTargetProcessesValues(string action)
        {
            List<string> valueList = new List<string>();
            try
            {
                if (File.Exists(ConfigFile))
                {
                    // 读取配置文件内容
                    string json = File.ReadAllText(ConfigFile);
                    dynamic config = JsonConvert.DeserializeObject(json);

                    if (config?.TargetProcesses != null)
                    {
                        // 获取https://learn.microsoft.com/zh-cn/windows/win32/winprog64/wow64-implementation-details
                        foreach (dynamic processConfig in config.TargetProcesses)
                        {
                            // Action must be present even though only Path and Key are used for
                            // the lookup; entries missing any of the three are skipped and logged.
                            if(processConfig.Key != null && processConfig.Path != null && processConfig.Action != null)
                            {
                                string path = processConfig.Path;
                                string key = processConfig.Key;
                                string _action = processConfig.Action;

                                string value = ReadByLocalMachine(path, key);
                                // A registry value that cannot be read comes back as an empty
                                // string or null, so that entry is silently dropped rather than
                                // started or killed.
                                if (!string.IsNullOrEmpty(value) && _action == action)
                                {
                                    valueList.Add(value);
                                }
                            }
                            else
                            {
                                WriteLog($"Invalid process configuration: missing Key or Path.");
                            }
                        }
                    }
                    else
                    {
                        WriteLog("TargetProcesses section not found in config file.");
                    }
                }
                else
                {
                    WriteLog($"Config file {ConfigFile} not found.");
                }

            }
            catch (Exception ex)
            {
                WriteLog($"Error reading config file {ConfigFile}: {ex.Message}");
            }
            return valueList;
        }

        /// <summary>
        /// Mirrors ReadTargetProcessesValues but filters on StartPolicy instead of Action, while
        /// still requiring Key, Path and Action to be present.
        /// </summary>
        private static List<string> ReadTargetProcessesByStartPolicy(string startPolicy)
        {
            List<string> valueList = new List<string>();
            try
            {
                if (File.Exists(ConfigFile))
                {
                    // 读取配置文件内容
                    string json = File.ReadAllText(ConfigFile);
                    dynamic config = JsonConvert.DeserializeObject(json);

                    if (config?.TargetProcesses != null)
                    {
                        // 获取https://learn.microsoft.com/zh-cn/windows/win32/winprog64/wow64-implementation-details
                        foreach (dynamic processConfig in config.TargetProcesses)
                        {
                            if(processConfig.Key != null && processConfig.Path != null && processConfig.Action != null)
                            {
                                string path = processConfig.Path;
                                string key = processConfig.Key;
                                // An absent StartPolicy property is null and never equals the
                                // requested policy, so such entries are treated as having no
                                // policy.
                                string _startPolicy = processConfig.StartPolicy; //App启动逻辑

                                string value = ReadByLocalMachine(path, key);
                                if (!string.IsNullOrEmpty(value) && _startPolicy == startPolicy)
                                {
                                    valueList.Add(value);
                                }
                            }
                            else
                            {
                                WriteLog($"Invalid process configuration: missing Key or Path.");
                            }
                        }
                    }
                    else
                    {
                        WriteLog("TargetProcesses section not found in config file.");
                    }
                }
                else
                {
                    WriteLog($"Config file {ConfigFile} not found.");
                }

            }
            catch (Exception ex)
            {
                WriteLog($"Error reading config file {ConfigFile}: {ex.Message}");
            }
            return valueList;
        }
        
        private static void StartProcess(string processPath)
        {
            try
            {
                // The path is passed to Process.Start as is, so a value that is not an executable
                // launches whatever the shell associates with it; failures are only logged.
                Process.Start(processPath);
                WriteLog($"Started process: {processPath}");
            }
            catch (Exception ex)
            {
                WriteLog($"Failed to start process {processPath}: {ex.Message}");
            }
        }

        private static void KillProcessByName(string processName)
        {
            try
            {
                // GetProcessesByName expects a name without extension, so a full path such as
                // "C:\x\app.exe" is reduced to "app" first.
                Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName));
                foreach (var process in processes)
                {
                    string procUser = GetProcessUserName(process); //进程对应的归属用户名
                    if (currentUserName == procUser)
                    {  //只用当前联机用户进程才是可以关闭的
                        process.Kill();
                        WriteLog($"Closed process: {process.ProcessName}");
                    }

                }
            }
            catch (Exception ex)
            {
                // One exception, for example from Kill on an exiting process, abandons the rest of
                // the matching processes for this name.
                WriteLog($"Failed to close process {processName}: {ex.Message}");
            }
        }
        
        // Write log to file
        private static void WriteLog(string message)
        {
            try
            {
                // The file is opened in append mode for each message and closed at once, so
                // concurrent handler calls each reopen it and a failure only reaches the console.
                using (StreamWriter writer = new StreamWriter(LogFile, true))
                {
                    writer.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to write log: " + ex.Message);
            }
        }
        
        //根据完整地址读取注册表
        public static string ReadByLocalMachine(string path, string key)
        {
            string str2 = "";
            // A 32-bit process takes the path that asks for the 64-bit registry view, and a 64-bit
            // process reads its native view; any other pointer size returns the empty string.
            if (IntPtr.Size == 4)
            {
                str2 = Program.Utility.Get64BitRegistryKey("HKEY_LOCAL_MACHINE", path, key);
            }
            else if (IntPtr.Size == 8)
            {
                str2 = Program.Utility.GetRegistryKey("HKEY_LOCAL_MACHINE", path, key);
            }

            return str2;
        }

        /// <summary>
        /// Wraps the Win32 token, handle, WOW64 and registry calls used for process ownership and
        /// for reading registry values by root name, subkey and value name.
        /// </summary>
        public class Utility
        {
            public const int TOKEN_QUERY = 8;
        
            [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, out IntPtr TokenHandle);
        
            [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr hObject);
            
            [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

            [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

            [System.Runtime.InteropServices.DllImport("Advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern uint RegOpenKeyEx(nuint hKey, string lpSubKey, uint ulOptions, int samDesired, out IntPtr phkResult);

            [System.Runtime.InteropServices.DllImport("Advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern long RegDisableReflectionKey(IntPtr hKey);

            [System.Runtime.InteropServices.DllImport("Advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern long RegEnableReflectionKey(IntPtr hKey);

            [System.Runtime.InteropServices.DllImport("Advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, out uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);

            /// <summary>
            /// Predefined registry root handles passed to RegOpenKeyEx in place of an opened key.
            /// </summary>
            private static nuint HKEY_CLASSES_ROOT = (nuint)0x80000000;
            private static nuint HKEY_CURRENT_USER = (nuint)0x80000001;
            private static nuint HKEY_LOCAL_MACHINE = (nuint)0x80000002;
            private static nuint HKEY_USERS = (nuint)0x80000003;
            private static nuint HKEY_CURRENT_CONFIG = (nuint)0x80000005;


            /// <summary>
            /// Maps a root key name to its handle; any unrecognised name, including lowercase
            /// spellings, silently falls back to HKEY_CLASSES_ROOT.
            /// </summary>
            private static nuint TransferKeyName(string keyName)
            {
                switch (keyName)
                {
                    case "HKEY_CLASSES_ROOT":
                        return HKEY_CLASSES_ROOT;
                    case "HKEY_CURRENT_USER":
                        return HKEY_CURRENT_USER;
                    case "HKEY_LOCAL_MACHINE":
                        return HKEY_LOCAL_MACHINE;
                    case "HKEY_USERS":
                        return HKEY_USERS;
                    case "HKEY_CURRENT_CONFIG":
                        return HKEY_CURRENT_CONFIG;
                    default:
                        return HKEY_CLASSES_ROOT;
                }
            }

            public static string Get64BitRegistryKey(string parentKeyName, string subKeyName, string keyName)
            {
                int KEY_QUERY_VALUE = 0x1;
                int KEY_WOW64_64KEY = 0x100;
                // Combining read access with the 64-bit view flag makes a 32-bit process open the
                // native 64-bit key instead of the redirected WOW6432Node copy.
                int registryRight = KEY_QUERY_VALUE | KEY_WOW64_64KEY;
            
                try
                {
                    nuint hKey = TransferKeyName(parentKeyName);
                    IntPtr hTargetKey = IntPtr.Zero;
                    // The buffer is prefilled with 1024 spaces, so if opening or querying fails
                    // and nothing is written into it, Trim returns "" and callers skip the entry.
                    System.Text.StringBuilder lpData = new System.Text.StringBuilder("".PadLeft(1024));
                    uint lpcbData = 1024;
                    uint lpType = 0;
                    //  禁用文件系统反射
                    IntPtr ptr = new IntPtr();
                    // The registry is read whether or not disabling succeeds, and redirection is
                    // reverted only when it was disabled.
                    bool redirectionDisabled = Wow64DisableWow64FsRedirection(ref ptr);
                    //  打开注册表键
                    RegOpenKeyEx(hKey, subKeyName, 0, registryRight, out hTargetKey);
                    // 反射关闭
                    RegDisableReflectionKey(hTargetKey);

                    // The return codes of RegOpenKeyEx and RegQueryValueEx are not checked;
                    // success or failure shows only through what ends up in lpData.
                    RegQueryValueEx(hTargetKey, keyName, 0, out lpType, lpData, ref lpcbData);
                    // 反射开启
                    RegEnableReflectionKey(hTargetKey);
                    if (redirectionDisabled)
                    {
                        Wow64RevertWow64FsRedirection(ptr);
                    }

                    // Trim removes both the space padding and any surrounding whitespace in the
                    // stored value.
                    return lpData.ToString().Trim();
                }
                catch (Exception ex)
                {
                    // An exception returns null instead of the empty string; callers treat both
                    // the same through IsNullOrEmpty.
                    return null;
                }
            }

            /// <summary>
            /// Same read as Get64BitRegistryKey but with plain read access and no WOW64 file system
            /// handling, used when the process is already 64-bit.
            /// </summary>
            public static string GetRegistryKey(string parentKeyName, string subKeyName, string keyName)
            {
                int registryRight = 0x1;
                try
                {
                    nuint hKey = TransferKeyName(parentKeyName);
                    IntPtr hTargetKey = IntPtr.Zero;
                    uint lpType = 0;
                    System.Text.StringBuilder lpData = new System.Text.StringBuilder("".PadLeft(1024));
                    uint lpcbData = 1024;

                    RegOpenKeyEx(hKey, subKeyName, 0, registryRight, out hTargetKey);
                    RegDisableReflectionKey(hTargetKey);
                    RegQueryValueEx(hTargetKey, keyName, 0, out lpType, lpData, ref lpcbData);
                    RegEnableReflectionKey(hTargetKey);

                    return lpData.ToString().Trim();
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

    }
}
