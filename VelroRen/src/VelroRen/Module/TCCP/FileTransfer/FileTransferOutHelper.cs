/*
 * Queues files described by DragEvent entries and downloads them one at a time into a chosen
 * folder, driving the OUT-direction progress dialog. TransferStart enqueues one DownloadTask per
 * file; when the helper is idle, it opens the dialog and starts the first download. Each 100%
 * progress report from FileTransferDispatcher, or a failure with reason 1, starts the next
 * download, and a library cancel event empties the queue. When the queue runs dry, the dialog
 * closes and the saved files are shown selected in their folders.
 */
using SL.FilesTransfer;
using SL.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ObreRen;
using ObreRen.Utils;
using VelroRen.Module.FilesTransfer;
using VelroRen.Module.TCCP.FileTransfer.Model;
using static VelroRen.Module.TCCP.Models.Local.DragEventModel;
using static ObreRen.Utils.TransferMessageBoxHelper;

namespace VelroRen.Module.TCCP.FileTransfer
{
    class FileTransferOutHelper
    {
        /// <summary>
        /// StartTimer and StopTimer are called only when this is true.
        /// </summary>
        private static bool TIMEOUT_SKIP = false;
        private static FileTransferOutHelper _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// The active task has already been dequeued, so hasDownloadTask, not this count, tells
        /// whether a download is running.
        /// </summary>
        private Queue<DownloadTask> downLoadQueue = new Queue<DownloadTask>();

        /// <summary>
        /// One-second ticks to wait for progress before a download is treated as finished.
        /// </summary>
        private const int WAIT_PROGRESS_TIME = 5;

        // “一次下载”的倒计时
        private int CountDownCount = WAIT_PROGRESS_TIME;

        // 是否有下载任务在执行
        private bool hasDownloadTask = false;

        // 下载文件全名
        private List<string> fullFileNames = new List<string>();

        // 下载计时器
        System.Threading.Timer ThreadTimer;

        /// <summary>
        /// 实现单例模式 Instance属性
        /// </summary>
        public static FileTransferOutHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new FileTransferOutHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        public FileTransferOutHelper()
        {
            // 初始化 ThreadTimer
            ThreadTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ThreadMethod), null, -1, -1);

            // 单个文件接收成功事件
            TccpLibCallbackHelper.Instance.OnReceiveSingleSuccessCallback += Instance_OnFileSuccessCallback;

            // 传输失败事件
            TccpLibCallbackHelper.Instance.OnReceiveFailCallback += Instance_OnFileFailedCallback;

            // 下载进度
            FileTransferDispatcher.Instance.OnReceiverProgressCallback += Instance_OnReceiverProgressCallback;

