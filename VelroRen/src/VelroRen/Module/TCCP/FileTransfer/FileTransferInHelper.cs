/*
 * Tracks files being sent out through TccpLibHelper and drives the IN-direction progress dialog.
 * TransferStart hands every file to SendFile at once and queues one SendTask per file, so the
 * queue only counts sends whose completion is still awaited. Each 100% progress callback or send
 * failure dequeues the next entry after a short delay. The dialog is dismissed once the queue is
 * empty and no send is marked active. sendQueue and hasSendTask are read and written under
 * queueLock, because callbacks, delayed tasks and TransferStart can run on different threads.
 */
using SL.FilesTransfer;
using System.Collections.Generic;
using System.Windows;
using ObreRen;
using ObreRen.Utils;
using VelroRen.Module.TCCP.FileTransfer.Model;
using static ObreRen.Utils.TransferMessageBoxHelper;

namespace VelroRen.Module.TCCP.FileTransfer
{
    class FileTransferInHelper
    {
        /// <summary>
        /// StartTimer and StopTimer are called only when this is true, so with false the countdown
        /// timer stays disabled.
        /// </summary>
        private static readonly bool TIMEOUT_SKIP = false;
        private static FileTransferInHelper _instance = null;
        private static readonly object obj = new object();
        // 发送文件列表
        private readonly Queue<SendTask> sendQueue = new Queue<SendTask>();
        // 保护 sendQueue 与 hasSendTask
        private readonly object queueLock = new object();

        /// <summary>
        /// Counting down from 5 at one tick per second, ThreadMethod acts on the sixth tick, about
        /// 6 seconds after StartTimer.
        /// </summary>
        private const int WAIT_PROGRESS_TIME = 5;
        private int CountDownCount = WAIT_PROGRESS_TIME;

        /// <summary>
        /// True while a dequeued entry is the current send. Together with an empty queue, false
        /// marks the helper idle.
        /// </summary>
        private bool hasSendTask = false;
        // 发送计时器
        readonly System.Threading.Timer ThreadTimer;

        /// <summary>
        /// 实现单例模式 Instance属性
        /// </summary>
        public static FileTransferInHelper Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each constructing
                // one.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new FileTransferInHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        public FileTransferInHelper()
        {
            // 定时器
            ThreadTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ThreadMethod), null, -1, -1);

            // 发送进度事件
            TccpLibCallbackHelper.Instance.OnSendFileProgressCallback += Instance_OnSendFileProgressCallback;

