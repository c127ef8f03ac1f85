/*
 * Routes incoming file-transfer callbacks from TccpLibCallbackHelper to one of three handlers that
 * are created on demand and chosen by the request type. Types 2 and 6 go to PhotoSharingHandler, 3
 * and 4 to SeptumFileTransfer, and 5 to SeptumFileCopy. Type 1 is left to subscribers of the
 * dispatcher's own progress and finish events. Init must run before any transfer, because it wires
 * the callbacks and prepares the working folders. A request enters through
 * OnFileInfoSyncRequestEvent, which picks and caches a handler and records the type in the static
 * TypeId. Later progress, single-success and finish callbacks reach that cached handler, and each
 * handler's OnClose clears its field.
 */
namespace SL.FilesTransfer
{
    using global::SL.FilesTransfer;
    using global::ObreRen.Constant;
    using global::VelroRen.Module;
    using global::VelroRen.Module.FilesTransfer;
    using global::VelroRen.Module.TCCP.Models.Local;
    using global::VelroRen.Properties;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ObreRen.Utils;

    class FileTransferDispatcher
    {
        /// <summary>
        /// Single shared instance; the private constructor keeps others from being made.
        /// </summary>
        public static FileTransferDispatcher Instance { get; private set; } = new FileTransferDispatcher();
        public delegate void OnDragEventCallbackEvent(DragEventModel model, string packageName, string fileInfoJson);
        public event OnDragEventCallbackEvent OnDragEventCallback;

        public delegate void OnReceiverProgressCallbackEvent(string name, int progress);
        public event OnReceiverProgressCallbackEvent OnReceiverProgressCallback;

        public delegate void OnSetOnReceiveFileFinishCallbackEvent();
        public event OnSetOnReceiveFileFinishCallbackEvent OnSetOnReceiveFileFinishCallback;

        /// <summary>
        /// Names of files whose last reported progress was below 100. It stays null until the first
        /// progress callback creates it.
        /// </summary>
        public List<string> FileClearQueue = null;


        private string TranFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\PC Connection\\";
		private string CopyFilePath = Environment.GetEnvironmentVariable("TEMP") + @"\CopyFileTemp.Juv\";
		/// <summary>
		/// The photo-sharing path must match FilePath in PhotoSharingHandler and
		/// PhotoSharingWindow, which each build the same string on their own.
		/// </summary>
		private string PhotoSharingFilePath = Environment.GetEnvironmentVariable("TEMP") + @"\PhotoSharingFileTemp.Juv\";

		
		private IFileTransfer imageShareHandler;
		private IFileTransfer SeptumFileTransferHandler;
		private IFileTransfer SeptumFileCopyHandler;

		private FileTransferDispatcher() { }

		/// <summary>
		/// Type of the most recent request seen by GetReceiveHandler. OnReceiveFileFinish and the
		/// PhotoSharingWindow constructor read it, so it must be set before a sharing window is
		/// created.
		/// </summary>
		public static int TypeId = 0;

		public string OutDeleteFile = "";

        public void Init()
        {
			// Each call adds these handlers again, so calling Init twice would deliver every
			// callback twice.
			TccpLibCallbackHelper.Instance.OnDragEventCallback += OnFileInfoSyncRequestEvent;
			TccpLibCallbackHelper.Instance.OnReceiverProgressCallback += OnReceiveProgress;
			TccpLibCallbackHelper.Instance.OnSetOnReceiveFileFinishCallback += OnReceiveFileFinish;
			TccpLibCallbackHelper.Instance.OnReceiveSingleSuccessCallback += ReceiveSingleSuccess;

			// The two TEMP folders are passed to DeleteFilePath first, and InitFilePath then
			// creates whichever of the three folders is missing.
			NativeMethods.DeleteFilePath(PhotoSharingFilePath);
			NativeMethods.DeleteFilePath(CopyFilePath);
			InitFilePath();
        }


        private void ReceiveSingleSuccess(string path , int type){
            // Types 2 and 6 share the photo-sharing handler; no other type is forwarded a
            // single-file notice.
            if (type == 2||type == 6)
            {
				imageShareHandler?.ReceiveSingleSuccess(path);
			}
        }

		private void InitFilePath()
		{
			// Only IOException is swallowed; any other exception from directory creation reaches
			// the caller.
			try
            {
				if (!Directory.Exists(TranFilePath))
				{
					Directory.CreateDirectory(TranFilePath);
				}
				if (!Directory.Exists(CopyFilePath))
				{
					Directory.CreateDirectory(CopyFilePath);
				}
				if (!Directory.Exists(PhotoSharingFilePath))
				{
					Directory.CreateDirectory(PhotoSharingFilePath);
				}
			}
			catch (IOException e) { }
		}

