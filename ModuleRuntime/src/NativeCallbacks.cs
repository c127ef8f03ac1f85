using System.Runtime.InteropServices;

/// <summary>
/// Delegate types that native code invokes. Their signatures must match the native callback
/// signatures exactly, or arguments arrive garbled.
/// </summary>
public delegate void OnAdClipboardContentEventCallback(string content);

public delegate void OnAudioPlayCallback(short port);

public delegate void OnCloseApRequestCallback();

public delegate void OnCreateScreenCallback(int result, long id, long ctx);

public delegate void OnDestroyScreenCallback(int result, long ctx);

public delegate void OnDragEventCallback(string dragInfo, string packageName);

public delegate void OnFileTransferCancelCallback(int type);

public delegate void OnGetCastWindowCountCallback(int count);

public delegate void OnGetStorageSizeCallback(long usedSize, long totalSize);

public delegate void OnInitFileTransferCallback();

public delegate void OnMsgNotifyCallback(long id, string title, string message, long time);

public delegate void OnNavModeChangeCallback(int navMode);

public delegate void OnOpenApResultCallback(string ssid, string password, string bssid, int status);

public delegate void OnPauseScreenCallback(int result, long ctx);

public delegate void OnQueryApInfoResponseCallback(string ssid, string password, string bssid, int status);

public delegate void OnReceiveFailCallback(string path, int reason);

public delegate void OnReceiveFileCallback(int transportMode, string path, long fileSize, string packageName, string id);

public delegate void OnReceiveFileFinishCallback();

public delegate void OnReceiveProgressCallback(string fileId, string sendPath, string name, int progress, int type);

public delegate void OnReceiveSingleSuccessCallback(string path, int type);

public delegate void OnRequestDestroyScreenCallback(int id);

/// <summary>
/// Carries the resolution, orientation, fps, quality and extend mode the phone asks for. The values
/// are passed through without any checks here.
/// </summary>
public delegate void OnRequestExtendedScreenCallback(int resolutionWidth, int resolutionHeight, int orientation, int resolutionFps, int qualityMode, int extendMode);

public delegate void OnRequestResetScreenCallback();

public delegate void OnRequestRotateScreenCallback(int id, int orientation);

public delegate void OnRequestToggleScreenCallback(int id, int status, int reason);

public delegate void OnResetScreenCallback(int result, long ctx);

public delegate void OnResumeScreenCallback(int result, long ctx);

public delegate void OnRotateScreenCallback(int id, int orientation, int rotationWindow);

public delegate void OnRotationScreenCallback(int result, long ctx);

public delegate void OnRunningContentChangedCallback(int port, string appName, string packageName, string iconBase64, [MarshalAs(UnmanagedType.U1)] bool canReparent, int appType);

public delegate void OnSceneChangeCallback(int id, int scene);

public delegate void OnScreenDisconnectListener(long id);

public delegate void OnScreenExtendModeChangeListener([MarshalAs(UnmanagedType.U1)] bool isExtendMode);

public delegate void OnSendFailCallback(string path, int reason);

public delegate void OnSendFileFinishCallback();

public delegate void OnSendFileProgressCallback(string name, int progress, int type);

public delegate void OnSendSingleSuccessCallback(string path, int type);

public delegate void OnStopPlayCallback(int port);

public delegate void OnTccpConnectFailCallback();

public delegate void OnTccpConnectSuccessCallback();

public delegate void OnTccpSyncBackupMsgCallback(string info);

public delegate void OnTearDownCallback();

public delegate void OnToggleDisplayStatusCallback(int reason, int displayId, int isPause);

public delegate void OnVideoConfigChangeCallback(int wPort, int width, int height);

public delegate void OnVideoPreviewCallback(short port, short eventPort, short width, short height, short type, short rotation, string extra, short currentNavMode);
