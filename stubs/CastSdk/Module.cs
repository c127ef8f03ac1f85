// Stand-in for the native functions of the cast SDK (the <Module> class of the mixed-mode assembly):
// the SDK's renderer and device host is not here. It behaves like the SDK with no phone attached:
// calls are accepted, no preview is created and no callback is ever invoked.
using System.Runtime.InteropServices;

internal static unsafe class Module
{
    /// <summary>
    /// The screen event listener the extended-screen wrapper registers and sets callbacks on.
    /// </summary>
    public static ScreenEventListener* screenListener = (ScreenEventListener*)Marshal.AllocHGlobal(sizeof(ScreenEventListener));

    public static ITccpManager* CreateTccpManager() { return (ITccpManager*)Marshal.AllocHGlobal(sizeof(ITccpManager)); }
    public static TccpListenerProxy* CreateTccpListenerProxy() { return (TccpListenerProxy*)Marshal.AllocHGlobal(sizeof(TccpListenerProxy)); }
    public static void RegisterTccpListener(ITccpManager* manager, ITccpListener* listener) { }

    // Preview: without a phone there is no stream to render, so no preview handle comes back.
    public static void* SetupPreview(char* streamNetAddr, int nWidth, int nHeight, int nFrequency, int nChannels, int nBitsPerSample, HWND__* pParent) { return null; }
    public static void SendPreviewMessage(void* lpHandle, uint dwMsg, void* lpParam) { }
    public static void SendPreviewUIBCMessage(void* lpHandle, uint dwMsg, void* lpParam) { }
    public static void ReparentPreviewContent(void* lpHandle, uint mode, uint toPort) { }
    public static void SetPreviewFps(void* lpHandle, uint fps) { }
    public static void UpdateSziePreview(void* lpHandle) { }
    public static void RefreshPreview(void* lpHandle) { }
    public static void ClosePreview(void* lpHandle) { }
    public static void SetMouseMode(void* lpHandle, uint mouseMode) { }
    public static void RegisterMouseListener(void* lpHandle, IMouseListener* listener) { }
    public static void UnRegisterMouseListener(void* lpHandle) { }
    public static void SendHomeKeyEvent(void* lpHandle) { }
    public static void SendBackKeyEvent(void* lpHandle) { }
    public static void SendAppSwitchKeyEvent(void* lpHandle) { }
    public static void RotateScreenRotation0(void* lpHandle) { }
    public static void RotateScreenRotation90(void* lpHandle) { }
    public static void RotateScreenRotation180(void* lpHandle) { }
    public static void RotateScreenRotation270(void* lpHandle) { }

    // Manager commands: with no phone attached there is nobody to send them to.
    public static void Connect(ITccpManager* manager, char* ip, ushort port) { }
    public static void DisConnect(ITccpManager* manager) { }
    public static void TearDown(ITccpManager* manager) { }
    public static void OpenMsgNotify(ITccpManager* manager, uint dwId, uint dwMode) { }
    public static void RotateScreen(ITccpManager* manager, ushort wId, int nDir) { }
    public static void NotifyStreamClosed(ITccpManager* manager, uint dwPort) { }
    public static void SetFps(ITccpManager* manager, uint port, uint fps) { }
    public static void SetLogPath(ITccpManager* manager, char* lpLogPath) { }
    public static void ReparentContent(ITccpManager* manager, uint mode, uint fromPort, uint toPort) { }
    public static void RequestStorageSize(ITccpManager* manager) { }
    public static void DownloadFile(ITccpManager* manager, char* uri, char* name, char* format, int type, char* packageName, char* savePath, char* id) { }
    public static void CancelFileTransfer(ITccpManager* manager) { }
    public static void SetFileTransferConfig(ITccpManager* manager, char* keepFilePath, int isCheck, int algorithmType, int delay) { }
    public static void SendFile(ITccpManager* manager, char* path, uint videoPort, uint type, char* id) { }
    public static void ReceiveFile(ITccpManager* manager, int isReceive, int transportMode, char* path, char* keepPath, char* packageName, char* id) { }
    public static void SetClipboardContent(ITccpManager* manager, char* content) { }
    public static void OpenAP(ITccpManager* manager, char* tag) { }
    public static void CloseAP(ITccpManager* manager) { }
    public static void OpenMainScreen(ITccpManager* manager) { }
    public static void QueryApInfo(ITccpManager* manager) { }
    public static void Test(ITccpManager* manager) { }
    public static void ConfirmFileTask(ITccpManager* manager, char* fileInfoJson, int responseCode) { }
    public static void SendShortcutType(ITccpManager* manager, uint type, uint videoPort) { }
    public static void SendBackupMsg(ITccpManager* manager, char* msg) { }

