/*
 * Lazily created singleton that connects TccpLibCallbackHelper events to UI, IPC and file-transfer
 * actions. A successful connect requests the storage size and notifies the local socket. A video
 * preview records the stream's port in a window slot and opens a phone window, and an audio
 * callback opens the audio window. Message notifications become Windows toasts. On tear down it
 * sends the disconnect message, clears transfers, deletes queued files on a foreground thread and
 * kills the process two seconds later. All subscriptions are made in the private constructor, so
 * Instance must be touched before callbacks fire for them to be handled.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ObreRen.CsharpInterop;
using ObreRen.Constant.UI;
using Velvirex.Helper.Notification;
using VelroRen;
using VelroRen.Module;
using VelroRen.Module.ShortcutKeyNotifications;
using VelroRen.Module.IPC;
using VelroRen.Module.TCCP.FileTransfer;
using VelroRen.Views;
using ObreRen.Constant;
using Windows.Data.Xml.Dom;
using SL.FilesTransfer;
using Windows.UI.Notifications;
using GalaSoft.MvvmLight.Messaging;

namespace ObreRen.Utils
{
    class PhoneWindowUtils
    {
        private int mVideoAudioState;

        private static readonly object obj = new object();
        private static PhoneWindowUtils instance = null;
        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists. The
        /// inner check stops two threads that both saw null from each building an instance and
        /// subscribing twice.
        /// </summary>
        public static PhoneWindowUtils Instance
        {
            get {
                if (instance == null)
                {
                    lock (obj)
                    {
                        if (instance == null)
                        {
                            instance = new PhoneWindowUtils();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// While this is true, storage size results from the library are dropped instead of being
        /// forwarded over the local socket.
        /// </summary>
        public bool IsGetStorageSize;

        public bool PhoneWindowIsLoadedAndVisible;

        public void Init()
        {
            mVideoAudioState = 0;
        }

        /// <summary>
        /// Every handler is attached here. The constructor is private and runs only through
        /// Instance, so each handler is attached once.
        /// </summary>
        private PhoneWindowUtils()
        {
            TccpLibCallbackHelper.Instance.OnVideoPreviewCallback  += OnVideoPreviewCallback;
            TccpLibCallbackHelper.Instance.OnAudioPlayCallback += OnAudioPlayCallback;
            TccpLibCallbackHelper.Instance.OnTccpConnectSuccessCallback += () =>
            {
                Log.DTccp("tccp connect success!!!");
                Log.DTag("Performance", "tccp connect success!!!");
                // Storage is requested right after connecting; the reply comes back through
                // OnGetStorageSizeCallback below.
                TccpLibHelper.Instance.RequestStorageSize();
                LocalSocketClientHelper.Instance.SendIsCasting(false);
                SL.CastClipboard.Instance.Run();
            };
            TccpLibCallbackHelper.Instance.OnTccpConnectFailCallback += () =>
            {
                Log.DTccp("tccp connect fail!!!");
            };
            TccpLibCallbackHelper.Instance.OnTearDownCallback += () =>
            {
                Log.DTccp("tear down");

                // Cleanup runs on a pool thread so the callback returns at once. The continuation
                // then waits two seconds before ending the process.
                Task.Run(() =>
                {
                    Messenger.Default.Send(PhoneWindowConstant.P2P_STATE.DISCONNECT, "p2p_state_change");
                    LocalSocketClientHelper.Instance.SendDisconnect();
                    FileTransferInHelper.Instance.ClearAllTasks();
                    FileTransferOutHelper.Instance.ClearAllTasks();
                    VelroRen.Module.ShortcutKeyNotifications.ShortcutKeyLists.Instance.SaveKey();

                    // This is a foreground thread, but the later Kill ends the process whether or
                    // not the deletion has finished.
                    var t = new Thread(DeleteFileCommand) { IsBackground = false };
                    t.Start();
                }).ContinueWith(t =>
                {
                    // ContinueWith without options runs when the first task faults as well as when
                    // it succeeds. So the process is still killed if one of the cleanup helpers
                    // throws.
                    Task.Delay(TimeSpan.FromSeconds(2)).Wait();
                    // Invoke blocks this pool thread until the UI dispatcher runs Kill, so the
                    // kill waits for the dispatcher to be free.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Log.D("Kill cast process");
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    });
                });
            };
            TccpLibCallbackHelper.Instance.OnGetStorageSizeCallback += (long usedSize, long totalSize) =>
            {
                if (!IsGetStorageSize)
                {
                    Log.DTccp("OnGetStorageSizeCallback usedSize{0} totalSize{1}", usedSize, totalSize);
                    LocalSocketClientHelper.Instance.SendStorage(usedSize, totalSize);
                }
            };
            FileTransferDispatcher.Instance.Init();
            Log.D("FileTransferDispatcher Init");
            TccpLibCallbackHelper.Instance.OnMsgNotifyCallback += Instance_OnMsgNotifyCallbackNewStyle;
            TccpLibCallbackHelper.Instance.OnMsgNotifyCallback += Instance_OnMsgNotifyCallback;
            TccpLibCallbackHelper.Instance.OnTccpSyncBackupMsgCallback += OnTccpSyncBackupMsg;
            TccpLibCallbackHelper.Instance.OnSceneChangeCallback += (int id, int scene) =>
            {
                // Only the latest scene is kept, whatever id reports it.
                sceneRecorded = scene;
            };
        }

        /// <summary>
        /// Being volatile makes the write from the callback thread visible to readers on other
        /// threads without a lock.
        /// </summary>
        public volatile int sceneRecorded = 0;

        private void OnTccpSyncBackupMsg(string msg)
        {
            LocalSocketClientHelper.Instance.SendTccpSyncBackupMsg(msg);
        }

        private void Instance_OnMsgNotifyCallbackNewStyle(long id, string title, string message, long time)
        {
        }

        private void Instance_OnMsgNotifyCallback(long id,string title, string message, long time)
        {
            // When notifications are switched off, no toast is built at all.
            if (!NotificationUtils.GetNotificationSwitch())
            {
                return;
            }
            XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText04);
            string content = toastXml.GetXml();
            // The logo image element is inserted at a fixed offset of 47 characters into the
            // template text. This depends on the exact text that GetXml returns for ToastText04.
            string startXml = content.Substring(0, 47);
            string endXml = content.Substring(47);
            StringBuilder xmlSb = new StringBuilder();
            xmlSb.Append(startXml).Append("<image placement=\"appLogoOverride\" src=\"ms-appx:///Assets/logo_30.png\" />").Append(endXml);
            toastXml.LoadXml(xmlSb.ToString());
            // ToastText04 has three text elements; indexes 0, 1 and 2 receive the title, the
            // message and the localized NotificationTail string.
            XmlNodeList toastNodeList = toastXml.GetElementsByTagName("text");
            IXmlNode titleNode = toastNodeList[0];
            IXmlNode bodyNode = toastNodeList[1];
            IXmlNode footNode = toastNodeList[2];
            XmlText titleText = toastXml.CreateTextNode(title);
            XmlText bodyText = toastXml.CreateTextNode(message);
            XmlText footText = toastXml.CreateTextNode(App.CurrentApp.LanguageManager.GetLangString("NotificationTail"));
            titleNode.AppendChild(titleText);
            bodyNode.AppendChild(bodyText);
            footNode.AppendChild(footText);
            string xml = toastXml.GetXml();
            
            if (!NotificationUtils.GetNotificationSoundSwitch())
            {
                StringBuilder suilentXml = new StringBuilder();
                // The last 8 characters are exactly the closing </toast> tag. They are cut off, a
                // silent audio element is appended and the tag is closed again, so the toast shows
                // without sound.
                suilentXml.Append(xml.Substring(0,xml.Length-8)).Append("<audio silent='true'/>").Append("</toast>");
                toastXml.LoadXml(suilentXml.ToString());
            }

            Log.D("toastXml {0}", toastXml.GetXml());

            ToastNotification toast = new ToastNotification(toastXml);
            ToastNotificationManager.CreateToastNotifier("ObreRen").Show(toast);
        }

        /// <summary>
        /// Deletes each path in the dispatcher's clear queue. When a deletion throws, a delete
        /// command for that path is written to dele.bat in the app directory. WriteAllText
        /// overwrites the file, so after several failures only the last failed path remains in it.
        /// </summary>
        private void DeleteFileCommand(object obj)
        {
            if (FileTransferDispatcher.Instance.FileClearQueue != null)
            {
                foreach (string filePath in FileTransferDispatcher.Instance.FileClearQueue)
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "dele.bat", "@echo \n del /f /q \"" + filePath + "\"");
                    }
                    // This is logged for every queued path, whether or not the delete succeeded.
                    Log.D("DeleteFile--" + filePath);
                }
            }
        }

        private void OnAudioPlayCallback(short port)
        {
            Log.DTccp("OnAudioPlayCallback");
            Log.DTag("Performance", "OnAudioPlayCallback");
            App.PORT_AUDIO = port;
            // The value 15 is the selector that Notify_Video_Audio_Ready maps to the audio window.
            Notify_Video_Audio_Ready(15);
        }

        private void OnVideoPreviewCallback(short port, short eventPort, short width, short height, short type, short rotation, string extra, ObreRen.Constant.TccpLibConstant.NAVIGATION_STATUS currentNavMode)
        {
            Log.DTccp("OnVideoPreviewCallback ----------- port:{0} type: {1} width:{2} height:{3}", port, type, width, height);
            Log.DTag("Performance", "OnVideoPreviewCallback");
            TccpLibHelper.Instance.RequestStorageSize();
            // Type 1 takes MAIN_WINDOW; any other type takes the first free sub slot. Example:
            // with SUB_WINDOW_1 in use, a type 3 stream is recorded as SUB_WINDOW_2. If both sub
            // slots are taken, the port is not recorded, but the count is still sent and the
            // window is still shown.
            if (type == 1)
            {
                VelroRen.App.CurrentCastingPhoneWindows.Add(port, PhoneWindowConstant.PHONE_WINDOW_INDEX.MAIN_WINDOW);
            }
            else
            {
                if (!CheckCastingIndexAlreadExist(PhoneWindowConstant.PHONE_WINDOW_INDEX.SUB_WINDOW_1))
                {
                    VelroRen.App.CurrentCastingPhoneWindows.Add(port, PhoneWindowConstant.PHONE_WINDOW_INDEX.SUB_WINDOW_1);
                }
                else if (!CheckCastingIndexAlreadExist(PhoneWindowConstant.PHONE_WINDOW_INDEX.SUB_WINDOW_2))
                {
                    VelroRen.App.CurrentCastingPhoneWindows.Add(port, PhoneWindowConstant.PHONE_WINDOW_INDEX.SUB_WINDOW_2);
                }
            }
            // The count is sent after the slot is added, under the literal that matches
            // MESSAGE_TOKEN_PHONE_WINDOW_COUNT_CHANGED.
            Messenger.Default.Send(VelroRen.App.CurrentCastingPhoneWindows.Count, "phone_window_count_changed");
            // TP_WIDTH and TP_HEIGHT hold the size of the most recent stream, while the
            // dictionaries keep the size for each port.
            App.TP_WIDTH = width;
            App.TP_HEIGHT = height;
            App.TP_WIDTH_DICT[port] = width;
            App.TP_HEIGHT_DICT[port] = height;
            App.SHOW_NAV_BOTTOM = currentNavMode == ObreRen.Constant.TccpLibConstant.NAVIGATION_STATUS.SHOW;
            // Rotation is cast straight to the enum, so a value with no named member still passes
            // through unchanged.
            App.SCREEN_ORIENTATION = (ObreRen.Constant.TccpLibConstant.SCREEN_ORIENTATION)rotation;
            Notify_Video_Audio_Ready(240, port, type);
        }

        /// <summary>
        /// The ready argument picks the window: 240 opens the video window with the given port and
        /// type, 15 opens the audio window, and any other value does nothing.
        /// </summary>
        private void Notify_Video_Audio_Ready(int ready, short port = -1, int type = 0)
        {
            if (ready == 240)
            {
                PhoneWindow2.ShowWindow(App.SHOW_NAV_BOTTOM, App.SCREEN_ORIENTATION, port, type);
            }
            if (ready == 15)
            {
                AudioPhoneWindow.ShowWindow();
            }
        }

        /// <summary>
        /// This is a linear scan over the recorded slots that returns true on the first slot equal
        /// to index.
        /// </summary>
        private bool CheckCastingIndexAlreadExist(PhoneWindowConstant.PHONE_WINDOW_INDEX index)
        {
            foreach(var item in App.CurrentCastingPhoneWindows)
            {
                if (item.Value.Equals(index))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Connects to App.P2P_REMOTE_IP on the given port. Success, failure or tear down arrives
        /// later through the callbacks subscribed in the constructor.
        /// </summary>
        public void TccpLibConnect(int sdkPort)
        {
            Log.DTccp("TccpLibConnect {0}", sdkPort);
            Log.DTag("Performance", "TccpLibConnect {0}", sdkPort);
            mVideoAudioState = 0;
            TccpLibHelper.Instance.Connect(App.P2P_REMOTE_IP, sdkPort);
        }

        public void OpenMainScreen() 
        {
            Log.DTccp("OpenMainScreen");
            Log.DTag("Performance", "OpenMainScreen");
            mVideoAudioState = 0;
            TccpLibHelper.Instance.OpenMainScreen();
        }

        
    }
}
