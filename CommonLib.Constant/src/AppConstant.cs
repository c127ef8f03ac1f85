using System.Diagnostics;
using System.IO;

namespace CommonLib.Constant
{
    public class AppConstant
    {
        /// <summary>
        /// Runs the batch file as administrator ("runas", which shows the elevation prompt), in its
        /// own folder, without waiting for it.
        /// </summary>
        public static void RunasRunBat(string batPath)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = batPath,
                WorkingDirectory = new FileInfo(batPath).Directory.FullName,
                UseShellExecute = true,
                Verb = "runas",
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }
    }
}