    // Listeners: the callbacks are accepted and never invoked, as no phone ever sends an event.
    public static void SetVideoPreviewListener(TccpListenerProxy* listener, OnVideoPreviewCallback cb) { }
    public static void SetAudioPlayListener(TccpListenerProxy* listener, OnAudioPlayCallback cb) { }
    public static void SetRotateScreenListener(TccpListenerProxy* listener, OnRotateScreenCallback cb) { }
    public static void SetToggleDisplayStatusListener(TccpListenerProxy* listener, OnToggleDisplayStatusCallback cb) { }
    public static void SetMsgNotifyListener(TccpListenerProxy* listener, OnMsgNotifyCallback cb) { }
    public static void SetTearDownListener(TccpListenerProxy* listener, OnTearDownCallback cb) { }
    public static void SetTccpConnectSuccessListener(TccpListenerProxy* listener, OnTccpConnectSuccessCallback cb) { }
    public static void SetTccpConnectFailListener(TccpListenerProxy* listener, OnTccpConnectFailCallback cb) { }
    public static void SetDragEventListener(TccpListenerProxy* listener, OnDragEventCallback cb) { }
    public static void SetInitFileTransferListener(TccpListenerProxy* listener, OnInitFileTransferCallback cb) { }
    public static void SetStopPlayListener(TccpListenerProxy* listener, OnStopPlayCallback cb) { }
    public static void SetRunningContentChangedListener(TccpListenerProxy* listener, OnRunningContentChangedCallback cb) { }
    public static void SetSendSingleSuccessListener(TccpListenerProxy* listener, OnSendSingleSuccessCallback cb) { }
    public static void SetReceiveSingleSuccessListener(TccpListenerProxy* listener, OnReceiveSingleSuccessCallback cb) { }
    public static void SetSendFileFinishListener(TccpListenerProxy* listener, OnSendFileFinishCallback cb) { }
    public static void SetReceiveFileFinishListener(TccpListenerProxy* listener, OnReceiveFileFinishCallback cb) { }
    public static void SetReceiveFileListener(TccpListenerProxy* listener, OnReceiveFileCallback cb) { }
    public static void SetSendFailListener(TccpListenerProxy* listener, OnSendFailCallback cb) { }
    public static void SetReceiveFailListener(TccpListenerProxy* listener, OnReceiveFailCallback cb) { }
    public static void SetSendFileProgressListener(TccpListenerProxy* listener, OnSendFileProgressCallback cb) { }
    public static void SetReceiveProgressListener(TccpListenerProxy* listener, OnReceiveProgressCallback cb) { }
    public static void SetTccpSyncBackupMsgListener(TccpListenerProxy* listener, OnTccpSyncBackupMsgCallback cb) { }
    public static void SetAdClipboardContentEventListener(TccpListenerProxy* listener, OnAdClipboardContentEventCallback cb) { }
    public static void SetNavModeChangeListener(TccpListenerProxy* listener, OnNavModeChangeCallback cb) { }
    public static void SetGetStorageSizeListener(TccpListenerProxy* listener, OnGetStorageSizeCallback cb) { }
    public static void SetGetCastWindowCountListener(TccpListenerProxy* listener, OnGetCastWindowCountCallback cb) { }
    public static void SetOpenApResultListener(TccpListenerProxy* listener, OnOpenApResultCallback cb) { }
    public static void SetCloseApRequestListener(TccpListenerProxy* listener, OnCloseApRequestCallback cb) { }
    public static void SetQueryApInfoResponseListener(TccpListenerProxy* listener, OnQueryApInfoResponseCallback cb) { }
    public static void SetVideoConfigChangeListener(TccpListenerProxy* listener, OnVideoConfigChangeCallback cb) { }
    public static void SetFileTransferCancelListener(TccpListenerProxy* listener, OnFileTransferCancelCallback cb) { }
    public static void SetRequestResetScreenListener(TccpListenerProxy* listener, OnRequestResetScreenCallback cb) { }
    public static void SetRequestDestroyScreenListener(TccpListenerProxy* listener, OnRequestDestroyScreenCallback cb) { }
    public static void SetRequestToggleScreenListener(TccpListenerProxy* listener, OnRequestToggleScreenCallback cb) { }
    public static void SetRequestRotateScreenListener(TccpListenerProxy* listener, OnRequestRotateScreenCallback cb) { }
    public static void SetRequestExtendedScreenListener(TccpListenerProxy* listener, OnRequestExtendedScreenCallback cb) { }
    public static void SetSceneChangeListener(TccpListenerProxy* listener, OnSceneChangeCallback cb) { }

    // Extended screen: no virtual screen is created without a phone.
    public static void RegisterEventListener(ScreenEventListener* listener) { }
    public static void SetScreenDisconnectListener(ScreenEventListener* listener, OnScreenDisconnectListener cb) { }
    public static void SetExtendScreenModeListener(ScreenEventListener* listener, OnScreenExtendModeChangeListener cb) { }
    public static void SetCreateScreenListener(ScreenEventListener* listener, OnCreateScreenCallback cb) { }
    public static void SetResetScreenListener(ScreenEventListener* listener, OnResetScreenCallback cb) { }
    public static void SetDestroyScreenListener(ScreenEventListener* listener, OnDestroyScreenCallback cb) { }
    public static void SetRotationScreenListener(ScreenEventListener* listener, OnRotationScreenCallback cb) { }
    public static void SetPauseScreenListener(ScreenEventListener* listener, OnPauseScreenCallback cb) { }
    public static void SetResumeScreenListener(ScreenEventListener* listener, OnResumeScreenCallback cb) { }
    public static void CreateScreen(int width, int height, int fps, long quality, bool isFirstUse, long ctx, bool isExtendMode) { }
    public static void ResetScreenConfig(long id, int width, int height, int fps, long quality, bool isFirstUse, long ctx, bool isExtendMode) { }
    public static void DestroyScreen(long id, long ctx) { }
    public static void RotationScreen(long id, int facing, long ctx) { }
    public static void PauseScreen(long id, long ctx) { }
    public static void ResumeScreen(long id, long ctx) { }

    public static void FreeNativeMemory(void* p) { }
}
