/*
 * Starts, restarts and display-locks an external cast process that talks to this app over a local
 * socket server. Each public entry point sets the restart flag to true and sends a start-state
 * query. A background task then waits up to about 100 ms for the reply, and the flag's value
 * afterwards decides between restarting the server and sending a command. Restarting stops the
 * server, re-subscribes the ready handler and creates the server again. When the server is ready,
 * the handler launches the cast executable with the IPC port and a timestamp, elevated only once
 * after ReStartCastRunasAdminOnce.
 */
using System;
using Velvirex.Helper;
using System.Diagnostics;
using System.Threading.Tasks;
namespace Velvirex.ConnectCore
{
   public class TccpCastUtil
    {


        /// <summary>
        /// Read after the wait: true selects the restart path. Because every entry point sets it
        /// true first, a missing reply leads to a restart unless ChangeReStartState(false) is
        /// called before the wait ends.
        /// </summary>
        static bool isShouldBeReStart = true;
        /// <summary>
        /// Last launched cast process, or null until a launch succeeds; a launch that throws leaves
        /// the earlier value in place.
        /// </summary>
        static Process process=null;
        /// <summary>
        /// Volatile because the start-state reply sets it on another thread while the wait loop
        /// polls it. SendGetStartState resets it to false before each start-state query.
        /// </summary>
        public static volatile bool receivedGetStartStateResponse = false;

        /// <summary>
        /// Polls every 5 ms and returns once the reply flag is set or 100 ms have passed, so with
        /// no reply it loops roughly twenty times; it never signals a timeout, so callers only look
        /// at the restart flag afterwards.
        /// </summary>
        private static async Task WaitForStartStateResponseAsync()
        {
            // 创建一个 Stopwatch 来测量执行时间
            Stopwatch stopwatch = Stopwatch.StartNew();

            while (!receivedGetStartStateResponse)
            {
                // 如果执行时间达到或超过 100ms，则退出
                if (stopwatch.Elapsed >= TimeSpan.FromMilliseconds(100))
                {
                    break;
                }

                // 每次循环等待一小段时间，避免高 CPU 使用率
                await Task.Delay(5);
            }
        }

        /// <summary>
        /// Returns at once; the decision runs on a background task. If the query could not be sent,
        /// it restarts the server without waiting.
        /// </summary>
        public static  void StartCast()
        {
            Log.D("StartCast");
            ChangeReStartState(true);//重启cast标识
            // The flag is set before the query so that a false left by an earlier call cannot skip
            // the restart.
            var isSended = LocalSocketServerHelper.Instance.SendGetStartState();
            Task.Run(async () =>
            {//重启cast进程
                if (isSended)
                {

                    Log.D("StartCast WaitForResponse");
                    // 等待响应到达，但最多等待 100ms
                    await WaitForStartStateResponseAsync();

                    if (GetReStartState())
                    {
                        Log.D("ReStartLocalSocketServer");
                        
                        ReStartLocalSocketServer();
                    }
                    else
                    {
                        // Restart flag was cleared during the wait, so the existing connection is
                        // reused to send the cast command.
                        LocalSocketServerHelper.Instance.SendCast();
                    }

                }
                else
                {
                    ReStartLocalSocketServer();
                }
            });
        }


        /// <summary>
        /// Unlike StartCast, the restart path disconnects and waits 0.5 s before restarting. When
        /// the flag is cleared it does nothing.
        /// </summary>
        public static void StartCastProcess()
        {
            Log.D("StartCastProcess");
            ChangeReStartState(true);
            var isSended = LocalSocketServerHelper.Instance.SendGetStartState();
            Task.Run(async () => { //重启cast进程
                if (isSended)
                {

                    Log.D("StartCastProcess WaitForResponse");
                    // 等待响应到达，但最多等待 100ms
                    await WaitForStartStateResponseAsync();

                    if (GetReStartState())
                    {
                        Log.D("ReStartLocalSocketServer");
                        LocalSocketServerHelper.Instance.Disconnect();
                        await DelayHalfSecondAsync();
                        ReStartLocalSocketServer();
                    }
                   
                }
                else if (process == null|| IsProcessExited())
                {
                    ReStartLocalSocketServer();
                }
                else
                {
                    await DelayHalfSecondAsync();
                    ReStartLocalSocketServer();
                }
            });
        }
        public static async Task DelayHalfSecondAsync()
        {
            await Task.Delay(TimeSpan.FromSeconds(0.5));
        }


