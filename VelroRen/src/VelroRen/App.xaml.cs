/*
 * Startup and shared state for the casting process. Application_Startup registers crash-dump
 * handlers, checks the command line, sets culture and language, and reads the IPC port and start
 * time from the arguments. It then initializes ScreenHelper, calls AppUtil.ForceKillCastProcess,
 * registers the phone window view model, connects the local socket client to the IPC port and
 * installs the mouse hook. Application_Exit removes the hook and the dump registration. The static
 * fields carry values shared across windows, such as remote IP, stream ports, screen size and
 * orientation, and the right-to-left flag.
 */
namespace VelroRen
{
    using global::ObreRen;
    using global::ObreRen.Constant;
    using global::ObreRen.Constant.UI;
    using global::ObreRen.Utils;
    using global::VelroRen.Module.TCCP;
    using global::VelroRen.Module.TCCP.Models.Local;
    using global::VelroRen.Utils;
    using Newtonsoft.Json;
    using SL.FilesTransfer;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using VelroRen.Module.IPC;

    public partial class App : Application
    {
        private const bool ADMIN_MODE = false;
        public const bool AUDIO_ISOLATE = true;
        public const int PHONE_WINDOW_SPACING = 356;
        public static IntPtr MAIN_CASTING_INTPTR;
        private const bool DEBUG = false;


        #region 变量
        public static string P2P_LOCAL_IP = "";
        public static string P2P_REMOTE_IP = "";// sdk远端IP
        
        
        public static int SDK_PORT = 9452;
        /// <summary>
        /// Filled from the second command-line argument at startup.
        /// </summary>
        public static int IPC_PORT = 0;
        public static short PORT_VIDEO = 0;
        /// <summary>
        /// Read by AudioPhoneWindow for its preview URL and its close notice; it stays 0 until
        /// something assigns it.
        /// </summary>
        public static short PORT_AUDIO = 0;
        public static int connectType = 0;
        #endregion

        public static UInt64 GetCtx()
        {
            // Post-increment returns the current value and then advances it, so the first call
            // returns 0 and the next 1.
            return ctx++;
        }

        #region 共享实例
        /// <summary>
        /// Set first thing in Application_Startup; windows reach LanguageManager through it.
        /// </summary>
        public static App CurrentApp
        {
            get;
            set;
        }
        /// <summary>
        /// Initialized in AppCultureInfoInit with the system culture name.
        /// </summary>
        public LanguageManager LanguageManager { get; set; } = new LanguageManager();
        #endregion

        #region 成员变量
        public static int TP_HEIGHT = 2400;
        public static int TP_WIDTH = 1080;
        public static Dictionary<int, int> TP_HEIGHT_DICT = new Dictionary<int, int>();
        public static Dictionary<int, int> TP_WIDTH_DICT = new Dictionary<int, int>();
        public static bool SHOW_NAV_BOTTOM = true;
        public static TccpLibConstant.SCREEN_ORIENTATION SCREEN_ORIENTATION = TccpLibConstant.SCREEN_ORIENTATION.STANDARD_0;
        /// <summary>
        /// Starts as the launch time and is replaced by the third command-line argument at startup.
        /// </summary>
        public static string APP_START_TIME = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        public static bool IS_CASTING = false;
        public static KeyValuePair<int, bool> HORIZONTAL_FULL_SCREEN_ORIGIN_TOP_MOST_VALUE = new KeyValuePair<int, bool>();
        public static Dictionary<int, PhoneWindowConstant.PHONE_WINDOW_INDEX> CurrentCastingPhoneWindows = new Dictionary<int, PhoneWindowConstant.PHONE_WINDOW_INDEX>();
        public static ulong ctx = 0;
        public static string UserName = "";
        public static string brandName = ""; 
        public static int isDisPlayLock = 1;
        public static bool isShowingScreenHint = false;
        public static bool isOpenAp = false;
        public static bool isShortcutSeting = false;
        public static double PopWidth = 52.0; //original 260/5 
        public static string ShortcutKeyability = "com.meldaria.mouse_button"; 
        /// <summary>
        /// Set in AppCultureInfoInit when the culture name starts with "ar"; PhotoSharingWindow
        /// reads it in its constructor.
        /// </summary>
        public static bool isRightToLeft = false;
        #endregion

        public static Point MainWindowTopLeftPoint;
        public static Point MainWindowTopRightPoint;
        public ExpandScreenCommand expandScreenCommand = new ExpandScreenCommand();

