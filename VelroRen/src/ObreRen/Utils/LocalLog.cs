/*
 * Lazily created singleton that appends lines to a per-session text log and points the native
 * library's log at the shared logs folder. The constructor builds a session folder named from
 * App.APP_START_TIME beside the base directory and opens the file writer in append mode with
 * AutoFlush, so each Write reaches disk at once. Any failure in this setup is only printed to the
 * console, which leaves the writer null.
 */
using System;
using System.IO;
using VelroRen;
using VelroRen.Module;

namespace ObreRen.Utils
{
    public class LocalLog
    {
        private StreamWriter _streamWrite;
        private static LocalLog _instance = null;
        private static readonly object obj = new object();

        public static LocalLog Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock after creation,
                // and the inner check stops two threads that both saw null from each constructing
                // an instance.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new LocalLog();
                        }
                    }
                }

                return _instance;
            }
        }

        private LocalLog()
        {
            try
            {
                var logsDir = AppDomain.CurrentDomain.BaseDirectory + "\\..\\logs\\";
                var sessionDir = logsDir + "log-"
                             + App.APP_START_TIME;

                Directory.CreateDirectory(sessionDir);
                
                var timeInfoInFileName = App.APP_START_TIME;
                var castLogFileName = string.Format("log-cast-{0}.txt", timeInfoInFileName);
                var defaultNativeLogFileName = "base_tccp_sdk.log";
                
                _streamWrite = new StreamWriter(sessionDir + "\\" + castLogFileName, true);
                _streamWrite.AutoFlush = true;

                // 设置原生库日志输出路径
                TccpLibHelper.Instance.SetLogPath(logsDir + defaultNativeLogFileName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        public void Write(string content)
        {
            // If construction failed, the writer is null and the content is silently dropped.
            _streamWrite?.WriteLine(content);
        }
    }
}
