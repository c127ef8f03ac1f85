/*
 * Downloads each file of a transfer request into a "PC Connection" folder on the user's desktop.
 * FileTransferBegin runs its work as a task on the caller's synchronization context. On the first
 * call only, it links the handler's close event to OnClose, then clears the handler's list and
 * logs the item count. Each item that resolves inside the folder is registered with the handler,
 * and its download is started under the returned key. Unlike the TEMP copy path, the folder is not
 * deleted first, and OnTransferFinish is forwarded to the handler as well as OnProgress.
 */
using System;
using System.IO;
using System.Threading;
using SL.Views;
using SL.FilesTransfer;
using System.Threading.Tasks;
using ObreRen.Utils;

namespace VelroRen.Module.FilesTransfer
{
    class SeptumFileTransfer : IFileTransfer
    {
        public Action OnClose { get; set; }

        /// <summary>
        /// The desktop of the current user; the storage folder is built beneath it on every
        /// request.
        /// </summary>
        string BasePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        string fileName = "PC Connection";

        FileTransferHandler fileTransferHandler = new FileTransferHandler(false);

        /// <summary>
        /// Static, so all instances of this class serialize queueing and download start on one
        /// lock.
        /// </summary>
        private static object FileTransferLock = new object();

        private bool closeHandlerAdded;
        
        public void FileTransferBegin(FileTransferRequestInfo fileInfo)
        {
            // FromCurrentSynchronizationContext throws InvalidOperationException when the caller's
            // thread has no synchronization context.
            Task.Factory.StartNew(() =>
            {
                // The close handler is added once, on the first transfer.
                if (!closeHandlerAdded)
                {
                    closeHandlerAdded = true;
                    fileTransferHandler.OnClose += () =>
                    {
                        OnClose?.Invoke();
                    };
                }
                // Only the handler list is reset here; files already in the folder stay in place.
                fileTransferHandler.clearList();
                Log.D(string.Format("当前文件数量 {0}", fileInfo.contents.Count));
                // The trailing separator makes the prefix check in IsInsideFolder reject a sibling
                // folder such as "PC ConnectionX".
                string currStorageFolder = BasePath + "\\" + fileName + "\\";
                foreach (FileRequestInfo item in fileInfo.contents)
                {
                    try
                    {
                        lock (FileTransferLock)
                        {
                            Log.D("{0}{1}{2}", item.uri, item.name, item.format);
                            string targetPath = currStorageFolder + item.name;
                            if (!IsInsideFolder(currStorageFolder, targetPath))
                            {
                                Log.E("DownloadFile skipped, path outside storage folder: " + item.name);
                                // Exits the lock and continues with the next item, with nothing
                                // queued for this one.
                                continue;
                            }
                            // The returned key is passed on to DownloadFile, so the handler and
                            // the download refer to the entry by the same value.
                            var fileKey = fileTransferHandler.AddFileQueue(
                                new FileTransferModel() { FilePath = currStorageFolder, FileSize = item.fileSize, DisplayName = item.name, FileKey = targetPath});
                            TccpLibHelper.Instance
                                .DownloadFile(item.uri, item.name, item.format, fileInfo.type, fileInfo.packageName, fileKey, item.id);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // Both message and stack trace are logged, and the loop carries on with
                        // the remaining items.
                        Log.E("DownloadFile出错:" + ex.Message);
                        Log.E("DownloadFile出错:" + ex.StackTrace);
                    }
                }
            },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());

        }


        public void OnProgress(string fileName,int progress)
        {
            Log.D("{0} {1}", fileName, progress);
            if(fileTransferHandler == null)
            {
                return;
            }
            fileTransferHandler.OnProgress(fileName, progress);
        }

        public void OnTransferFinish()
        {
            if (fileTransferHandler == null)
            {
                return;
            }
            // Completion reported by the download layer reaches the handler only through this
            // call.
            fileTransferHandler.OnTransferFinish();
        }
        public void ReceiveSingleSuccess(string path)
        {
        }

        /// <summary>
        /// The full paths are compared case-insensitively, after GetFullPath has resolved any ".."
        /// segments. For example, "..\..\x" resolves outside the folder and returns false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder);
            string full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
