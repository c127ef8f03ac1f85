/*
 * Contract for file-transfer event handling: a start with the request info, progress per file
 * name, per-path success, a finish signal and a settable close callback.
 */
using System;
using BaseSdkInterface;

namespace SL.FilesTransfer
{
    interface IFileTransfer
    {
        Action OnClose { get; set; }

        void FileTransferBegin(FileTransferRequestInfo fileInfo);

        void ReceiveSingleSuccess(string path);

        void OnProgress(string fileName, int progress);

        void OnTransferFinish();
    }
}
