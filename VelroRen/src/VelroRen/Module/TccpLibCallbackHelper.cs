/*
 * Wraps the native TccpLib so the rest of the program can handle its notifications as ordinary C#
 * events. The first read of Instance runs the private constructor, which fetches the library
 * object and then registers one private handler per native notification. Each handler logs what
 * arrived and raises the matching public event, doing nothing when there are no subscribers. A few
 * handlers also turn raw integer codes into TccpLibConstant enums or booleans, drop parameters,
 * merge two notifications into one event, or store a value in a static field instead of raising an
 * event.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using ObreRen.Constant;
using ObreRen.CsharpInterop;
using ObreRen.Constant.Service;
using ObreRen.Constant.UI;
using ObreRen.Model.WirelessProjection.QRProtocol;
using ObreRen.Utils;


namespace VelroRen.Module
{
    partial class TccpLibCallbackHelper
    {
        /// <summary>
        /// Holds the one shared helper; it stays null until Instance is first read, and creating it
        /// is what registers every native callback.
        /// </summary>
        private static TccpLibCallbackHelper _instance = null;
        /// <summary>
        /// Library object from TccpLibHelper, set first in the constructor because each Set method
        /// below registers its handler on it.
        /// </summary>
        private TccpLib _tccpLib;
        /// <summary>
        /// Typed with the Direct delegates declared below, whose string parameters are marshalled
        /// as LPTStr.
        /// </summary>
        private OnDragEventCallbackDirect dragCbDirect;
        private OnRunningContentChangedDirect OnRunningContentChangedEventCallbackDirect;
        private OnMsgNotifyDirect OnMsgNotifyEventCallbackDirect;
        private OnReceiveProgressDirect onReceiveDirect;

        /// <summary>
        /// Lock object used only while Instance creates the helper.
        /// </summary>
        private static readonly object obj = new object();
        /// <summary>
        /// Double-checked lazy singleton: the first caller builds the helper, which runs every
        /// native registration once, and every later caller gets that same object.
        /// </summary>
        public static TccpLibCallbackHelper Instance
        {
            get
            {
                // Unlocked check, so reads after creation never take the lock.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        // Checked again under the lock, so two threads that both passed the outer
                        // check still build only one helper and register the handlers once.
                        if (_instance == null)
                            _instance = new TccpLibCallbackHelper();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Public events raised by the private handlers below; each is invoked with ?.Invoke, so a
        /// native notification with no subscriber is logged and then dropped.
        /// </summary>
        public event OnVideoPreviewCallbackEvent OnVideoPreviewCallback;
        public event OnTearDownCallbackEvent OnTearDownCallback;
        public event OnNavModeChangeCallbackEvent OnNavModeChangeCallback;
        public event OnTccpConnectSuccessCallbackEvent OnTccpConnectSuccessCallback;
        public event OnTccpConnectFailCallbackEvent OnTccpConnectFailCallback;
        public event OnGetStorageSizeCallbackEvent OnGetStorageSizeCallback;
        public event OnOpenApResultCallbackEvent OnOpenApResultCallback;
        public event OnCloseApRequestCallbackEvent OnCloseApRequestCallback;
        public event OnAudioPlayCallbackEvent OnAudioPlayCallback;
        public event OnRotateScreenCallbackEvent OnRotateScreenCallback;
        public event OnSendFileProgressCallbackEvent OnSendFileProgressCallback;
        public event OnDragEventCallbackEvent OnDragEventCallback;
        public event OnReceiverProgressCallbackEvent OnReceiverProgressCallback;
        public event OnSendSingleSuccessCallbackEvent OnSendSingleSuccessCallback;
        public event OnReceiveSingleSuccessCallbackEvent OnReceiveSingleSuccessCallback;
        public event OnSendFailCallbackEvent OnSendFailCallback;
        public event OnReceiveFailCallbackEvent OnReceiveFailCallback;
        public event OnToggleDisplayStateChangedEvent OnToggleDisplayStateChangeCallback;
        public event OnSendFileFinishCallbackEvent OnSendFileFinishCallback;
        public event OnSetOnReceiveFileFinishCallbackEvent OnSetOnReceiveFileFinishCallback;
        public event AdClipboardContentEventCallbackEvent AdClipboardContentEventCallback;
        public event OnSetOnInitFileTransferCallbackEvent OnSetOnInitFileTransferCallback;
        public event SetOnVideoConfigChangeCallbackEvent OnSetOnVideoConfigChangeCallback;
        public event SetOnFileTransferCancelCallbackEvent OnSetOnFileTransferCancelCallback;
        public event SetOnStopPlayCallbackCallbackEvent OnStopPlayCallbackCallbackEven;
        public event OnRunningContentChangedEvent OnRunningContentChangedEventCallback;
        public event OnMsgNotifyCallbackEvent OnMsgNotifyCallback;
        public event OnRequestResetScreenCallbackEvent OnRequestResetScreenCallback;
        public event OnRequestDestroyScreenCallbackEvent OnRequestDestroyScreenCallback;
        public event OnRequestToggleScreenCallbackEvent OnRequestToggleScreenCallback;
        public event OnRequestRotateScreenCallbackEvent OnRequestRotateScreenCallback;
        public event OnRequestExtendedScreenCallbackEvent OnRequestExtendedScreenCallback;
        public event OnTccpSyncBackupMsgCallbackEvent OnTccpSyncBackupMsgCallback;
        public event OnSceneChangeCallbackEvent OnSceneChangeCallback;
        /// <summary>
        /// currentNavMode arrives already converted from the raw short: 2 becomes NAVIGATION_BAR
        /// and every other value becomes GESTURE_STATUS.
        /// </summary>
        public delegate void OnVideoPreviewCallbackEvent(short port, short eventPort, short width, short height, short type, short rotation, string extra, TccpLibConstant.NAVIGATION_STATUS currentNavMode);

        public delegate void OnTearDownCallbackEvent();

        /// <summary>
        /// Uses the same 2-versus-other mapping as the video preview event.
        /// </summary>
        public delegate void OnNavModeChangeCallbackEvent(TccpLibConstant.NAVIGATION_STATUS navStatus);

        public delegate void OnTccpConnectSuccessCallbackEvent();

        public delegate void OnTccpConnectFailCallbackEvent();

        public delegate void OnGetStorageSizeCallbackEvent(long usedSize, long totalSize);

        /// <summary>
        /// openApState is built from a raw status: 1 is CLOSE, 2 is OPEN and anything else is
        /// UNKONWN.
        /// </summary>
        public delegate void OnOpenApResultCallbackEvent(string ssid, string password, string bssid,
        TccpLibConstant.OPEN_AP_STATE openApState);

        public delegate void OnCloseApRequestCallbackEvent();

        public delegate void OnAudioPlayCallbackEvent(short port);

        /// <summary>
        /// screenOrientation is mapped from raw 0 to 3, and rotationWindow is true only when the
        /// raw value was exactly 1.
        /// </summary>
        public delegate void OnRotateScreenCallbackEvent(int id, TccpLibConstant.SCREEN_ORIENTATION screenOrientation,
            bool rotationWindow);

        public delegate void OnSendFileProgressCallbackEvent(string filename, int progress, int type);

        /// <summary>
        /// Direct form with strings marshalled as LPTStr; the event form below passes the same two
        /// strings on unchanged, dragInfo in the first position.
        /// </summary>
        public delegate void OnDragEventCallbackDirect([MarshalAs(UnmanagedType.LPTStr)] string dragInfo,
            [MarshalAs(UnmanagedType.LPTStr)] string packageName);

        public delegate void OnDragEventCallbackEvent(string model, string packageName);

        public delegate void OnReceiverProgressCallbackEvent(string name, int progress, int type);

        /// <summary>
        /// Raw progress form; its fileId and sendPath are dropped when OnReceiverProgressCallback
        /// is raised with only name, progress and type.
        /// </summary>
        public delegate void OnReceiveProgressDirect([MarshalAs(UnmanagedType.LPTStr)] string fileId,
            [MarshalAs(UnmanagedType.LPTStr)] string sendPath,
            [MarshalAs(UnmanagedType.LPTStr)] string name, int progress, int type);

        public delegate void OnSendSingleSuccessCallbackEvent(string path, int type);

        public delegate void OnReceiveSingleSuccessCallbackEvent(string path, int type);

        public delegate void OnSendFailCallbackEvent(string path, int reason);

        public delegate void OnReceiveFailCallbackEvent(string path, int reason);

        /// <summary>
        /// reason is mapped from raw 0 or 1, and any other value becomes UNKNOWN; pause is true
        /// only for a raw 1.
        /// </summary>
        public delegate void OnToggleDisplayStateChangedEvent(TccpLibConstant.DISPLAY_STATE_CHANGE_REASON reason, int displayId, bool pause);

        public delegate void OnSendFileFinishCallbackEvent();

        public delegate void OnSetOnReceiveFileFinishCallbackEvent();

        public delegate void AdClipboardContentEventCallbackEvent(string content);

        public delegate void OnSetOnInitFileTransferCallbackEvent();

        public delegate void SetOnVideoConfigChangeCallbackEvent(int wPort, int width, int height);

        public delegate void SetOnFileTransferCancelCallbackEvent(int type);

        public delegate void SetOnStopPlayCallbackCallbackEvent(int port);

        public delegate void OnRunningContentChangedEvent(int port, string appName, string packageName, string iconBase64, bool canReparent, int appType);

        /// <summary>
        /// Direct form with the three strings marshalled as LPTStr; the event form above carries
        /// the same six values.
        /// </summary>
        public delegate void OnRunningContentChangedDirect(int port, [MarshalAs(UnmanagedType.LPTStr)] string appName,
    [MarshalAs(UnmanagedType.LPTStr)] string packageName,
    [MarshalAs(UnmanagedType.LPTStr)] string iconBase64,
    bool canReparent,
    int appType);

        public delegate void OnMsgNotifyCallbackEvent(long id, string title, string message, long time);

        /// <summary>
        /// Direct form of the message notification, with title and content marshalled as LPTStr.
        /// </summary>
        public delegate void OnMsgNotifyDirect(long id, [MarshalAs(UnmanagedType.LPTStr)] string msgTitle,
            [MarshalAs(UnmanagedType.LPTStr)] string msgContent, long time);

        public delegate void OnRequestResetScreenCallbackEvent();
        public delegate void OnRequestDestroyScreenCallbackEvent(int id);
        public delegate void OnRequestToggleScreenCallbackEvent(int id, int status, int reason);
        public delegate void OnRequestRotateScreenCallbackEvent(int id, int orientation);
        /// <summary>
        /// The six integers are passed from the native request to subscribers unchanged.
        /// </summary>
        public delegate void OnRequestExtendedScreenCallbackEvent(int resolutionWidth, int resolutionHeight,
            int orientation, int resolutionFps, int qualityMode,int extendMode);

        public delegate void OnTccpSyncBackupMsgCallbackEvent(string info);
        /// <summary>
        /// id and scene are forwarded as raw integers, with no mapping.
        /// </summary>
        public delegate void OnSceneChangeCallbackEvent(int id, int scene);

        /// <summary>
        /// Private so that Instance is the only way in; building the object registers every native
        /// handler.
        /// </summary>
        private TccpLibCallbackHelper()
        {
            // Must come before any Set call, since each one calls a method on _tccpLib.
            _tccpLib = TccpLibHelper.Instance.TccpLibInstance();
            // Each Set call wraps one private handler in the library's callback delegate type and
            // hands it to _tccpLib.
            SetOnVideoPreviewCallback();
            SetOnAudioPlayCallback();
            SetOnRotateScreenCallback();
            SetOnToggleDisplayStatus();
            SetOnMsgNotifyCallback();
            SetOnTearDownCallback();
            SetOnTccpConnectSuccessCallback();
            SetOnTccpConnectFailCallback();
            SetOnDragEventCallback();
            SetOnInitFileTransferCallback();
            SetOnStopPlayCallback();
            SetOnRunningContentChangedCallback();

            // set progress Callback
            SetOnSendFileProgressCallback();
            // Registers the file transfer progress, success, finish, failure and incoming-file
            // handlers.
            SetOnReceiveProgressCallback();
            SetOnReceiveSingleSuccessCallback();
            SetOnSendSingleSuccessCallback();
            SetOnSendFileFinishCallback();
            SetOnReceiveFileFinishCallback();
            // Its handler only logs the incoming file details and raises no event.
            SetOnReceiveFileCallback();
            SetOnSendFailCallback();
            SetOnReceiveFailCallback();

            SetOnAdClipboardContentEventCallback();
            SetOnNavModeChangeCallback();
            SetOnGetStorageSizeCallback();
            // Its handler stores the reported count in PhoneWindowConstant instead of raising an
            // event.
            SetOnGetCastWindowCountCallback();
            SetOnOpenApResultCallback();
            SetOnCloseApRequestCallback();
            // Its responses are raised through OnOpenApResultCallback, the same event as the
            // open-AP result.
            SetOnQueryApInfoResponseCallback();
            SetOnVideoConfigChangeCallback();
            SetOnFileTransferCancelCallback();

            // The screen request handlers forward their integers unchanged and log through Log.D
            // rather than Log.DTccp.
            SetOnRequestResetScreenCallback();
            SetOnRequestDestroyScreenCallback();
            SetOnRequestToggleScreenCallback();
            SetOnRequestRotateScreenCallback();
            SetOnRequestExtendedScreenCallback();

            // Registers the sync backup and scene change handlers.
            SetOnTccpSyncBackupMsgCallback();
            SetOnSceneChangeCallback();
        }
        private void SetOnVideoConfigChangeCallback()
        {
            // Wraps VideoConfigChangeCb in the library's delegate type before registering it.
            OnVideoConfigChangeCallback callback = VideoConfigChangeCb;
            _tccpLib.SetOnVideoConfigChangeCallback(callback);
        }
        /// <summary>
        /// Logs the port and new size, then raises OnSetOnVideoConfigChangeCallback with the same
        /// three values.
        /// </summary>
        private void VideoConfigChangeCb(int wPort,int width,int height)
        {
            Log.DTccp("VideoConfigChangeCb 折叠屏开合 wPort:{0} width:{1} height:{2}", wPort,width,height);
            OnSetOnVideoConfigChangeCallback?.Invoke(wPort, width, height);
        }


        private void SetOnVideoPreviewCallback()
        {
            OnVideoPreviewCallback videoPreview = VideoPreviewCb;
            _tccpLib.SetOnVideoPreviewCallback(videoPreview);
        }

        /// <summary>
        /// Receives currentNavMode as a short and converts it before raising the event; for example
        /// 2 gives NAVIGATION_BAR, while 0 or 1 gives GESTURE_STATUS.
        /// </summary>
        private void VideoPreviewCb(short port, short eventPort, short width, short height, short type, short rotation, string extra,short currentNavMode)
        {
            Log.DTccp("VideoPreviewCb port:{0}, eventport:{1}, width:{2}, height:{3}, type:{4}, rotation:{5}, extra:{6}, currentNavMode:{7}", port, eventPort, width, height, type, rotation, extra, currentNavMode);
            OnVideoPreviewCallback?.Invoke(port, eventPort, width, height, type, rotation, extra, currentNavMode == 2 ?TccpLibConstant.NAVIGATION_STATUS.NAVIGATION_BAR: TccpLibConstant.NAVIGATION_STATUS.GESTURE_STATUS);


        }

        private void SetOnAudioPlayCallback()
        {
            OnAudioPlayCallback audioPlayCallback = AudioCb;
            _tccpLib.SetOnAudioPlayCallback(audioPlayCallback);
        }

        /// <summary>
        /// Forwards the port unchanged to OnAudioPlayCallback.
        /// </summary>
        private void AudioCb(short port)
        {
            Log.DTccp("AudioCb port:{0}", port);
            OnAudioPlayCallback?.Invoke(port);
        }

        private void SetOnRotateScreenCallback()
        {
            OnRotateScreenCallback rotateScreenCallback = RotationScreenCb;
            _tccpLib.SetOnRotateScreenCallback(rotateScreenCallback);
        }

        /// <summary>
        /// Turns the raw orientation into SCREEN_ORIENTATION: 0 LANDSCAPE, 1 PORTRAIT, 2
        /// LANDSCAPE_REVERSE, 3 PORTRAIT_REVERSE.
        /// </summary>
        private void RotationScreenCb(int id, int orientation, int rotationWindow)
        {
            Log.DTccp("RotationScreenCb id:{0}, orientation:{1}, rotationWindow:{2}", id, orientation, rotationWindow);
            // Default that remains for any value outside 0 to 3; for example orientation 7 is
            // reported as LANDSCAPE.
            TccpLibConstant.SCREEN_ORIENTATION mode = TccpLibConstant.SCREEN_ORIENTATION.LANDSCAPE;
            switch (orientation)
            {
                case 0:
                    {
                        mode = TccpLibConstant.SCREEN_ORIENTATION.LANDSCAPE;
                        break;
                    }
                case 1:
                    {
                        mode = TccpLibConstant.SCREEN_ORIENTATION.PORTRAIT;
                        break;
                    }
                case 2:
                    {
                        mode = TccpLibConstant.SCREEN_ORIENTATION.LANDSCAPE_REVERSE;
                        break;
                    }
                case 3:
                    {
                        mode = TccpLibConstant.SCREEN_ORIENTATION.PORTRAIT_REVERSE;
                        break;
                    }
            }

            // rotationWindow becomes a bool only when it equals 1; 0, 2 or -1 are all reported as
            // false.
            OnRotateScreenCallback?.Invoke(id, mode, rotationWindow == 1);
        }

        private void SetOnSceneChangeCallback()
        {
            OnSceneChangeCallback sceneChagneCallback = OnSceneChangeCb;
            _tccpLib.SetOnSceneChangeCallback(sceneChagneCallback);
        }

        /// <summary>
        /// Logs and forwards id and scene unchanged.
        /// </summary>
        private void OnSceneChangeCb(int id, int scene)
        {
            Log.DTccp("OnSceneChangeCb id:{0}, scene:{1}", id, scene);
            OnSceneChangeCallback?.Invoke(id, scene);
        }

        private void SetOnToggleDisplayStatus()
        {
            OnToggleDisplayStatusCallback toggleDisplayStatus = ToggleDisplayStatusCb;
            _tccpLib.SetOnToggleDisplayStatusCallback(toggleDisplayStatus);
        }

        /// <summary>
        /// Converts the raw reason and pause flag before raising
        /// OnToggleDisplayStateChangeCallback.
        /// </summary>
        private void ToggleDisplayStatusCb(int reason, int displayId, int isPause)
        {
            Log.DTccp("ToggleDisplayStatusCb reaseon:{0}, displayId:{1}. isPause:{2}", reason, displayId, isPause);
            // Stays UNKNOWN for any reason other than 0 or 1; for example reason 5 is reported as
            // UNKNOWN.
            TccpLibConstant.DISPLAY_STATE_CHANGE_REASON changeReason = TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.UNKNOWN;
            switch (reason)
            {
                case 0:
                    {
                        changeReason = TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.NORMAL;
                        break;
                    }
                case 1:
                    {
                        changeReason = TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.SECURITY;
                        break;
                    }
            }

            // isPause is reported as true only when it is exactly 1.
            OnToggleDisplayStateChangeCallback?.Invoke(changeReason, displayId, isPause == 1);
        }

        /// <summary>
        /// Passes all four values unchanged to OnMsgNotifyCallback; the log text labels id as icon.
        /// </summary>
        private void MsgNotifyCb(long id, string title, string message, long time)
        {
            Log.DTccp("MsgNotifyCb icon:{0}, title:{1}, message:{2}, time:{3}", id, title, message, time);
            OnMsgNotifyCallback?.Invoke(id, title, message, time);
        }

        private void SetOnTearDownCallback()
        {
            OnTearDownCallback teardown = TearDownCb;
            _tccpLib.SetOnTearDownCallback(teardown);
        }

        /// <summary>
        /// Logs, then raises OnTearDownCallback with no arguments.
        /// </summary>
        private void TearDownCb()
        {
            Log.DTccp("TearDownCb");
            OnTearDownCallback?.Invoke();
        }

        private void SetOnTccpConnectSuccessCallback()
        {
            OnTccpConnectSuccessCallback connectSuccessCallback = TccpConnectSuccessCb;
            _tccpLib.SetOnTccpConnectSuccessCallback(connectSuccessCallback);
        }

        /// <summary>
        /// Logs, then raises OnTccpConnectSuccessCallback.
        /// </summary>
        private void TccpConnectSuccessCb()
        {
            Log.DTccp("TccpConnectSuccessCb");
            OnTccpConnectSuccessCallback?.Invoke();
        }

        private void SetOnTccpConnectFailCallback()
        {
            OnTccpConnectFailCallback tccpConnectFailCallback = TccpConnectFailCb;
            _tccpLib.SetOnTccpConnectFailCallback(tccpConnectFailCallback);
        }

        /// <summary>
        /// Logs, then raises OnTccpConnectFailCallback.
        /// </summary>
        private void TccpConnectFailCb()
        {
            Log.DTccp("TccpConnectFailCb");
            OnTccpConnectFailCallback?.Invoke();
        }

        /// <summary>
        /// dragInfo becomes the first event argument, which the event delegate names model.
        /// </summary>
        private void DragEventCb(string dragInfo, string packageName)
        {
            Log.DTccp("DragEventCb dragInfo:{0}, packageName:{1}", dragInfo, packageName);
            OnDragEventCallback?.Invoke(dragInfo, packageName);
        }

        private void SetOnInitFileTransferCallback()
        {
            OnInitFileTransferCallback initFileTransferCallback = InitFileTransferCb;
            _tccpLib.SetOnInitFileTransferCallback(initFileTransferCallback);
        }

        /// <summary>
        /// Raises OnSetOnInitFileTransferCallback with no data.
        /// </summary>
        private void InitFileTransferCb()
        {
            Log.DTccp("InitFileTransferCb");
            OnSetOnInitFileTransferCallback?.Invoke();
        }

        private void SetOnStopPlayCallback()
        {
            OnStopPlayCallback stopPlayCallback = StopPlayCb;
            _tccpLib.SetOnStopPlayCallback(stopPlayCallback);
        }

        /// <summary>
        /// Forwards the port to the event spelled OnStopPlayCallbackCallbackEven, which is the name
        /// subscribers must use.
        /// </summary>
        private void StopPlayCb(int port)
        {
            Log.DTccp("StopPlayCb port:{0}", port);
            OnStopPlayCallbackCallbackEven?.Invoke(port);

        }

        /// <summary>
        /// Writes the literal text iconBase64 into the log in place of the icon data, so the
        /// encoded image stays out of the log; the real value still goes to subscribers.
        /// </summary>
        private void RunningContentChangedCb(int port, string appName, string packageName, string iconBase64, bool canReparent, int appType)
        {
            Log.DTccp("RunningContentChangedCb port:{0}, appName:{1}, packageName:{2}, iconBase64:{3}, canReparent:{4}, appType:{5}", port, appName, packageName, "iconBase64", canReparent, appType);
            OnRunningContentChangedEventCallback?.Invoke(port, appName, packageName, iconBase64, canReparent, appType);
        }

        /// <summary>
        /// Only name, progress and type go to OnReceiverProgressCallback; fileId and sendPath are
        /// used nowhere in this handler.
        /// </summary>
        private void ReceiveProgressCb(string fileId, string sendPath, string name, int progress, int type)
        {
            Log.DTccp("ReceiveProgressCb name:{0}, progress:{1} ,type:{2}", name, progress, type);
            OnReceiverProgressCallback?.Invoke(name, progress, type);
            
        }

        private void SetOnSendSingleSuccessCallback()
        {
            OnSendSingleSuccessCallback sendSuccessCallback = OnSendSingleSuccessCb;
            _tccpLib.SetOnSendSingleSuccessCallback(sendSuccessCallback);
        }

        /// <summary>
        /// Logs under the label SendFileSuccessCb and forwards path and type to
        /// OnSendSingleSuccessCallback.
        /// </summary>
        private void OnSendSingleSuccessCb(string path, int type)
        {
            Log.DTccp("SendFileSuccessCb path:{0} type:{1}", path, type);
            OnSendSingleSuccessCallback?.Invoke(path, type);
        }

        private void SetOnReceiveSingleSuccessCallback()
        {
            OnReceiveSingleSuccessCallback receiverSuccessCallback = OnReceiveSingleSuccessCb;
            _tccpLib.SetOnReceiveSingleSuccessCallback(receiverSuccessCallback);
        }

        /// <summary>
        /// Logs under the label ReceiveFileSuccessCb and forwards path and type to
        /// OnReceiveSingleSuccessCallback.
        /// </summary>
        private void OnReceiveSingleSuccessCb(string path, int type)
        {
            Log.DTccp("ReceiveFileSuccessCb path:{0} type:{1}", path, type);
            OnReceiveSingleSuccessCallback?.Invoke(path, type);
        }

        private void SetOnSendFileFinishCallback()
        {
            OnSendFileFinishCallback sendFileFinishCallback = SendFileFinishCb;
            _tccpLib.SetOnSendFileFinishCallback(sendFileFinishCallback);
        }

        /// <summary>
        /// Logs under the label FileSuccessCb, then raises OnSendFileFinishCallback with no data.
        /// </summary>
        private void SendFileFinishCb()
        {
            Log.DTccp("FileSuccessCb");
            OnSendFileFinishCallback?.Invoke();
        }
        private void SetOnReceiveFileFinishCallback()
        {
            OnReceiveFileFinishCallback receiveFileFinishCb = ReceiveFileFinishCb;
            _tccpLib.SetOnReceiveFileFinishCallback(receiveFileFinishCb);
        }

        /// <summary>
        /// Raises OnSetOnReceiveFileFinishCallback with no data.
        /// </summary>
        private void ReceiveFileFinishCb()
        {
            Log.DTccp("ReceiveFileFinishCb");
            OnSetOnReceiveFileFinishCallback?.Invoke();
        }

        private void SetOnReceiveFileCallback()
        {
            OnReceiveFileCallback receiveFileCallback = ReceiveFileCb;
            _tccpLib.SetOnReceiveFileCallback(receiveFileCallback);
        }

        /// <summary>
        /// Only logs the transport mode, path, size, package and id; no event carries these values
        /// to subscribers.
        /// </summary>
        private void ReceiveFileCb(int transportMode, string path, long fileSize, string packageName, string id)
        {
            Log.DTccp("ReceiveFileCb transportMode:{0}, path:{1}, fileSize:{2}, packageName:{3},id :{4}", transportMode, path, fileSize, packageName, id);

        }

        private void SetOnSendFailCallback()
        {
            OnSendFailCallback sendFailCallback = OnSendFailCb;
            _tccpLib.SetOnSendFailCallback(sendFailCallback);
        }

        /// <summary>
        /// Shares the FileFailedCb log label with the receive-failure handler, but raises
        /// OnSendFailCallback.
        /// </summary>
        private void OnSendFailCb(string path, int reason)
        {
            Log.DTccp("FileFailedCb path:{0}, reason:{1}", path, reason);
            OnSendFailCallback?.Invoke(path, reason);
        }

        private void SetOnReceiveFailCallback()
        {
            OnReceiveFailCallback receiverFailCallback = OnReceiveFailCb;
            _tccpLib.SetOnReceiveFailCallback(receiverFailCallback);
        }

        /// <summary>
        /// Logs the same text as the send-failure handler; only the event it raises,
        /// OnReceiveFailCallback, shows which direction failed.
        /// </summary>
        private void OnReceiveFailCb(string path, int reason)
        {
            Log.DTccp("FileFailedCb path:{0}, reason:{1}", path, reason);
            OnReceiveFailCallback?.Invoke(path, reason);
        }

        private void SetOnSendFileProgressCallback()
        {
            OnSendFileProgressCallback sendFileProgressCallback = SendFileProgressCb;
            _tccpLib.SetOnSendFileProgressCallback(sendFileProgressCallback);
        }

        /// <summary>
        /// Forwards name, progress and type unchanged to OnSendFileProgressCallback.
        /// </summary>
        private void SendFileProgressCb(string name, int progress, int type)
        {
            Log.DTccp("SendFileProgressCb name:{0}, progress:{1} type:{2}", name, progress, type);
            OnSendFileProgressCallback?.Invoke(name, progress, type);
        }

        private void SetOnAdClipboardContentEventCallback()
        {
            OnAdClipboardContentEventCallback adClipboardContentEventCallback = AdClipboardContentEventCb;
            _tccpLib.SetOnAdClipboardContentEventCallback(adClipboardContentEventCallback);
        }

        /// <summary>
        /// Logs the full clipboard content, then forwards it unchanged.
        /// </summary>
        private void AdClipboardContentEventCb(string content)
        {
            Log.DTccp("AdClipboardContentEventCb content:{0}", content);
            AdClipboardContentEventCallback?.Invoke(content);
        }

        private void SetOnNavModeChangeCallback()
        {
            OnNavModeChangeCallback onNavModeChangeCallback = NavModeChangeCb;
            _tccpLib.SetOnNavModeChangeCallback(onNavModeChangeCallback);
        }

        /// <summary>
        /// Same mapping as VideoPreviewCb, but from an int: 2 gives NAVIGATION_BAR, anything else
        /// gives GESTURE_STATUS.
        /// </summary>
        private void NavModeChangeCb(int navMode)
        {
            Log.DTccp("NavModeChangeCb navMode:{0}", navMode);
            OnNavModeChangeCallback?.Invoke(navMode == 2 ? TccpLibConstant.NAVIGATION_STATUS.NAVIGATION_BAR : TccpLibConstant.NAVIGATION_STATUS.GESTURE_STATUS);
        }

        private void SetOnGetStorageSizeCallback()
        {
            OnGetStorageSizeCallback getStorageSizeCallback = GetStorageSizeCb;
            _tccpLib.SetOnGetStorageSizeCallback(getStorageSizeCallback);
        }

        /// <summary>
        /// Forwards both sizes unchanged as longs.
        /// </summary>
        private void GetStorageSizeCb(long usedSize, long totalSize)
        {
            Log.DTccp("GetStorageSizeCb usedSize:{0}, totalSize:{1}", usedSize, totalSize);
            OnGetStorageSizeCallback?.Invoke(usedSize, totalSize);
        }

        private void SetOnGetCastWindowCountCallback()
        {
            OnGetCastWindowCountCallback callback = GetCastWindowCountCb;
            _tccpLib.SetOnGetCastWindowCountCallback(callback);
        }

        /// <summary>
        /// Writes the count into the static PhoneWindowConstant.PHONE_WINDOW_MAX_COUNT before
        /// logging, so code that reads that field sees the new value; a count of 3 is stored as 3.
        /// </summary>
        private void GetCastWindowCountCb(int count)
        {
            PhoneWindowConstant.PHONE_WINDOW_MAX_COUNT = count;
            Log.DTccp("GetCastWindowCountCb count:{0}", count);

        }
        private void SetOnFileTransferCancelCallback()
        {
            OnFileTransferCancelCallback callback = OnFileTransferCancel;
            _tccpLib.SetOnFileTransferCancelCallback(callback);
        }
        /// <summary>
        /// Forwards the raw transfer type to OnSetOnFileTransferCancelCallback.
        /// </summary>
        private void OnFileTransferCancel(int type)
        {
            Log.DTccp("OnFileTransferCancel :{0}", type);
            OnSetOnFileTransferCancelCallback?.Invoke(type);
        }





        private void SetOnOpenApResultCallback()
        {
            OnOpenApResultCallback callback = OpenApResultCb;
            _tccpLib.SetOnOpenApResultCallback(callback);
        }

        /// <summary>
        /// The log masks the password with asterisks, but subscribers receive the real ssid,
        /// password and bssid.
        /// </summary>
        private void OpenApResultCb(string ssid, string password, string bssid, int status)
        {
            Log.DTccp("OpenApResultCb ssid:{0}, password:{1}, bssid:{2}, status:{3}", ssid, "******", bssid, status);
            TccpLibConstant.OPEN_AP_STATE state;
            // Status 1 gives CLOSE and 2 gives OPEN; every other value, such as 0, gives UNKONWN.
            switch (status)
            {
                case 1:
                    state = TccpLibConstant.OPEN_AP_STATE.CLOSE;
                    break;
                case 2:
                    state = TccpLibConstant.OPEN_AP_STATE.OPEN;
                    break;
                default:
                    state = TccpLibConstant.OPEN_AP_STATE.UNKONWN;
                    break;
            }
            OnOpenApResultCallback?.Invoke(ssid, password, bssid, state);
        }

        private void SetOnCloseApRequestCallback()
        {
            OnCloseApRequestCallback callback = CloseApRequestCb;
            _tccpLib.SetOnCloseApRequestCallback(callback);
        }

        /// <summary>
        /// Logs, then raises OnCloseApRequestCallback.
        /// </summary>
        private void CloseApRequestCb()
        {
            Log.DTccp("CloseApRequestCb");
            OnCloseApRequestCallback?.Invoke();
        }

        private void SetOnQueryApInfoResponseCallback()
        {
            OnQueryApInfoResponseCallback callback = QueryApInfoResponseCb;
            _tccpLib.SetOnQueryApInfoResponseCallback(callback);
        }

        /// <summary>
        /// Uses the same status mapping and password masking as OpenApResultCb and raises
        /// OnOpenApResultCallback, so subscribers cannot tell a query response from an open result.
        /// </summary>
        private void QueryApInfoResponseCb(string ssid, string password, string bssid, int status)
        {
            Log.DTccp("OpenApResultCb ssid:{0}, password:{1}, bssid:{2}, status:{3}", ssid, "******", bssid, status);
            TccpLibConstant.OPEN_AP_STATE state;
            switch (status)
            {
                case 1:
                    state = TccpLibConstant.OPEN_AP_STATE.CLOSE;
                    break;
                case 2:
                    state = TccpLibConstant.OPEN_AP_STATE.OPEN;
                    break;
                default:
                    state = TccpLibConstant.OPEN_AP_STATE.UNKONWN;
                    break;
            }
            OnOpenApResultCallback?.Invoke(ssid, password, bssid, state);
        }

        private void SetOnRequestResetScreenCallback()
        {
            OnRequestResetScreenCallback callback = RequestResetScreenCb;
            _tccpLib.SetOnRequestResetScreenCallback(callback);
        }

        /// <summary>
        /// Logs through Log.D, then raises OnRequestResetScreenCallback.
        /// </summary>
        private void RequestResetScreenCb()
        {
            Log.D("OnRequestResetScreenCallback");
            OnRequestResetScreenCallback?.Invoke();
        }

        private void SetOnRequestDestroyScreenCallback()
        {
            OnRequestDestroyScreenCallback callback= RequestDestroyScreenCb;
            _tccpLib.SetOnRequestDestroyScreenCallback(callback);
        }

        /// <summary>
        /// Forwards the screen id unchanged.
        /// </summary>
        private void RequestDestroyScreenCb(int id)
        {
            Log.D("OnRequestDestroyScreenCallback id:{0}", id);
            OnRequestDestroyScreenCallback?.Invoke(id);
        }

        private void SetOnRequestToggleScreenCallback()
        {
            OnRequestToggleScreenCallback callback = RequestToggleScreenCb;
            _tccpLib.SetOnRequestToggleScreenCallback(callback);
        }

        /// <summary>
        /// Forwards id, status and reason as raw integers, with no enum mapping.
        /// </summary>
        private void RequestToggleScreenCb(int id,int status, int reason)
        {
            Log.D("OnRequestToggleScreenCallback id:{0}, status:{1}, reason:{2}", id, status, reason);
            OnRequestToggleScreenCallback?.Invoke(id, status, reason);
        }

        private void SetOnRequestRotateScreenCallback()
        {
            OnRequestRotateScreenCallback callback = RequestRotateScreenCb;
            _tccpLib.SetOnRequestRotateScreenCallback(callback);
        }

        /// <summary>
        /// Passes the orientation on as a raw int, unlike RotationScreenCb, which maps it to
        /// SCREEN_ORIENTATION.
        /// </summary>
        private void RequestRotateScreenCb(int id,int orientation)
        {
            Log.D("OnRequestRotateScreenCallback id:{0}, orientation:{1}", id, orientation);
            OnRequestRotateScreenCallback?.Invoke(id, orientation);
        }

        private void SetOnRequestExtendedScreenCallback()
        {
            OnRequestExtendedScreenCallback callback = RequestExtendedScreenCb;
            _tccpLib.SetOnRequestExtendedScreenCallback(callback);
        }

        /// <summary>
        /// Logs, then forwards all six integers unchanged to OnRequestExtendedScreenCallback.
        /// </summary>
        private void RequestExtendedScreenCb(int resolutionWidth,int resolutionHeight,int orientation,int resolutionFps,int qualityMode,int extendMode)
        {
            Log.D("OnRequestExtendedScreenCallback resolutionWidth:{0}, resolutionHeight:{1}, orientation:{2}, " +
                "resolutionFps:{3}, qualityMode:{4},qualityMode:{5}", resolutionWidth, resolutionHeight, orientation, resolutionFps, qualityMode, extendMode);
            OnRequestExtendedScreenCallback?.Invoke(resolutionWidth, resolutionHeight, orientation, resolutionFps, qualityMode, extendMode);
        }
        /// <summary>
        /// Logs through Log.D and forwards the info string unchanged to
        /// OnTccpSyncBackupMsgCallback.
        /// </summary>
        private void OnTccpSyncBackupMsg(string info)
        {
            Log.D("SetOnTccpSyncBackupMsgCallback info:{0}", info);
            OnTccpSyncBackupMsgCallback?.Invoke(info);
        }
        /// <summary>
        /// Public field of the Direct sync backup type that starts out null.
        /// </summary>
        public TccpLibCallbackHelper.OnTccpSyncBackupMsgCallbackDirect onTccpSyncBackupMsgCallbackDirect = null;

        /// <summary>
        /// Direct form of the sync backup callback, with info marshalled as LPTStr.
        /// </summary>
        public delegate void OnTccpSyncBackupMsgCallbackDirect([MarshalAs(UnmanagedType.LPTStr)] string info);
    }
}
