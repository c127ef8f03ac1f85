/*
 * Stores each file of a transfer request under one folder in the TEMP directory, emptying that
 * folder first. FileTransferBegin runs its work as a task on the caller's synchronization context.
 * On the first call only, it links the handler's close event to OnClose. It then clears the
 * handler's list and calls NativeMethods.DeleteFilePath on the folder. For each item whose
 * resolved path stays inside the folder, it registers the item with the handler and starts the
 * download under the returned key. OnProgress passes progress reports to that same handler by file
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SL.Views;
using SL.FilesTransfer;
using System.Threading.Tasks;
using ObreRen.Utils;

namespace VelroRen.Module.FilesTransfer
{
    class SeptumFileCopy : IFileTransfer
    {
        public Action OnClose { get; set; }

        /// <summary>
        /// Counts queued items over the life of the instance, across every request; only logged.
        /// </summary>
        private int i = 0;

        /// <summary>
        /// If TEMP is unset this is null, which concatenates as an empty string, so the folder
        /// becomes "\CopyFileTemp.Juv\" on the current drive.
        /// </summary>
        string BasePath = Environment.GetEnvironmentVariable("TEMP");

        /// <summary>
        /// Used as a folder name, not a file, when building the storage path.
        /// </summary>
        string fileName = "CopyFileTemp.Juv";

        List<string> FileNames = new List<string>();
        FileTransferHandler fileTransferHandler = new FileTransferHandler(true);

        /// <summary>
        /// Static, so every instance of this class takes turns on the same lock.
        /// </summary>
        private static object FileCopyLock = new object();

        private bool closeHandlerAdded;

        public void FileTransferBegin(FileTransferRequestInfo fileInfo)
        {
            // FromCurrentSynchronizationContext throws InvalidOperationException when the calling
            // thread has no synchronization context, so callers must be on such a thread.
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
                // The trailing separator keeps the prefix test in IsInsideFolder from accepting a
                // sibling folder whose name only begins with the same text.
                string currStorageFolder = BasePath + "\\" + fileName + "\\";
                // The list is emptied and the folder removed before queueing, so entries and files
                // from an earlier request are not kept.
                fileTransferHandler.clearList();
                NativeMethods.DeleteFilePath(currStorageFolder);

                foreach (FileRequestInfo item in fileInfo.contents)
                {
                    try
                    {
                        lock (FileCopyLock)
                        {
                            Log.D("{0}{1}{2}", item.uri, item.name, item.format);
                            string targetPath = currStorageFolder + item.name;
                            if (!IsInsideFolder(currStorageFolder, targetPath))
                            {
                                Log.E("DownloadFile skipped, path outside storage folder: " + item.name);
                                // Leaves the lock and moves to the next item; such a skipped item
                                // is not counted in i.
                                continue;
                            }
                            // The key returned here, not the raw name, is what DownloadFile
                            // receives to identify this entry.
                            var fileKey = fileTransferHandler.AddFileQueue(
                                new FileTransferModel() { FilePath = currStorageFolder, FileSize = item.fileSize, DisplayName = item.name, FileKey = targetPath});
                            i++;

                            Log.D(String.Format("{0}----{1}----", i, fileKey));
                            TccpLibHelper.Instance.DownloadFile(item.uri, item.name, item.format, fileInfo.type, fileInfo.packageName, fileKey, item.id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged with its stack trace only, and the loop
                        // goes on with the next item.
                        Log.E("DownloadFile出错:" + ex.StackTrace);
                    }
                }
            },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void OnProgress(string fileName, int progress)
        {
            Log.D("{0} {1}", fileName, progress);
            if (fileTransferHandler == null)
            {
                return;
            }
            fileTransferHandler.OnProgress(fileName, progress);
        }

        public void OnTransferFinish()
        {
        }

        public void ReceiveSingleSuccess(string path)
        {
        }

        /// <summary>
        /// GetFullPath resolves ".." segments before the case-insensitive prefix test. For example,
        /// the name "..\a.txt" resolves to TEMP\a.txt, which lacks the "CopyFileTemp.Juv\" prefix,
        /// so the item is skipped.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder);
            string full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