		// 接受文件完成
		private void OnReceiveFileFinish()
		{
			// The finish callback carries no type, so every live handler is told.
			imageShareHandler?.OnTransferFinish();
			SeptumFileTransferHandler?.OnTransferFinish();
			SeptumFileCopyHandler?.OnTransferFinish();

			// The dispatcher's own finish event fires only when the last recorded type is 1.
			if (TypeId == 1)
            {
				OnSetOnReceiveFileFinishCallback?.Invoke();
			}
			Log.D("文件接收完成!");
		}

		// 接受文件进度
		private void OnReceiveProgress(string fileName, int progress , int type)
		{
			if (FileClearQueue == null)
			{
				FileClearQueue = new List<string>();
			}
			// For example, "a.png" at 40 is added once, later 40s are skipped by the Contains
			// check, and 100 removes it.
			if (progress == 100)
			{
				if (FileClearQueue.Contains(fileName)) { FileClearQueue.Remove(fileName); }
				Log.D("——————{0}", fileName);
			}
			else
			{
				if (!FileClearQueue.Contains(fileName)) { FileClearQueue.Add(fileName); }
			}
			
			Log.D($"接收进度:{fileName} {progress}", ConsoleColor.Magenta);

			// Type 1 progress goes to outside subscribers. The checks below forward other types to
			// the matching handler, and a handler that is null gets nothing.
			if (type == 1)
            {
				OnReceiverProgressCallback?.Invoke(fileName, progress);
			}

			if (type == 2 || type == 6)
			{
				imageShareHandler?.OnProgress(fileName, progress);
			}

			if (type == 3 || type == 4)
			{
				SeptumFileTransferHandler?.OnProgress(fileName, progress);
			}

			if(type == 5)
            {
				SeptumFileCopyHandler?.OnProgress(fileName, progress);
			}

		}
		/// <summary>
		/// 1.普通隔空传输 (通知主窗口操作)
		/// 2.图片分享
		/// </summary>
		/// <param name="fileInfoJson"></param>
		/// <param name="packageName"></param>
		private void OnFileInfoSyncRequestEvent(string fileInfoJson, string packageName)
		{
			var model = SharedClass.Json.ToObject<FileTransferRequestInfo>(fileInfoJson);
			// Type 1 returns before the null check. A null model gets past this line because
			// model?.type is then null, not 1.
			if (model?.type == 1)
			{   //不做全局文件夹修改  主窗体处理
				return;
			}
			// Folders are checked again for each request, so ones removed after Init are
			// recreated.
			InitFilePath();
			if (model == null)
			{
				Log.E("[FileInfoSyncRequest] is null:" + fileInfoJson);
				return;
			}
			// Handlers index contents[0], so an empty or missing list stops here.
			if (model.contents == null || model.contents.Count < 1)
			{
				Log.E("[FileInfoSyncRequest] contents无数据!:" + fileInfoJson);
				return;
			}
			// Unknown types yield null and are logged below.
			var handler = this.GetReceiveHandler(model.type);
			if (handler != null)
			{
				handler.FileTransferBegin(model);
				return;
			}
			Log.E("[FileInfoSyncRequest] type参数错误或已被处理:" + fileInfoJson);
		}


		private IFileTransfer GetReceiveHandler(int _type)
		{
			Log.D("隔空传输类型  {0}", _type);
			// TypeId is written before the type is checked, so even an unknown type replaces it.
			TypeId = _type;
			if (_type == 1)
			{
				return null;
			}
			else if (_type == 2 || _type == 6)
			{
				// The handler is created once and reused. Its OnClose resets this field, so after
				// its window closes the next request builds a new handler.
				if (imageShareHandler == null)
				{
					imageShareHandler = new PhotoSharingHandler();
					imageShareHandler.OnClose = () =>
					{
						imageShareHandler = null;
						Log.D("BBB", ConsoleColor.DarkBlue);
					};
				}
				return imageShareHandler;
			}
			else if (_type == 3 || _type == 4)
			{
				if (SeptumFileTransferHandler == null)
				{
					SeptumFileTransferHandler = new SeptumFileTransfer();
					SeptumFileTransferHandler.OnClose = () =>
					{
						SeptumFileTransferHandler = null;
						Log.D("CCC");
					};
				}
				return SeptumFileTransferHandler;
			}
			else if (_type == 5)
			{
				if (SeptumFileCopyHandler == null)
				{
					SeptumFileCopyHandler = new SeptumFileCopy();
					SeptumFileCopyHandler.OnClose = () =>
					{
						SeptumFileCopyHandler = null;
						Log.D("DDD", ConsoleColor.DarkBlue);
					};
				}
				return SeptumFileCopyHandler;
			}
			return null;
		}
    }
}
