using System;
using System.Threading;

namespace WeLinkRTSvc.Util
{
    /// <summary>
    /// The service's log: one line per message to the console as "time thread level/WeLinkRTSvc: msg".
    /// </summary>
    public class LogUtil
    {
        public static void Debug(string msg) => Write("D", msg);

        public static void Error(string msg) => Write("E", msg);

        private static void Write(string level, string msg)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}/WeLinkRTSvc: {3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, msg);
        }
    }
}