        static readonly object sendDisplayLocklockObject = new object();
        /// <summary>
        /// Sends the display-lock command only if the query was sent and the flag is still true
        /// after the wait: true maps to 0 and false to 1. It never restarts the server.
        /// </summary>
        public static  void AutoSendDisplayLock(bool lockScreen)
        {
            Log.D("AutoSendDisplayLock");
            ChangeReStartState(true);
            var isSended = LocalSocketServerHelper.Instance.SendGetStartState();
            Task.Run(async () => { //重启cast进程
                 if (isSended)
                 {

                     Log.D("StartCastProcess WaitForResponse");

                    await WaitForStartStateResponseAsync();
                    // Serializes sends from overlapping calls so their lock commands do not
                    // interleave.
                    lock (sendDisplayLocklockObject)
                    {
                        if (GetReStartState())
                        {
                            LocalSocketServerHelper.Instance.SendDisplayLock(lockScreen ? 0 : 1);
                        }
                    }
                   
                    
                 }
                

            });
        }


        static readonly object reStartLocalSocketServerlockObject = new object();


        public static void ReStartLocalSocketServer()
        {
            Log.D("ReStartLocalSocketServer");
            try
            {
                // Removing the handler before adding it keeps exactly one subscription, so
                // repeated restarts do not launch several processes per ready event. Exceptions
                // are logged and swallowed.
                lock (reStartLocalSocketServerlockObject)
                {
                    LocalSocketServerHelper.Instance.StopServer();
                    LocalSocketServerHelper.Instance.OnServerReady -= Instance_onServerReady;
                    LocalSocketServerHelper.Instance.OnServerReady += Instance_onServerReady;
                    LocalSocketServerHelper.Instance.CreateServer();
                }
            }
            catch (Exception ex)
            {
                Log.E("CastProcess ReStartLocalSocketServer {0}", ex);
            }
        }
       public static void ChangeReStartState(bool state)
        {
            isShouldBeReStart = state;
        }


        /// <summary>
        /// False when no process was ever launched.
        /// </summary>
        static bool IsProcessExited()
        {
            if (process != null)
            {
               return process.HasExited;
            }
            return false;
        }

        public static bool GetReStartState()
        {
            return isShouldBeReStart;
        }

        static bool RunasAdminOnce = false;
        /// <summary>
        /// Sets a one-shot flag so the next ready event launches the process elevated and then
        /// clears it.
        /// </summary>
        public static void ReStartCastRunasAdminOnce()
        {

            RunasAdminOnce = true;
            LocalSocketServerHelper.Instance.SendServerRestart();
            Log.D("ReStartLocalSocketServer");
            ReStartLocalSocketServer();

        }

        //当服务器准备好 开始运行一个投屏进程
        private static void Instance_onServerReady()
        {
            string dateTimeString = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            Log.D("StartCastProcess--{0}",dateTimeString);
            // Argument string: the literal MainWindow, the server's IPC port, and a launch
            // timestamp.
            var args = string.Format("{0} {1} {2}", "MainWindow", LocalSocketServerHelper.Instance.castIpcPort, dateTimeString);

            Log.D(args);
            // Plain concatenation relies on BaseDirectory ending with a separator.
            var appStr = System.AppDomain.CurrentDomain.BaseDirectory + "Cast\\OneLeap_Cast.exe";
         
            if (RunasAdminOnce)
            {
                RunasAdminOnce = false;
                StartProcessAsAdmin(args, appStr);
            }
            else
            {
                StartProcessAsUser(args, appStr);
            }
        }


        static void StartProcessAsUser(string args,string AppStr)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = AppStr,
                Arguments = args
            };
            try
            {
                process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Log.E("启动cast进程异常: {0}", ex);
            }
        }

        /// <summary>
        /// Verb runas only takes effect with UseShellExecute true. A declined elevation prompt
        /// throws, is written to the console rather than the log, and leaves process unchanged.
        /// </summary>
        static void StartProcessAsAdmin(string args, string appStr)
        {
            // 创建一个新的 ProcessStartInfo
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = appStr,
                Arguments = args,
                UseShellExecute = true,
                Verb = "runas" // 请求管理员权限
            };

            // 启动进程
            try
            {
                 process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Console.WriteLine("启动进程异常: {0}", ex.Message);
            }
        }

    }
}
