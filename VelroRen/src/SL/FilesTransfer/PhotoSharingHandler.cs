/*
 * Handles photo-sharing requests by downloading the first file of a request into the TEMP photo
 * folder and driving one PhotoSharingWindow. FileTransferBegin opens or reuses the window and
 * starts the download. OnProgress and ReceiveSingleSuccess, called by the dispatcher, act only for
 * the file that download targets. Closing the window invokes OnClose, which the dispatcher uses to
 * drop this handler.
 */
using System;
using System.IO;
using VelroRen.Module;
using VelroRen.Module.FilesTransfer;
using TransferMessageBox = VelroRen.Module.FilesTransfer.TransferMessageBox;

namespace SL.FilesTransfer
{
    public class PhotoSharingHandler : IFileTransfer
    {
        public PhotoSharingWindow sharingWindow;


        private string currentFileKey;
        private string tranSuccessFileName;

        /// <summary>
        /// Must match the photo folder the dispatcher creates at Init.
        /// </summary>
        string FilePath = Environment.GetEnvironmentVariable("TEMP") + @"\PhotoSharingFileTemp.Juv\";


        public Action OnClose
        {
            get;
            set;
        }

        public void FileTransferBegin(FileTransferRequestInfo fileInfo)
        {
            // Only contents[0] is used; the dispatcher has already rejected empty lists.
            string targetFileName = FilePath + fileInfo.contents[0].name;
            // A name that leads out of the folder ends the request with no window and no download.
            // For example, "..\a.png" resolves to the TEMP folder itself and fails the prefix
            // test.
            if (!IsInsideFolder(targetFileName))
            {
                return;
            }
            shareImageTempFileName = targetFileName;

            // The full target path is the key, so progress must be reported under that same path
            // to reach the window.
            currentFileKey = shareImageTempFileName;
            TransferMessageBox.UserCenter.msgBox?.Close();
            TransferMessageBox.CopySuccessMB.msgBox?.Close();
            // A later request reuses the open window and brings it to the front instead of opening
            // another.
            if (sharingWindow == null)
            {
                sharingWindow = new PhotoSharingWindow();

                sharingWindow.Closed += (s, e) =>
                {
                    OnClose?.Invoke();
                };
                sharingWindow.Show();
            }
            else
            {
                sharingWindow.Activate();
            }
            sharingWindow.UpdateImage(fileInfo);

            TccpLibHelper.Instance.DownloadFile(fileInfo.contents[0].uri, fileInfo.contents[0].name, fileInfo.contents[0].format, fileInfo.type, fileInfo.packageName, shareImageTempFileName, fileInfo.contents[0].id);
        }

        public void OnProgress(string fileName, int progress)
        {
            if (currentFileKey != fileName) { return; }

            if (sharingWindow == null) { return; }
            sharingWindow.OnProgress(fileName, progress);
            if (progress == 100)
            {
                // Remembered so ReceiveSingleSuccess knows which completed file to show.
                tranSuccessFileName = fileName;
            }
        }



        public void OnTransferFinish()
        {
        }

        string shareImageTempFileName;

        private bool IsInsideFolder(string path)
        {
            try
            {
                string baseFull = Path.GetFullPath(FilePath);
                string full = Path.GetFullPath(path);
                // The length test rejects the folder itself, e.g. an empty name, which GetFullPath
                // leaves equal to the base.
                return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        void ClearImages()
        {
            try
            {
                if (File.Exists(shareImageTempFileName))
                {
                    File.Delete(shareImageTempFileName);
                }
            }
            catch { }
        }

        /// <summary>
        /// 单个接受成功调用
        /// </summary>
        /// <param name="path"></param>
        public void ReceiveSingleSuccess(string path){
            // File.Exists returns false while tranSuccessFileName is still null, so nothing
            // happens before OnProgress has seen 100 percent.
            if (File.Exists(tranSuccessFileName))
            {
                sharingWindow?.FileTranSuccess(tranSuccessFileName);
            }
        }
    }

}
