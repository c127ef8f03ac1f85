using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Velvirex.Dictionary.Constant;
using Velvirex.Framework.Moduel;
using Velvirex.Helper;
using Velvirex.Helper.TCCP.Models;
using System.Diagnostics;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Management;

namespace QuavaTor
{
    static class Program
    {
        static string phonelistJsonPath;//文件路线
        #region 电源检测
        internal static class NativeMethods
        {
            public const Int32 TOKEN_QUERY = 0x0008;

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool OpenProcessToken(
                  IntPtr ProcessHandle,
                  Int32 DesiredAccess,
                  out IntPtr TokenHandle
            );

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(
               IntPtr hObject
            );
        }

        const int WM_POWERBROADCAST = 0x0218;
        const int PBT_APMPOWERSTATUSCHANGE = 0xA;
        const int PBT_APMRESUMEAUTOMATIC = 0x12;
        const int PBT_APMRESUMESUSPEND = 0x7;
        const int PBT_APMSUSPEND = 0x4;
        const int PBT_POWERSETTINGCHANGE = 0x8013;
        const int DEVICE_NOTIFY_CALLBACK = 2;

        [DllImport("Powrprof.dll", SetLastError = true)]
        static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS receipient, ref IntPtr registrationHandle);

        public delegate Int32 DeviceNotifyCallbackRoutine(IntPtr context, Int32 type, IntPtr setting);

        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }

        // 持有回调委托的引用，防止被垃圾回收
        static DeviceNotifyCallbackRoutine deviceNotifyCallback = DeviceNotifyCallback;

        #endregion


        static int dataVersion = 0;
        // 全局静态变量，持有服务对象的引用
        static QuavaTor.Service service = new QuavaTor.Service();

        static void Main()
        {
            //Current 就是当前程序运行的程序
            Process t_process = Process.GetCurrentProcess();
            //根据进程名 获取运行的进程中是否有相同路径的进程，所要注意的是我限制了两个相同程序运行
            Process[] t_runningProcess = Process.GetProcessesByName(t_process.ProcessName);
            string userName = WindowsIdentity.GetCurrent().Name;
            foreach (Process ps in t_runningProcess)
            {
                if (ps.Id != t_process.Id)
                {
                    string runFileName;
                    try
                    {
                        runFileName = ps.MainModule.FileName;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("读取进程路径失败: " + ex.Message);
                        continue;
                    }
                    if (runFileName == t_process.MainModule.FileName)
                    {
                        string runProcessUserName = GetProcessUserName(ps);
                        if (userName == runProcessUserName)
                        {
                            Console.WriteLine("检测到已有进程运行，用户名：" + runProcessUserName);
                            return;
                        }
                    }

                }
            }
          

            ManagementClass searcher = new ManagementClass("Win32_ComputerSystem");

            ManagementObjectCollection managementObjects = searcher.GetInstances();
            string model = "";
            if (managementObjects.Count > 0)
            {
                foreach (var obj in searcher.GetInstances())
                {
                    model = (obj["Manufacturer"]).ToString();
                }
            }
            Log.D("-- {0}", model);

            if (!model.ToUpper().Contains("VELVIREX"))
            {
                Log.E("end...");
                return; 
            }

            Thread deviceNotifyThread = new Thread(new ThreadStart(ThreadDeviceNotify));
            deviceNotifyThread.Start();
            new Thread(LoopGetPhonelist) { IsBackground = true }.Start();

            // 在函数执行时立即启动服务

            service.Start();

            AutoResetEvent autoEvent = new AutoResetEvent(false);
            while (true) autoEvent.WaitOne();
        }

        private static void ProcessEnd()
        {
            Log.D("ProcessEnd----");
        }

        /// <summary>
        /// 线程
        /// </summary>
        private static void ThreadDeviceNotify()
        {
            IntPtr handle = default(IntPtr);
            DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient = default(DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS);

            recipient.Callback = deviceNotifyCallback;
            recipient.Context = IntPtr.Zero;

            IntPtr stm = Marshal.AllocHGlobal(Marshal.SizeOf(recipient));
            Marshal.StructureToPtr(recipient, stm, false);

            PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref recipient, ref handle);

            AutoResetEvent auto = new AutoResetEvent(false);
            while (true) auto.WaitOne();
        }

        private static int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            switch (type)
            {
                case PBT_APMRESUMESUSPEND:
                    Log.D("PBT_APMRESUMESUSPEND");
                    Velvirex.ConnectCore.NFBD.NFBDHelper.Instance.StartAdvertisment();
                    SupplyProperties.Instance.pcConnectStatus.isPCSleep = false;
                    // 开机
                    break;
                case PBT_APMSUSPEND:
                    Log.D("PBT_APMSUSPEND");
                    Velvirex.ConnectCore.NFBD.NFBDHelper.Instance.StopAdvertisment();
                    SupplyProperties.Instance.pcConnectStatus.isPCSleep = true;
                    Velvirex.ConnectCore.NFBD.NFBDHelper.Instance.P2PStop();
                    // 关机
                    break;
                case PBT_APMPOWERSTATUSCHANGE:
                    break;
                case PBT_APMRESUMEAUTOMATIC:
                    break;
                case PBT_POWERSETTINGCHANGE:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// 循环获取最新电话列表
        /// </summary>
        private static void LoopGetPhonelist()
        {
            while (true)
            {
                Dictionary<string, string> nvc = new Dictionary<string, string>();
                nvc.Add("dataVersion", dataVersion.ToString());
                nvc.Add("clientType", "2");
                // 测试观察器  后门
                string phonelistJson = Velvirex.Helper.Helper.weLinkHTTPClinet.PhoneListGet(weLinkHTTPConstant.BASE_URL + weLinkHTTPConstant.URL_REQUEST_RESOURCE, nvc);
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\芝麻开门.hm"))
                {
                    Log.D("有人走后门");
                    phonelistJson = Velvirex.Helper.Helper.weLinkHTTPClinet.PhoneListGet("https://test-api.phonelist.example/api/" + weLinkHTTPConstant.URL_REQUEST_RESOURCE, nvc);
                }
                if (!phonelistJson.Equals(""))
                {
                    PhonelistModel phonelistModel = Velvirex.Helper.Helper.weLinkHTTPClinet.ToObject<PhonelistModel>(phonelistJson);
                    if (phonelistModel != null && phonelistModel.flag >= 1)
                    {
                        string mainDir = Process.GetCurrentProcess().MainModule.FileName;
                        Log.D("Default {0}", mainDir);

                        string phonelistDir = Path.GetDirectoryName(
                       RegistryUtil.ReadByLocalMachine(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_START,
                       mainDir.Replace("QuavaTor", "VelvirexPcManager"))) + "\\" + weLinkHTTPConstant.PhonelistJsonDirname;
                        dataVersion =2;
                        phonelistJsonPath = phonelistDir + "\\" + weLinkHTTPConstant.PhonelistJsonName;
                        if (File.Exists(phonelistJsonPath))
                        {
                            PhonelistModel temp = Velvirex.Helper.Helper.weLinkHTTPClinet.ToObject<PhonelistModel>(
                                Velvirex.Helper.Helper.weLinkHTTPClinet.GetJsonFile(phonelistJsonPath));
                            if (temp != null && temp.ret.dataVersion < phonelistModel.ret.dataVersion )
                            {
                                Directory.Delete(phonelistDir, true);
                            }
                        }
                        if (!Directory.Exists(phonelistDir))
                        {
                            Directory.CreateDirectory(phonelistDir);
                        }
                        Velvirex.Helper.Helper.weLinkHTTPClinet.WriteJsonFile(phonelistJsonPath, phonelistJson);
                        dataVersion = phonelistModel.ret.dataVersion + 1;
                    }
                }
                Thread.Sleep(1000* 60*60*24); //一天
                if (!File.Exists(phonelistJsonPath))
                {
                    dataVersion = 0;
                }
            }
        }

        static string GetProcessUserName(Process process)
        {
            try
            {
                IntPtr processHandle = process.Handle;
                IntPtr tokenHandle = IntPtr.Zero;

                if (NativeMethods.OpenProcessToken(processHandle, NativeMethods.TOKEN_QUERY, out tokenHandle))
                {
                    try
                    {
                        WindowsIdentity winIdentity = new WindowsIdentity(tokenHandle);
                        return winIdentity.Name;
                    }
                    finally
                    {
                        if (tokenHandle != IntPtr.Zero) NativeMethods.CloseHandle(tokenHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("获取进程用户名失败: " + ex.Message);
            }
            return "#未知用户#";
        }
    }
}
