/*
 * Covers process-level lifecycle tasks: reading the assembly version, detecting another running
 * instance, killing such instances, and relaunching the executable with a restart argument before
 * shutting down the WPF application. AlreadyRunning and ForceKillCastProcess scan the process list
 * the same way. They compare process names with the current process's name and skip the current
 * process id. NativeMethods supplies the user32 calls and a registered window message.
 * AlreadyRunning broadcasts that message when it finds another instance.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace ObreRen.Utils
{
    internal class AppUtil
    {
        /// <summary>
        /// Command-line argument that ForceRestart passes to the relaunched executable.
        /// </summary>
        public const string ARGS_FORCE_RESTART = "forceRestart";

        public static Version GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// Returns true as soon as another process with the same name is found. On that first match
        /// it broadcasts WM_SHOWME to all top-level windows and stops scanning. Any exception
        /// during enumeration is swallowed, and the result is whatever was found before it (false
        /// if nothing).
        /// </summary>
        public static bool AlreadyRunning()
        {
            bool isRunning = false;
            try
            {
                Process current = Process.GetCurrentProcess();
                foreach (Process process in Process.GetProcesses())
                {
                    if (process.Id != current.Id)
                    {
                        if (process.ProcessName.Equals(current.ProcessName))
                        {
                            isRunning = true;
                            IntPtr handle = process.MainWindowHandle;
                            NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST,
                                NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return isRunning;
        }

        /// <summary>
        /// Kills every other process whose name equals this one's. An exception leaves the loop, so
        /// processes after the failing one stay running, and only the stack trace is logged.
        /// </summary>
        public static void ForceKillCastProcess()
        {
            try
            {
                Process current = Process.GetCurrentProcess();
                Log.D("cast processName:{0}", current.ProcessName);
                foreach (Process process in Process.GetProcesses())
                {
                    if (process.Id != current.Id)
                    {
                        if (process.ProcessName.Equals(current.ProcessName))
                        {
                            Log.E("try to force kill cast, pid: {0}", process.Id);
                            process.Kill();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.E("force kill cast failed: {0}", e.StackTrace);
            }
        }

        /// <summary>
        /// Starts the named executable from the application base directory with ARGS_FORCE_RESTART,
        /// then shuts down this WPF application. If Process.Start throws, Shutdown is never
        /// reached.
        /// </summary>
        public static void ForceRestart()
        {
            Process.Start(AppDomain.CurrentDomain.BaseDirectory 
                          + "OneLeap_Cast.exe",
                ARGS_FORCE_RESTART);

            Application.Current.Shutdown();
        }

        internal class NativeMethods
        {
            [DllImport("user32", EntryPoint = "PostMessage")]
            public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

            [DllImport("user32", EntryPoint = "RegisterWindowMessage")]
            public static extern int RegisterWindowMessage(string message);

            /// <summary>
            /// Initialized once when NativeMethods is first touched. RegisterWindowMessage returns
            /// the same id for the same string in every process, so separate instances agree on
            /// this value.
            /// </summary>
            public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");


            /// <summary>
            /// Handle value that makes PostMessage deliver the message to all top-level windows
            /// rather than one window.
            /// </summary>
            public const int HWND_BROADCAST = 0xffff;
        }
    }
}