        private string dumpDir;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Log.D("cast Application_Startup");
            CurrentApp = this;
            // Registered before the argument and culture steps, so failures in those steps are
            // still dumped.
            RegistExceptionCatcher();
            CheckValidationAndShutdown(e);
            AppCultureInfoInit();
            string[] args = e.Args;
            // args[0] is the marker checked above, args[1] the IPC port and args[2] the start
            // time.
            IPC_PORT = int.Parse(args[1]);
            APP_START_TIME = args[2];
            ScreenHelper.Init();

            AppUtil.ForceKillCastProcess();

            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ObreRen.ViewModel.PhoneWindowViewModel>();
            // Uses the port just parsed, so this must follow the argument step.
            LocalSocketClientHelper.Instance.Connect(IPC_PORT);
            // Removed again in Application_Exit.
            MouseHook.Instance.SetHook();
            Log.D("cast Application_Startup Over");
        }


        private void RegistExceptionCatcher()
        {
            {//dump保存目录
                // Dumps go to a dump folder beside the executable, created if absent, and the path
                // reaches the native plugin before it registers.
                dumpDir = AppDomain.CurrentDomain.BaseDirectory + @"dump\";
                Log.D($"DumpDir={dumpDir}");
                if (!Directory.Exists(dumpDir))
                    Directory.CreateDirectory(dumpDir);
                BaseSdkInterface.DumpFilePluginWrapper.SetDumpPath(dumpDir);
                BaseSdkInterface.DumpFilePluginWrapper.RegisterException();
            }
            // catch all unhandled exceptions in all the AppDomains
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                Log.ETag("Crash", "CurrentDomain 发生了一个未捕获的异常: {0}", e.ExceptionObject);
                // Each unhandled exception is logged under the Crash tag and a minidump is written
                // to the same folder.
                MiniDump.WriteDump(dumpDir);
            };
            // catch exceptions in all Tasks
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                // Unobserved task exceptions are logged and dumped the same way, then marked
                // observed.
                Log.ETag("Crash", "TaskScheduler 发生了一个未捕获的异常: {0}", e.Exception);
                MiniDump.WriteDump(dumpDir);
                e.SetObserved(); // whether to escalate or not
            };
        }

        private void Instance_OnDragEventCallback(DragEventModel model, string packageName)
        {
        }

        #region 生命周期
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Undoes the hook and dump registration made at startup.
            MouseHook.Instance.UnHook();
            BaseSdkInterface.DumpFilePluginWrapper.UnRegisterException();
        }
        #endregion

        private void AppCultureInfoInit()
        {
            Log.D("文化设置 -- 数字设置为阿拉伯数字");
            //设置数字设置为阿拉伯数字 2022-07-27
            try
            {
                // Cloned because the current culture's NumberFormat can be read-only.
                // DigitShapes.None turns off digit substitution, and the copy becomes both culture
                // and UI culture.
                CultureInfo ci = Thread.CurrentThread.CurrentCulture.Clone() as CultureInfo;
                if (ci != null)
                {
                    ci.NumberFormat.DigitSubstitution = DigitShapes.None;

                    Thread.CurrentThread.CurrentCulture = ci;
                    Thread.CurrentThread.CurrentUICulture = ci;
                }
            }
            catch (Exception ex)
            {
                Log.D("文化设置 -- 数字设置为阿拉伯数字发生异常{0}", ex);
            }
            Log.D("语言文案设置");
            // Read after the assignment above, so this is the cloned culture's name; e.g. "ar-SA"
            // turns on right-to-left, "en-US" does not.
            var systemLangCode = System.Globalization.CultureInfo.CurrentCulture.Name;
            if (systemLangCode.StartsWith("ar"))
            {
                isRightToLeft = true;
            }
            LanguageManager.InitSystemLanguage(systemLangCode);
        }


        public bool ValidateEventArgs(StartupEventArgs e)
        {
            bool isValidated = true;
            // Missing or empty arguments count as valid. Only a first argument other than
            // "MainWindow" fails, and the comparison is case-sensitive, so "mainwindow" fails.
            if (e != null && e.Args != null && e.Args.Length > 0)
            {
                if (!"MainWindow".Equals(e.Args[0]))
                {
                    isValidated = false;
                }
            }
            return isValidated;
        }
        public void CheckValidationAndShutdown(StartupEventArgs e)
        {
            if (!ValidateEventArgs(e))
            {
                Log.E("cast startup kill Process 2");
                // Requests application shutdown when validation fails.
                Current.Shutdown();
            }
        }

        private void DebugTest()
        {
            ScreenHelper.Init();
            P2P_REMOTE_IP = "192.168.137.202";
            SDK_PORT = 9452;
        }
    }
}
