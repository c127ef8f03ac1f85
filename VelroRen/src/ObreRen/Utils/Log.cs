/*
 * Static logging front end in which every public method ends in ShowLog. ShowLog stamps the time,
 * process id and thread id, then writes the line to the console and to LocalLog. Only the Cb
 * variants also raise OnLogPrint. Each method comes in three shapes: a plain message, one format
 * argument, or a params array. The formatting shapes call String.Format and then pass the result
 * to the plain shape. The tagged shortcuts fix the tag to BLE, P2P, TWS, TCCP or SCREEN, and the
 * untagged ones use the default TAG.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

using DateTimeUtil = Velvirex.Helper.DateTimeUtil;

namespace ObreRen.Utils
{
    public class Log
    {
        // Cannot change log TAG, other modules depend on this, such as performance module
        private static readonly string TAG = "OneLeap";
        private static readonly string TAG_BLE = "BLE";
        private static readonly string TAG_P2P = "P2P";
        private static readonly string TAG_TWS = "TWS";
        private static readonly string TAG_TCCP = "TCCP";
        private static readonly string TAG_CB = "CB";
        private static readonly string TAG_SCREEN = "SCREEN";

        /// <summary>
        /// This is read once when the class initializes, and each log line carries it next to the
        /// thread id.
        /// </summary>
        private static readonly int pid = Process.GetCurrentProcess().Id; 

        public static void D(string msg)
        {
            DTag(TAG, msg);
        }

        /// <summary>
        /// With exactly one argument, C# picks this overload over the params one, so no argument
        /// array is built.
        /// </summary>
        public static void D(string format, object arg0)
        {
            DTag(TAG, format, arg0);
        } 

        public static void D(string format, params object[] args)
        {
            DTag(TAG, format, args);
        }

        /// <summary>
        /// This is the debug level with the callback off: the line reaches the console and
        /// LocalLog, but OnLogPrint subscribers never see it.
        /// </summary>
        public static void DTag(string tag, string msg)
        {
            ShowLog("D", tag, msg, false);
        }

        public static void DTag(string tag, string format, object arg0)
        {
            // String.Format throws on a null format, on malformed braces, or on an index past the
            // supplied arguments. Nothing here catches the exception, so a bad format string makes
            // the log call itself throw.
            string msg = String.Format(format, arg0);

            DTag(tag, msg);
        }

        public static void DTag(string tag, string format, params object[] args)
        {
            string msg = String.Format(format, args);

            DTag(tag, msg);
        }

        public static void DCb(string msg)
        {
            DTagCb(TAG, msg);
        }

        public static void DCb(string format, object arg0)
        {
            DTagCb(TAG, format, arg0);
        }

        public static void DCb(string format, params object[] args)
        {
            DTagCb(TAG, format, args);
        }

        /// <summary>
        /// This does the same as DTag but passes callback true, so OnLogPrint subscribers also get
        /// the formatted line.
        /// </summary>
        public static void DTagCb(string tag, string msg)
        {
            ShowLog("D", tag, msg, true);
        }

        public static void DTagCb(string tag, string format, object arg0)
        {
            string msg = String.Format(format, arg0);
            DTagCb(tag, msg);
        }

        public static void DTagCb(string tag, string format, params object[] args)
        {
            string msg = String.Format(format, args);
            DTagCb(tag, msg);
        }




        public static void E(string msg)
        {
            ETag(TAG, msg);
        }

        public static void E(string format, object arg0)
        {
            ETag(TAG, format, arg0);
        }

        public static void E(string format, params object[] args)
        {
            ETag(TAG, format, args);
        }

        /// <summary>
        /// The only difference from DTag is the level letter E in the output line.
        /// </summary>
        public static void ETag(string tag, string msg)
        {
            ShowLog("E", tag, msg, false);
        }

        public static void ETag(string tag, string format, object arg0)
        {
            string msg = String.Format(format, arg0);

            ETag(tag, msg);
        }

        public static void ETag(string tag, string format, params object[] args)
        {
            string msg = String.Format(format, args);

            ETag(tag, msg);
        }

        public static void ECb(string msg)
        {
            ETagCb(TAG, msg);
        }

        public static void ECb(string format, object arg0)
        {
            ETagCb(TAG, format, arg0);
        }

        public static void ECb(string format, params object[] args)
        {
            ETagCb(TAG, format, args);
        }

        public static void ETagCb(string tag, string msg)
        {
            ShowLog("E", tag, msg, true);
        }

        public static void ETagCb(string tag, string format, object arg0)
        {
            string msg = String.Format(format, arg0);

            ETagCb(tag, msg);
        }

        public static void ETagCb(string tag, string format, params object[] args)
        {
            string msg = String.Format(format, args);

            ETagCb(tag, msg);
        }

        public delegate void OnLogPrintEvent(string text);
        /// <summary>
        /// Raised only from ShowLog when callback is true, with the whole formatted line. Handlers
        /// run synchronously on the logging thread, so a slow or throwing handler delays or breaks
        /// the caller's log call.
        /// </summary>
        public static event OnLogPrintEvent OnLogPrint;

        /// <summary>
        /// Example: level D, tag BLE and message "scan", on thread 7 of process 1234, gives
        /// "&lt;time&gt; 1234-7 D/OneLeap: &lt;BLE&gt; scan", with the time from
        /// DateTimeUtil.CurrentDataTimeInMs.
        /// </summary>
        private static void ShowLog(string level, string tag, string msg, bool callback)
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;

            // The word after the level is a literal in the format string, not TAG, so changing TAG
            // changes only the default bracketed tag.
            string logText = String.Format("{0} {1}-{2} {3}/OneLeap: <{4}> {5}", DateTimeUtil.CurrentDataTimeInMs(), pid, threadId, level, tag, msg);

            Console.WriteLine(logText);

            // LocalLog gets the same text as the console, so both outputs carry identical lines.
            LocalLog.Instance.Write(logText);

            if (callback)
            {
                // The null-conditional call skips the raise when there are no subscribers, and it
                // reads the handler list only once.
                OnLogPrint?.Invoke(logText);
            }
        }




        /// <summary>
        /// The BLE shortcuts behave like D and E, with the tag fixed to BLE.
        /// </summary>
        public static void DBle(string msg)
        {
            DTag(TAG_BLE, msg);
        }

        public static void DBle(string format, object arg0)
        {
            DTag(TAG_BLE, format, arg0);
        }

        public static void DBle(string format, params object[] args)
        {
            DTag(TAG_BLE, format, args);
        }

        public static void EBle(string msg)
        {
            ETag(TAG_BLE, msg);
        }

        public static void EBle(string format, object arg0)
        {
            ETag(TAG_BLE, format, arg0);
        }

        public static void EBle(string format, params object[] args)
        {
            ETag(TAG_BLE, format, args);
        }


        /// <summary>
        /// The P2P shortcuts behave like D and E, with the tag fixed to P2P.
        /// </summary>
        public static void DP2p(string msg)
        {
            DTag(TAG_P2P, msg);
        }

        public static void DP2p(string format, object arg0)
        {
            DTag(TAG_P2P, format, arg0);
        }

        public static void DP2p(string format, params object[] args)
        {
            DTag(TAG_P2P, format, args);
        }

        public static void EP2p(string msg)
        {
            ETag(TAG_P2P, msg);
        }

        public static void EP2p(string format, object arg0)
        {
            ETag(TAG_P2P, format, arg0);
        }

        public static void EP2p(string format, params object[] args)
        {
            ETag(TAG_P2P, format, args);
        }





        /// <summary>
        /// The TWS shortcuts behave like D and E, with the tag fixed to TWS.
        /// </summary>
        public static void DTws(string msg)
        {
            DTag(TAG_TWS, msg);
        }

        public static void DTws(string format, object arg0)
        {
            DTag(TAG_TWS, format, arg0);
        }

        public static void DTws(string format, params object[] args)
        {
            DTag(TAG_TWS, format, args);
        }

        public static void ETws(string msg)
        {
            ETag(TAG_TWS, msg);
        }

        public static void ETws(string format, object arg0)
        {
            ETag(TAG_TWS, format, arg0);
        }

        public static void ETws(string format, params object[] args)
        {
            ETag(TAG_TWS, format, args);
        }





        /// <summary>
        /// The TCCP shortcuts behave like D and E, with the tag fixed to TCCP; these do not raise
        /// OnLogPrint.
        /// </summary>
        public static void DTccp(string msg)
        {
            DTag(TAG_TCCP, msg);
        }

        public static void DTccp(string format, object arg0)
        {
            DTag(TAG_TCCP, format, arg0);
        }

        public static void DTccp(string format, params object[] args)
        {
            DTag(TAG_TCCP, format, args);
        }

        public static void ETccp(string msg)
        {
            ETag(TAG_TCCP, msg);
        }

        public static void ETccp(string format, object arg0)
        {
            ETag(TAG_TCCP, format, arg0);
        }

        public static void ETccp(string format, params object[] args)
        {
            ETag(TAG_TCCP, format, args);
        }




        /// <summary>
        /// These are the TCCP variants that also raise OnLogPrint, because they go through DTagCb
        /// and ETagCb.
        /// </summary>
        public static void DTccpCb(string msg)
        {
            DTagCb(TAG_TCCP, msg);
        }

        public static void DTccpCb(string format, object arg0)
        {
            DTagCb(TAG_TCCP, format, arg0);
        }

        public static void DTccpCb(string format, params object[] args)
        {
            DTagCb(TAG_TCCP, format, args);
        }

        public static void ETccpCb(string msg)
        {
            ETagCb(TAG_TCCP, msg);
        }

        public static void ETccpCb(string format, object arg0)
        {
            ETagCb(TAG_TCCP, format, arg0);
        }

        public static void ETccpCb(string format, params object[] args)
        {
            ETagCb(TAG_TCCP, format, args);
        }




        /// <summary>
        /// The SCREEN tag has only debug-level shortcuts in this class.
        /// </summary>
        public static void DScr(string msg)
        {
            DTag(TAG_SCREEN, msg);
        }

        public static void DScr(string format, object arg0)
        {
            DTag(TAG_SCREEN, format, arg0);
        }

        public static void DScr(string format, params object[] args)
        {
            DTag(TAG_SCREEN, format, args);
        }


    }
}
