using System;
using System.Diagnostics;
using System.Threading;

namespace Velvirex.Helper
{
    /// <summary>
    /// The suite's log: the same methods as the cast window's ObreRen.Utils.Log, one line each to
    /// the console as "time pid-thread level/OneLeap: &lt;tag&gt; msg".
    /// </summary>
    public class Log
    {
        private static readonly string TAG = "OneLeap";
        private static readonly string TAG_BLE = "BLE";
        private static readonly string TAG_P2P = "P2P";
        private static readonly string TAG_TCCP = "TCCP";

        private static readonly int pid = Process.GetCurrentProcess().Id;

        public delegate void OnLogPrintEvent(string text);
        public static event OnLogPrintEvent OnLogPrint;

        public static void DTag(string tag, string msg) => ShowLog("D", tag, msg, false);
        public static void DTag(string tag, string format, object arg0) => DTag(tag, String.Format(format, arg0));
        public static void DTag(string tag, string format, params object[] args) => DTag(tag, String.Format(format, args));
        public static void ETag(string tag, string msg) => ShowLog("E", tag, msg, false);
        public static void ETag(string tag, string format, object arg0) => ETag(tag, String.Format(format, arg0));
        public static void ETag(string tag, string format, params object[] args) => ETag(tag, String.Format(format, args));
        public static void DTagCb(string tag, string msg) => ShowLog("D", tag, msg, true);
        public static void DTagCb(string tag, string format, object arg0) => DTagCb(tag, String.Format(format, arg0));
        public static void DTagCb(string tag, string format, params object[] args) => DTagCb(tag, String.Format(format, args));
        public static void ETagCb(string tag, string msg) => ShowLog("E", tag, msg, true);
        public static void ETagCb(string tag, string format, object arg0) => ETagCb(tag, String.Format(format, arg0));
        public static void ETagCb(string tag, string format, params object[] args) => ETagCb(tag, String.Format(format, args));

        public static void D(string msg) => DTag(TAG, msg);
        public static void D(string format, object arg0) => DTag(TAG, format, arg0);
        public static void D(string format, params object[] args) => DTag(TAG, format, args);
        public static void E(string msg) => ETag(TAG, msg);
        public static void E(string format, object arg0) => ETag(TAG, format, arg0);
        public static void E(string format, params object[] args) => ETag(TAG, format, args);
        public static void DBle(string msg) => DTag(TAG_BLE, msg);
        public static void DBle(string format, object arg0) => DTag(TAG_BLE, format, arg0);
        public static void DBle(string format, params object[] args) => DTag(TAG_BLE, format, args);
        public static void EBle(string msg) => ETag(TAG_BLE, msg);
        public static void EBle(string format, object arg0) => ETag(TAG_BLE, format, arg0);
        public static void DP2p(string msg) => DTag(TAG_P2P, msg);
        public static void DP2p(string format, object arg0) => DTag(TAG_P2P, format, arg0);
        public static void DP2p(string format, params object[] args) => DTag(TAG_P2P, format, args);
        public static void EP2p(string msg) => ETag(TAG_P2P, msg);
        public static void EP2p(string format, object arg0) => ETag(TAG_P2P, format, arg0);
        public static void DTccp(string msg) => DTag(TAG_TCCP, msg);
        public static void DTccp(string format, object arg0) => DTag(TAG_TCCP, format, arg0);
        public static void DTccp(string format, params object[] args) => DTag(TAG_TCCP, format, args);
        public static void ETccp(string msg) => ETag(TAG_TCCP, msg);
        public static void ETccp(string format, object arg0) => ETag(TAG_TCCP, format, arg0);
        public static void ETccp(string format, params object[] args) => ETag(TAG_TCCP, format, args);
        public static void DTccpCb(string msg) => DTagCb(TAG_TCCP, msg);
        public static void DTccpCb(string format, object arg0) => DTagCb(TAG_TCCP, format, arg0);
        public static void DTccpCb(string format, params object[] args) => DTagCb(TAG_TCCP, format, args);
        public static void ETccpCb(string msg) => ETagCb(TAG_TCCP, msg);
        public static void ETccpCb(string format, object arg0) => ETagCb(TAG_TCCP, format, arg0);
        public static void ETccpCb(string format, params object[] args) => ETagCb(TAG_TCCP, format, args);

        private static void ShowLog(string level, string tag, string msg, bool callback)
        {
            string logText = String.Format("{0} {1}-{2} {3}/OneLeap: <{4}> {5}", DateTimeUtil.CurrentDataTimeInMs(), pid, Thread.CurrentThread.ManagedThreadId, level, tag, msg);
            Console.WriteLine(logText);
            if (callback)
            {
                OnLogPrint?.Invoke(logText);
            }
        }
    }
}
