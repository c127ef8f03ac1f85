using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ObreRen.Utils
{
    /// <summary>
    /// Writes a minidump of the current process into a folder, for the crash handlers of the
    /// service and the cast window.
    /// </summary>
    public static class MiniDump
    {
        private const uint MiniDumpWithDataSegs = 0x1;
        private const uint MiniDumpWithHandleData = 0x4;
        private const uint MiniDumpWithThreadInfo = 0x1000;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeFileHandle hFile, uint dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>Writes &lt;process&gt;_&lt;time&gt;.dmp into the folder; false when it could not.</summary>
        public static bool WriteDump(string dumpDir)
        {
            try
            {
                Process process = Process.GetCurrentProcess();
                string path = Path.Combine(dumpDir, string.Format("{0}_{1:yyyyMMddHHmmss}.dmp", process.ProcessName, DateTime.Now));
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    return MiniDumpWriteDump(process.Handle, (uint)process.Id, file.SafeFileHandle, MiniDumpWithDataSegs | MiniDumpWithHandleData | MiniDumpWithThreadInfo, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception e)
            {
                Velvirex.Helper.Log.E("WriteDump failed: {0}", e.Message);
                return false;
            }
        }
    }
}