            // 失败会推这个事件
            TccpLibCallbackHelper.Instance.OnSendFailCallback += SendFileFail;
        }

        private void Instance_OnSendFileProgressCallback(string filename, int progress, int type)
        {
            // Invoke blocks the callback thread until the dialog has been updated on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TransferMessageBoxHelper.Instance.RefreshProgress(IN_OR_OUT.IN, progress);
            });

            // 发送进度开始的话就关闭计时
            if (TIMEOUT_SKIP)
            {
                StopTimer();
            }

            // 进度达到 100%，开始下一个任务
            if (progress == 100)
            {
                // ExecuteNextTask runs on a thread-pool task after 10 ms, not inside this library
                // callback.
                System.Threading.Tasks.Task.Delay(10).ContinueWith(_ =>
                {
                    ExecuteNextTask();
                });
            }
        }

        // 发送失败
        private void SendFileFail(string path, int reason)
        {
            // A failed file is shown as 100% so the dialog still advances, and the next entry is
            // taken one second later.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TransferMessageBoxHelper.Instance.RefreshProgress(IN_OR_OUT.IN, 100);
            });

            // 1 秒后开始执行下一个任务
            System.Threading.Tasks.Task.Delay(1000).ContinueWith(_ =>
            {
                ExecuteNextTask();
            });
        }
        public void TransferStart(string[] fileList, uint videoPort)
        {
            bool isFirstSendTask;
            lock (queueLock)
            {
                // Read before this batch is added: only an empty queue with no active send makes
                // this batch open a new dialog instead of joining the current one.
                isFirstSendTask = sendQueue.Count == 0 && !hasSendTask;

                foreach (string file in fileList)
                {
                    Log.D("----------- 入发送队列 ------------");
                    Log.D("path:{0}, port:{1}", file, videoPort);
                    SendTask task = new SendTask(file, videoPort);
                    // Each file goes to the library as soon as it is queued. The SendTask is kept
                    // only so a later completion or failure has an entry to remove.
                    TccpLibHelper.Instance.SendFile(task.path, task.videoPort, 0, 0);

                    sendQueue.Enqueue(task);
                }

                if (isFirstSendTask)
                {
                    // Called while queueLock is still held, which ExecuteSendTask requires.
                    ExecuteSendTask();
                }
            }

            // The dialog is updated after the lock is released, so the lock is not held while
            // waiting on the UI thread. With an empty fileList on an idle helper, nothing is
            // queued, yet Show is still called with a count of 0.
            if (isFirstSendTask)
            {
                Log.D("无发送任务，立即开始");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.Show(IN_OR_OUT.IN, fileList.Length);
                });
            }
            else
            {
                Log.D("已有发送任务，等待按序执行");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.AddNewTask(IN_OR_OUT.IN, fileList.Length);
                });
            }
        }

        /// <summary>
        /// Requires queueLock. Returns false on an empty queue without touching hasSendTask, so the
        /// caller decides whether the helper goes idle.
        /// </summary>
        private bool ExecuteSendTask()
        {
            Log.D("执行发送任务");
            if (sendQueue.Count == 0)
            {
                Log.D("执行发送任务 - 任务数为0, skip");
                return false;
            }
            hasSendTask = true;

            sendQueue.Dequeue();

            // 是否开启进度计时器
            if (TIMEOUT_SKIP)
            {
                StartTimer();
            }

            return true;
        }

        private void ExecuteNextTask()
        {
            bool hasNext;
            lock (queueLock)
            {
                hasNext = ExecuteSendTask();
                if (!hasNext)
                {
                    // Clearing the flag in the same locked block stops TransferStart from seeing
                    // an empty queue with a stale active send.
                    hasSendTask = false;
                }
            }
            if (hasNext)
            {
                Log.D("执行下一个发送任务");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.NewRound(IN_OR_OUT.IN);
                });
            }
            else
            {
                Log.D("已经没有发送任务");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Rechecked under the lock on the UI thread. If TransferStart began a new
                    // batch after the lock above was released, hasSendTask is true again and the
                    // newly shown dialog stays open.
                    lock (queueLock)
                    {
                        if (!hasSendTask && sendQueue.Count == 0)
                        {
                            TransferMessageBoxHelper.Instance.Dismiss(IN_OR_OUT.IN);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Forces the idle state so the next TransferStart opens a new dialog. It does not cancel
        /// anything in the library; CancelFileTransfer adds that.
        /// </summary>
        public void ClearAllTasks()
        {
            Log.D("清除所有发送任务");
            lock (queueLock)
            {
                hasSendTask = false;
                sendQueue.Clear();
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                TransferMessageBoxHelper.Instance.Dismiss(IN_OR_OUT.IN);
            });
        }

        private void ThreadMethod(object state)
        {
            // Only the tick that sees exactly 0 acts, feeding a fake 100% progress through the
            // normal handler. The count then keeps falling below 0 until StopTimer resets it.
            if (CountDownCount == 0)
            {
                Log.D("等待发送进度超时,跳过开始下一个任务");
                Instance_OnSendFileProgressCallback("", 100, 1);
            }

            CountDownCount--;
        }
        private void StartTimer()
        {
            Log.D("发送倒计时开始");
            ThreadTimer.Change(1000, 1000);
        }

        private void StopTimer()
        {
            // A due time of -1 disables the timer.
            ThreadTimer.Change(-1, 1000);
            CountDownCount = WAIT_PROGRESS_TIME;
        }

        public void CancelFileTransfer()
        {
            Log.D("FileTransferInHelper CancelFileTransfer");
            ClearAllTasks();
            TccpLibHelper.Instance.CancelFileTransfer();
        }
    }
}