            // 传输取消事件
            TccpLibCallbackHelper.Instance.OnSetOnFileTransferCancelCallback += SetOnFileTransferCancel;
        }

        /// <summary>
        /// Per-file success is not acted on; the queue advances on the 100% progress report
        /// instead.
        /// </summary>
        private void Instance_OnFileSuccessCallback(string path, int type)
        {
            // 现在这个事件没有处理
        }

        private void Instance_OnFileFailedCallback(string path, int reason)
        {
            // Only reason 1 marks the file finished and moves on; any other reason changes nothing
            // here.
            if (reason == 1)
            {
                Log.D("Instance_OnFileFailedCallback--SendFileTransferOutProgress-100");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.RefreshProgress(IN_OR_OUT.OUT, 100);
                });

                // 1 秒后开始执行下一个任务
                System.Threading.Tasks.Task.Delay(1000).ContinueWith(_ =>
                {
                    ExecuteNextTask();
                });
            }
        }

        private void Instance_OnReceiverProgressCallback(string filename, int progress)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                TransferMessageBoxHelper.Instance.RefreshProgress(IN_OR_OUT.OUT, progress);
            });

            // 下载进度开始的话就关闭计时
            if (TIMEOUT_SKIP)
            {
                StopTimer();
            }

            // 进度达到 100%，开始下一个任务
            if (progress == 100)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.RefreshProgress(IN_OR_OUT.OUT, 100);
                });

                // The next download starts on a thread-pool task after 10 ms, outside this
                // progress callback.
                System.Threading.Tasks.Task.Delay(10).ContinueWith(_ =>
                {
                    ExecuteNextTask();
                });
            }
        }

        /// <summary>
        /// A cancel from the library empties the queue and closes the dialog without calling back
        /// into the library, unlike CancelFileTransfer.
        /// </summary>
        private void SetOnFileTransferCancel(int type)
        {
            ClearAllTasks();
        }

        // 加入下载队列
        public void TransferStart(
            List<DragEvent> fileList,
            string packageName,
            string saveDir)
        {
            // Read before this batch is queued. With an empty queue and nothing running, this
            // batch opens the dialog; otherwise it joins the open dialog and waits for
            // ExecuteNextTask.
            bool isFirstDownloadTask = downLoadQueue.Count == 0 && !hasDownloadTask;// 下载队列是空的，没有进行中的任务，则此为首个任务

            // 逐个添加进 “下载队列”
            foreach (DragEvent file in fileList)
            {
                Log.D("----------- 入下载队列 ------------");
                Log.D("uri:{0}, name:{1}, format:{2}, type:{3}, packagename:{4}, savePath:{5} ,id: {6}", file.uri, file.name, file.format, file.type, packageName, saveDir, file.id);
                DownloadTask task = new DownloadTask(file.uri, file.name, file.format, file.type, packageName, saveDir, file.id);
                downLoadQueue.Enqueue(task);
            }

            // 如果是首个下载任务
            if (isFirstDownloadTask)
            {
                Log.D("无下载任务，立即开始");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Log.D("展示传输对话框 拖出");
                    TransferMessageBoxHelper.Instance.Show(IN_OR_OUT.OUT, fileList.Count);
                });
                ExecuteDownloadTask();
            }
            else
            {
                Log.D("已有下载任务，等待按序执行");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.AddNewTask(IN_OR_OUT.OUT, fileList.Count);
                });
            }
        }

        // 执行的任务虽然是下载，但是一个下载只包含 1 个文件
        // 如果复制文件在同一个目录下会重命名
        // readme(1).txt
        // readme(2).txt
        private bool ExecuteDownloadTask()
        {
            // Dequeues one task, works out a target path that does not clash, and asks the library
            // to download there. On an empty queue it returns false and changes nothing, leaving
            // the caller to end the run.
            Log.D("执行下载任务");

            if (downLoadQueue.Count == 0)
            {
                Log.D("执行下载任务 - 任务数为0, skip");
                return false;
            }

            hasDownloadTask = true;

            DownloadTask task = downLoadQueue.Dequeue();

            // 要保存的路径信息
            var localFileName = GetLocalFileName(task.name);
            // Plain concatenation, so saveDir must already end with a directory separator for the
            // file to land inside it.
            var fullFilename = task.saveDir + localFileName;
            Log.D("完整路径 {0}", fullFilename);

            // 考虑文件重命名
            try
            {
                // If this throws, the unrenamed saveDir + name path is still used for the download
                // but is not recorded for the final reveal.
                fullFilename = RenameFile(task.saveDir, localFileName);
                // 下载完成后尝试定位文件
                fullFileNames.Add(fullFilename);

                Log.D("重命名完整路径 {0}", fullFilename);
            }
            catch (Exception ex)
            {
                Log.E("renameFile fail {0}", ex.StackTrace);
            }

            // 调底层，后续会返回进度
            TccpLibHelper.Instance.DownloadFile(task.uri, task.name, task.format, 1, task.packageName, fullFilename, task.id);


            // 是否开下载计时器
            if (TIMEOUT_SKIP)
            {
                StartTimer();
            }

            return true;
        }

        // 只保留文件名部分，保存到所选目录中
        private static string GetLocalFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Everything up to the last separator is removed. "docs/sub/readme.txt" gives
            // "readme.txt" and "C:a.txt" gives "a.txt". A name without separators gives index -1
            // and is returned whole.
            int index = name.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar });
            return name.Substring(index + 1);
        }

        // copy（1）
        private string RenameFile(string saveDir, string originFileName)
        {
            // 原文件绝对路径
            var originFilePath = saveDir + originFileName;
            // Example: with saveDir "D:\Out\" and readme.txt already present, it tries
            // readme(1).txt, then readme(2).txt, and returns the first that does not exist. A name
            // without an extension gets the suffix at its end, as in "notes(1)". Only files
            // already on disk are checked.
            if (System.IO.File.Exists(originFilePath))
            {
                // 提取文件扩展名
                var originFileExtension = Path.GetExtension(originFileName);
                var baseFileName = originFileName.Substring(0, originFileName.Length - originFileExtension.Length);

                // 生成新的文件名，依次加（1）（2）直到不重名
                int index = 1;
                string newFilePath;
                do
                {
                    newFilePath = saveDir + baseFileName + "(" + index + ")" + originFileExtension;
                    index++;
                }
                while (System.IO.File.Exists(newFilePath));

                return newFilePath;
            }

            // 如果文件路径不存在，直接返回该路径
            return originFilePath;
        }

        private void ExecuteNextTask()
        {
            // On false the queue is empty, but hasDownloadTask stays true until the UI block below
            // clears it.
            if (ExecuteDownloadTask())
            {
                Log.D("执行下一个下载任务");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TransferMessageBoxHelper.Instance.NewRound(IN_OR_OUT.OUT);
                });
            }
            else
            {
                Log.D("已经没有下载任务");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // TransferStart runs on this thread too: a batch it queued while this waited
                    // was added to the open dialog, and goes on instead of being dismissed.
                    if (downLoadQueue.Count == 0)
                    {
                        TransferMessageBoxHelper.Instance.Dismiss(IN_OR_OUT.OUT);
                        hasDownloadTask = false;// 所有下载任务都下载完成
                    }
                });
                // Still true only when a batch was queued during the UI call above. That batch is
                // started by recursing, and the reveal waits until it ends.
                if (hasDownloadTask)
                {
                    ExecuteNextTask();
                    return;
                }

                // Paths recorded since the last reveal, including downloads that did not complete,
                // are grouped by folder. Each folder is opened once with its files selected:
                // D:\Out\a.txt, D:\Out\b.txt and E:\x\c.txt give two calls.
                if (fullFileNames.Count > 0)
                {
                    // 定位多个文件：收纳按路径分组
                    var grouped = fullFileNames
                        .GroupBy(file => Path.GetDirectoryName(file))
                        .ToDictionary(group => group.Key, group => group.ToList());

                    // 按分组处理
                    foreach (var group in grouped)
                    {
                        string directory = group.Key;
                        // GetDirectoryName returns the folder without a trailing separator, so one
                        // is appended before the call.
                        if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            directory += Path.DirectorySeparatorChar;
                        }

                        var filesInDirectory = group.Value.ToArray();

                        NativeMethods.OpenFolderAndSelectFiles(directory, filesInDirectory);
                    }

                    fullFileNames.Clear();
                }

            }
        }

        /// <summary>
        /// Empties the queue and forces the idle state without telling the library. fullFileNames
        /// is left for the next reveal.
        /// </summary>
        public void ClearAllTasks()
        {
            Log.D("清除所有下载任务");
            hasDownloadTask = false;
            downLoadQueue.Clear();

            Application.Current.Dispatcher.Invoke(() =>
            {
                TransferMessageBoxHelper.Instance.Dismiss(IN_OR_OUT.OUT);
            });
        }

        private void ThreadMethod(object state)
        {
            // Acts once, when the count reaches 0 on the sixth tick after StartTimer, and
            // simulates a finished download so the queue moves on. The count then goes negative
            // until StopTimer resets it.
            if (CountDownCount == 0)
            {
                Log.D("等待下载进度超时,跳过开始下一个任务");

                // 下载完成
                Instance_OnReceiverProgressCallback("", 100);
            }

            CountDownCount--;
        }

        // 下载开始后才计时
        private void StartTimer()
        {
            Log.D("下载进度倒计时开始");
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
            Log.D("FileTransferOutHelper CancelFileTransfer");

            ClearAllTasks();

            TccpLibHelper.Instance.CancelFileTransfer();

            // 取消时关闭传输进度窗口
            foreach (Window item in Application.Current.Windows)
            {
                if (item is FileTransferProgressWindow)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        item.Close();
                    });
                    break;
                }
            }
        }
    }
}
