using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using ObreRen.Utils;
using VelroRen;
using VelroRen.Module.FilesTransfer.TransferMessageBox;

namespace SL.Views
{
    /// <summary>
    /// One file of a transfer from the phone, keyed by its target path.
    /// </summary>
    public class FileTransferModel
    {
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public string DisplayName { get; set; }
        public string FileKey { get; set; }
        public int Progress { get; set; }
    }

    /// <summary>
    /// Follows the files of one transfer from the phone (into "PC Connection", or into the copy
    /// folder for a copy): shows the progress window while files arrive, and when all are done
    /// closes it, shows the summary box and, for a copy, puts the files on the clipboard.
    /// </summary>
    public class FileTransferHandler
    {
        private readonly bool isCopy;
        private readonly List<FileTransferModel> fileList = new List<FileTransferModel>();
        private FileTransferProgressWindow progressWindow;

        public event Action OnClose;

        public FileTransferHandler(bool isCopy)
        {
            this.isCopy = isCopy;
        }

        public void clearList()
        {
            lock (fileList)
            {
                fileList.Clear();
            }
        }

        public string AddFileQueue(FileTransferModel model)
        {
            lock (fileList)
            {
                fileList.Add(model);
            }
            OnUiThread(() =>
            {
                if (progressWindow == null)
                {
                    progressWindow = new FileTransferProgressWindow();
                    progressWindow.Closed += (s, e) => progressWindow = null;
                    progressWindow.Show();
                }
                progressWindow.SetProgress(model.DisplayName, 0);
            });
            return model.FileKey;
        }

        /// <summary>
        /// The SDK reports progress under the key given to DownloadFile or under the file name.
        /// </summary>
        public void OnProgress(string fileName, int progress)
        {
            FileTransferModel model;
            bool allDone;
            lock (fileList)
            {
                model = fileList.FirstOrDefault(m => m.FileKey == fileName || m.DisplayName == fileName
                    || m.DisplayName == Path.GetFileName(fileName ?? ""));
                if (model == null)
                {
                    return;
                }
                model.Progress = progress;
                allDone = fileList.All(m => m.Progress >= 100);
            }
            OnUiThread(() => progressWindow?.SetProgress(model.DisplayName, progress));
            if (allDone)
            {
                OnTransferFinish();
            }
        }

        public void OnTransferFinish()
        {
            List<string> files;
            lock (fileList)
            {
                files = fileList.Where(m => m.Progress >= 100).Select(m => m.FileKey).ToList();
                fileList.Clear();
            }
            if (files.Count == 0)
            {
                return;
            }
            Log.D("FileTransferHandler finish, isCopy:{0} files:{1}", isCopy, files.Count);
            OnUiThread(() =>
            {
                progressWindow?.Close();
                if (isCopy)
                {
                    StringCollection paths = new StringCollection();
                    paths.AddRange(files.ToArray());
                    Clipboard.SetFileDropList(paths);
                }
            });
            UserCenter.ShowBox(isCopy, App.UserName, files.Count);
            OnClose?.Invoke();
        }

        private static void OnUiThread(Action action)
        {
            Application.Current?.Dispatcher.Invoke(action);
        }
    }
}
