/*
 * Gives managed code one object through which to drive a native manager and receive its events.
 * The constructor creates the manager and a listener proxy and registers one with the other; those
 * two pointers are kept for the object's lifetime and shared by every later call. Manager commands
 * pass tccpInstance and turn each string argument into a temporary UTF-16 buffer through
 * NativeString inside a marshal_context, which frees the buffers when its using block ends.
 * Preview calls instead take the IntPtr handle returned by SetupPreviewProxy and cast it back to a
 * raw pointer. Events travel the other way: each Set method stores a delegate in a field and hands
 * it to the listener proxy for native code to call.
 */
using System;
using System.Runtime.InteropServices;
using msclr.interop;

namespace ObreRen.CsharpInterop;

/// <summary>
/// Wraps the native casting manager and its listener. Preview methods take the handle returned by
/// SetupPreviewProxy, and each Set method forwards a delegate to the native listener proxy.
/// </summary>
public class TccpLib : IDisposable
{
    /// <summary>
    /// Assigned only in the constructor and passed as the first argument to every manager command,
    /// so all of them act on the same native manager for the lifetime of this object.
    /// </summary>
    private unsafe ITccpManager* tccpInstance;
    /// <summary>
    /// Comes from CreateTccpListenerProxy and is held as an ITccpListener for registration; the Set
    /// methods cast it back to TccpListenerProxy, and the preview methods never use it.
    /// </summary>
    private unsafe ITccpListener* tccpListener;
    /// <summary>
    /// Every delegate passed to native code is also stored in a field so it cannot be
    /// garbage-collected while native code may still call it. Replacing the field drops the old
    /// delegate, which is only safe because the native side is handed the new one in the same call.
    /// </summary>
    private OnVideoPreviewCallback onVideoPreviewCallback;
    private OnAudioPlayCallback onAudioPlayCallback;
    private OnRotateScreenCallback onRotateScreenCallback;
    private OnToggleDisplayStatusCallback onToggleDisplayStatusCallback;
    private OnMsgNotifyCallback onMsgNotifyCallback;
    private OnTearDownCallback onTearDownCallback;
    private OnTccpConnectSuccessCallback onTccpConnectSuccessCallback;
    private OnTccpConnectFailCallback onTccpConnectFailCallback;
    private OnDragEventCallback onDragEventCallback;
    private OnInitFileTransferCallback onInitFileTransferCallback;
    private OnStopPlayCallback onStopPlayCallback;
    private OnRunningContentChangedCallback onRunningContentChangedCallback;
    private OnSendSingleSuccessCallback onSendSingleSuccessCallback;
    private OnReceiveSingleSuccessCallback onReceiveSingleSuccessCallback;
    private OnSendFileFinishCallback onSendFileFinishCallback;
    private OnReceiveFileFinishCallback onReceiveFileFinishCallback;
    private OnReceiveFileCallback onReceiveFileCallback;
    private OnSendFailCallback onSendFailCallback;
    private OnReceiveFailCallback onReceiveFailCallback;
    private OnSendFileProgressCallback onSendFileProgressCallback;
    private OnAdClipboardContentEventCallback onAdClipboardContentEventCallback;
    private OnNavModeChangeCallback onNavModeChangeCallback;
    private OnGetStorageSizeCallback onGetStorageSizeCallback;
    private OnGetCastWindowCountCallback onGetCastWindowCountCallback;
    private OnOpenApResultCallback onOpenApResultCallback;
    private OnCloseApRequestCallback onCloseApRequestCallback;
    private OnQueryApInfoResponseCallback onQueryApInfoResponseCallback;
    private OnVideoConfigChangeCallback onVideoConfigChangeCallback;
    private OnFileTransferCancelCallback onFileTransferCancelCallback;
    private OnRequestExtendedScreenCallback onRequestExtendedScreenCallback;
    private OnRequestResetScreenCallback onRequestResetScreenCallback;
    private OnRequestDestroyScreenCallback onRequestDestroyScreenCallback;
    private OnRequestToggleScreenCallback onRequestToggleScreenCallback;
    private OnRequestRotateScreenCallback onRequestRotateScreenCallback;
    private OnSceneChangeCallback onSceneChangeCallback;
    private OnReceiveProgressCallback onReceiveProgressCallback;
    /// <summary>
    /// Each of these fields is assigned by exactly one Set method, so adding a new event means
    /// adding both a field and a Set method that stores into it before calling native code.
    /// </summary>
    private OnTccpSyncBackupMsgCallback onTccpSyncBackupMsgCallback;

    public unsafe TccpLib()
    {
        tccpInstance = Module.CreateTccpManager();
        // The cast only changes the pointer type used for RegisterTccpListener; the same pointer
        // is what the Set methods later treat as a TccpListenerProxy.
        tccpListener = (ITccpListener*)Module.CreateTccpListenerProxy();
        // Both pointers must exist before this call links them, which is why the two create calls
        // come first; until it returns, the listener is not attached to the manager.
        Module.RegisterTccpListener(tccpInstance, tccpListener);
        // Keeps this instance alive until the native registration call has returned.
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Frees nothing. The native manager and listener pointers are left as they are.
    /// </summary>
    public void Release()
    {
    }

    /// <summary>
    /// Returns the native preview handle that every other preview call expects. IntPtr.Zero comes
    /// back unchanged if native setup returns null.
    /// </summary>
    public unsafe IntPtr SetupPreviewProxy(string streamNetAddr, int nWidth, int nHeight, int nFrequency, int nChannels, int nBitsPerSample, IntPtr pParent)
    {
        // Copies the address into unmanaged memory as a UTF-16 string, since the native side takes
        // a wide char pointer. This buffer is never freed here, so each call keeps one
        // string-sized allocation alive.
        IntPtr p = Marshal.StringToHGlobalUni(streamNetAddr);
        // pParent is passed through as a window handle and becomes the parent of the preview.
        IntPtr t = (IntPtr)Module.SetupPreview((char*)p.ToPointer(), nWidth, nHeight, nFrequency, nChannels, nBitsPerSample, (HWND__*)pParent.ToPointer());
        // Like the KeepAlive at the end of every method here, this keeps the object and its
        // delegate fields reachable until the native call has finished.
        GC.KeepAlive(this);
        // No field records the handle, so this class cannot close it by itself; the caller passes
        // it back to each preview method and finally to ClosePreviewProxy.
        return t;
    }

    /// <summary>
    /// lpParam is forwarded as a raw pointer. Its layout depends on dwMsg, and the caller must keep
    /// the memory valid for the whole call.
    /// </summary>
    public unsafe void SendPreviewMessageProxy(IntPtr lpHandle, uint dwMsg, IntPtr lpParam)
    {
        // The cast neither copies nor pins anything, so native code reads the caller's memory at
        // that address directly.
        void* p = (void*)lpParam;
        // lpHandle is not compared with the handles SetupPreviewProxy has returned; any value
        // given is cast and passed on, so the caller must supply a live handle.
        Module.SendPreviewMessage((void*)lpHandle, dwMsg, p);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Preview-level counterpart of ReparentContentProxy: this one names the preview by handle and
    /// gives only the destination port, while ReparentContentProxy goes through the manager and
    /// names both ports.
    /// </summary>
    public unsafe void ReparentPreviewContentProxy(IntPtr lpHandle, uint mode, uint toPort)
    {
        Module.ReparentPreviewContent((void*)lpHandle, mode, toPort);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sets the rate on one preview handle; SetFpsProxy instead addresses a port through the
    /// manager.
    /// </summary>
    public unsafe void SetPreviewFpsProxy(IntPtr lpHandle, uint fps)
    {
        Module.SetPreviewFps((void*)lpHandle, fps);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Like SendPreviewMessageProxy, but it targets the UIBC channel. The same rules apply to the
    /// pointer's lifetime.
    /// </summary>
    public unsafe void SendPreviewUIBCMessageProxy(IntPtr lpHandle, uint dwMsg, IntPtr lpParam)
    {
        void* p = (void*)lpParam;
        Module.SendPreviewUIBCMessage((void*)lpHandle, dwMsg, p);
        GC.KeepAlive(this);
    }

    public unsafe void UpdateSziePreviewProxy(IntPtr lpHandle)
    {
        Module.UpdateSziePreview((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void RefreshPreviewProxy(IntPtr lpHandle)
    {
        Module.RefreshPreview((void*)lpHandle);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// After this call the handle should be treated as dead. Passing it to another preview method
    /// afterwards hands native code a stale pointer.
    /// </summary>
    public unsafe void ClosePreviewProxy(IntPtr lpHandle)
    {
        // This wrapper does not call UnRegisterMouseListenerProxy; a caller that registered a
        // mouse listener on the handle chooses when to make that call relative to this one.
        Module.ClosePreview((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void SetMouseModeProxy(IntPtr lpHandle, uint mouseMode)
    {
        // mouseMode is forwarded as a plain number with no range check here, so its meaning is set
        // by the native side.
        Module.SetMouseMode((void*)lpHandle, mouseMode);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The listener is a native pointer. The caller owns it and must keep it valid until
    /// UnRegisterMouseListenerProxy has been called.
    /// </summary>
    public unsafe void RegisterMouseListenerProxy(IntPtr lpHandle, IMouseListener* listener)
    {
        // UnRegisterMouseListenerProxy takes only the handle, so removal cannot name a listener;
        // it addresses whatever registration native code holds for that handle.
        Module.RegisterMouseListener((void*)lpHandle, listener);
        GC.KeepAlive(this);
    }

    public unsafe void UnRegisterMouseListenerProxy(IntPtr lpHandle)
    {
        Module.UnRegisterMouseListener((void*)lpHandle);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The three key methods differ only in the native entry point they call; none takes a key
    /// code, because the key is fixed by which method is used.
    /// </summary>
    public unsafe void SendHomeKeyEventProxy(IntPtr lpHandle)
    {
        Module.SendHomeKeyEvent((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void SendBackKeyEventProxy(IntPtr lpHandle)
    {
        Module.SendBackKeyEvent((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void SendAppSwitchKeyEventProxy(IntPtr lpHandle)
    {
        Module.SendAppSwitchKeyEvent((void*)lpHandle);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The four rotation methods fix the angle by method choice and take only a preview handle,
    /// unlike RotateScreenProxy, which goes through the manager with an id and a direction number.
    /// </summary>
    public unsafe void RotateScreenRotation0Proxy(IntPtr lpHandle)
    {
        Module.RotateScreenRotation0((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void RotateScreenRotation90Proxy(IntPtr lpHandle)
    {
        Module.RotateScreenRotation90((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void RotateScreenRotation180Proxy(IntPtr lpHandle)
    {
        Module.RotateScreenRotation180((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void RotateScreenRotation270Proxy(IntPtr lpHandle)
    {
        Module.RotateScreenRotation270((void*)lpHandle);
        GC.KeepAlive(this);
    }

    public unsafe void ConnectProxy(string ip, ushort port)
    {
        // The context is disposed as soon as the native call returns, which frees every buffer
        // NativeString created for this call; no string buffer allocated here outlives the method.
        using (marshal_context ctx = new marshal_context())
        {
            // Declaring port as ushort limits it to 0 through 65535; a larger int needs an
            // explicit cast by the caller, which by default keeps only the low 16 bits, so 65536
            // would arrive as 0.
            Module.Connect(tccpInstance, NativeString(ctx, ip), port);
        }
        GC.KeepAlive(this);
    }

    public unsafe void DisConnectProxy()
    {
        Module.DisConnect(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void TearDownProxy()
    {
        Module.TearDown(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void OpenMsgNotifyProxy(uint dwId, uint dwMode)
    {
        Module.OpenMsgNotify(tccpInstance, dwId, dwMode);
        GC.KeepAlive(this);
    }

    public unsafe void RotateScreenProxy(ushort wId, int nDir)
    {
        // nDir is an int forwarded unchanged and is not mapped onto the fixed angles used by the
        // RotateScreenRotation methods.
        Module.RotateScreen(tccpInstance, wId, nDir);
        GC.KeepAlive(this);
    }

    public unsafe void NotifyStreamClosedProxy(uint dwPort)
    {
        Module.NotifyStreamClosed(tccpInstance, dwPort);
        GC.KeepAlive(this);
    }

    public unsafe void SetFpsProxy(uint port, uint fps)
    {
        Module.SetFps(tccpInstance, port, fps);
        GC.KeepAlive(this);
    }

    public unsafe void SetLogPathProxy(string lpLogPath)
    {
        using (marshal_context ctx = new marshal_context())
        {
            Module.SetLogPath(tccpInstance, NativeString(ctx, lpLogPath));
        }
        GC.KeepAlive(this);
    }

    public unsafe void ReparentContentProxy(uint mode, uint fromPort, uint toPort)
    {
        // Unlike ReparentPreviewContentProxy, this names both the source and destination ports and
        // works through the manager rather than a preview handle.
        Module.ReparentContent(tccpInstance, mode, fromPort, toPort);
        GC.KeepAlive(this);
    }

    public unsafe void RequestStorageSizeProxy()
    {
        Module.RequestStorageSize(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void DownloadFileProxy(string uri, string name, string format, int type, string packageName, string savePath, string id)
    {
        using (marshal_context ctx = new marshal_context())
        {
            // All six strings share one context, so their buffers are freed together, in the order
            // they were added, once DownloadFile returns; a null argument arrives as a null
            // pointer.
            Module.DownloadFile(tccpInstance, NativeString(ctx, uri), NativeString(ctx, name), NativeString(ctx, format), type, NativeString(ctx, packageName), NativeString(ctx, savePath), NativeString(ctx, id));
        }
        GC.KeepAlive(this);
    }

    public unsafe void CancelFileTransferProxy()
    {
        Module.CancelFileTransfer(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void SetFileTransferConfigProxy(string keepFilePath, int isCheck, int algorithmType, int delay)
    {
        using (marshal_context ctx = new marshal_context())
        {
            // isCheck is an int, not a bool, so any value the caller passes, including values
            // other than 0 and 1, reaches native code unchanged.
            Module.SetFileTransferConfig(tccpInstance, NativeString(ctx, keepFilePath), isCheck, algorithmType, delay);
        }
        GC.KeepAlive(this);
    }

    public unsafe void SendFileProxy(string path, uint videoPort, uint type, string id)
    {
        using (marshal_context ctx = new marshal_context())
        {
            // videoPort comes before type here, while SendShortcutTypeProxy passes type before
            // videoPort, so the two argument orders are easy to mix up.
            Module.SendFile(tccpInstance, NativeString(ctx, path), videoPort, type, NativeString(ctx, id));
        }
        GC.KeepAlive(this);
    }

    public unsafe void ReceiveFileProxy(int isReceive, int transportMode, string path, string keepPath, string packageName, string id)
    {
        using (marshal_context ctx = new marshal_context())
        {
            // The two int flags come first and are passed unchanged, followed by four strings
            // whose buffers all share this call's context.
            Module.ReceiveFile(tccpInstance, isReceive, transportMode, NativeString(ctx, path), NativeString(ctx, keepPath), NativeString(ctx, packageName), NativeString(ctx, id));
        }
        GC.KeepAlive(this);
    }

    public unsafe void SetClipboardContentProxy(string content)
    {
        using (marshal_context ctx = new marshal_context())
        {
            // StringToHGlobalUni allocates two bytes per character plus a two-byte terminator, so
            // a 1,000-character clipboard text takes 2,002 bytes of native memory until the block
            // ends.
            Module.SetClipboardContent(tccpInstance, NativeString(ctx, content));
        }
        GC.KeepAlive(this);
    }

    public unsafe void OpenAPProxy(string tag)
    {
        using (marshal_context ctx = new marshal_context())
        {
            Module.OpenAP(tccpInstance, NativeString(ctx, tag));
        }
        GC.KeepAlive(this);
    }

    public unsafe void CloseAPProxy()
    {
        Module.CloseAP(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void OpenMainScreenProxy()
    {
        Module.OpenMainScreen(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void QueryApInfoProxy()
    {
        Module.QueryApInfo(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void Test()
    {
        Module.Test(tccpInstance);
        GC.KeepAlive(this);
    }

    public unsafe void ConfirmFileTaskProxy(string fileInfoJson, int responseCode)
    {
        using (marshal_context ctx = new marshal_context())
        {
            // The JSON text is only copied to a native string; nothing here parses or checks it,
            // and responseCode is passed through as given.
            Module.ConfirmFileTask(tccpInstance, NativeString(ctx, fileInfoJson), responseCode);
        }
        GC.KeepAlive(this);
    }

    public unsafe void SendShortcutTypeProxy(uint type, uint videoPort)
    {
        Module.SendShortcutType(tccpInstance, type, videoPort);
        GC.KeepAlive(this);
    }

    public unsafe void SendBackupMsgProxy(string msg)
    {
        using (marshal_context ctx = new marshal_context())
        {
            Module.SendBackupMsg(tccpInstance, NativeString(ctx, msg));
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Copies s into a UTF-16 buffer for native code. The buffer lives until ctx is disposed, so
    /// the native side must copy it if it keeps the string after the call.
    /// </summary>
    private static unsafe char* NativeString(marshal_context ctx, string s)
    {
        char* p;
        // The marshaler's constructor writes the address of its new buffer into p, and adding it
        // to the list hands that buffer to ctx, whose cleanup disposes it and frees the memory.
        // For a null s, StringToHGlobalUni returns IntPtr.Zero, so p is null and cleanup has
        // nothing to free.
        ctx._clean_up_list.AddLast(new UnicodeStringMarshaler(&p, s));
        // p holds a copy of the address only; the memory stays owned by the marshaler in ctx, so
        // the pointer must not be used after ctx is disposed.
        return p;
    }

    /// <summary>
    /// Every Set method follows the same order: store the field first, then hand the delegate to
    /// native code, so the delegate is already rooted before it can be invoked. The casts assume
    /// tccpListener points to a TccpListenerProxy.
    /// </summary>
    public unsafe void SetOnVideoPreviewCallback(OnVideoPreviewCallback cb)
    {
        onVideoPreviewCallback = cb;
        // Passing null clears the managed reference, but what native code does with null is
        // decided on the native side.
        Module.SetVideoPreviewListener((TccpListenerProxy*)tccpListener, cb);
        // Keeps this instance, and so the stored delegate, reachable until the native call has
        // returned.
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Calling a Set method again overwrites its field, so this class keeps only the most recent
    /// delegate for each event reachable.
    /// </summary>
    public unsafe void SetOnAudioPlayCallback(OnAudioPlayCallback cb)
    {
        onAudioPlayCallback = cb;
        Module.SetAudioPlayListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnRotateScreenCallback(OnRotateScreenCallback cb)
    {
        onRotateScreenCallback = cb;
        Module.SetRotateScreenListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnToggleDisplayStatusCallback(OnToggleDisplayStatusCallback cb)
    {
        onToggleDisplayStatusCallback = cb;
        Module.SetToggleDisplayStatusListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnMsgNotifyCallback(OnMsgNotifyCallback cb)
    {
        onMsgNotifyCallback = cb;
        Module.SetMsgNotifyListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnTearDownCallback(OnTearDownCallback cb)
    {
        onTearDownCallback = cb;
        Module.SetTearDownListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnTccpConnectSuccessCallback(OnTccpConnectSuccessCallback cb)
    {
        onTccpConnectSuccessCallback = cb;
        Module.SetTccpConnectSuccessListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnTccpConnectFailCallback(OnTccpConnectFailCallback cb)
    {
        onTccpConnectFailCallback = cb;
        Module.SetTccpConnectFailListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnDragEventCallback(OnDragEventCallback cb)
    {
        onDragEventCallback = cb;
        Module.SetDragEventListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnInitFileTransferCallback(OnInitFileTransferCallback cb)
    {
        onInitFileTransferCallback = cb;
        Module.SetInitFileTransferListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnStopPlayCallback(OnStopPlayCallback cb)
    {
        onStopPlayCallback = cb;
        Module.SetStopPlayListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnRunningContentChangedCallback(OnRunningContentChangedCallback cb)
    {
        onRunningContentChangedCallback = cb;
        Module.SetRunningContentChangedListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnSendSingleSuccessCallback(OnSendSingleSuccessCallback cb)
    {
        onSendSingleSuccessCallback = cb;
        Module.SetSendSingleSuccessListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnReceiveSingleSuccessCallback(OnReceiveSingleSuccessCallback cb)
    {
        onReceiveSingleSuccessCallback = cb;
        Module.SetReceiveSingleSuccessListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnSendFileFinishCallback(OnSendFileFinishCallback cb)
    {
        onSendFileFinishCallback = cb;
        Module.SetSendFileFinishListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnReceiveFileFinishCallback(OnReceiveFileFinishCallback cb)
    {
        onReceiveFileFinishCallback = cb;
        Module.SetReceiveFileFinishListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnReceiveFileCallback(OnReceiveFileCallback cb)
    {
        onReceiveFileCallback = cb;
        Module.SetReceiveFileListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnSendFailCallback(OnSendFailCallback cb)
    {
        onSendFailCallback = cb;
        Module.SetSendFailListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnReceiveFailCallback(OnReceiveFailCallback cb)
    {
        onReceiveFailCallback = cb;
        Module.SetReceiveFailListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnSendFileProgressCallback(OnSendFileProgressCallback cb)
    {
        onSendFileProgressCallback = cb;
        Module.SetSendFileProgressListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnReceiveProgressCallback(OnReceiveProgressCallback cb)
    {
        onReceiveProgressCallback = cb;
        Module.SetReceiveProgressListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnTccpSyncBackupMsgCallback(OnTccpSyncBackupMsgCallback cb)
    {
        onTccpSyncBackupMsgCallback = cb;
        Module.SetTccpSyncBackupMsgListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnAdClipboardContentEventCallback(OnAdClipboardContentEventCallback cb)
    {
        onAdClipboardContentEventCallback = cb;
        Module.SetAdClipboardContentEventListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnNavModeChangeCallback(OnNavModeChangeCallback cb)
    {
        onNavModeChangeCallback = cb;
        Module.SetNavModeChangeListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnGetStorageSizeCallback(OnGetStorageSizeCallback cb)
    {
        onGetStorageSizeCallback = cb;
        Module.SetGetStorageSizeListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnGetCastWindowCountCallback(OnGetCastWindowCountCallback cb)
    {
        onGetCastWindowCountCallback = cb;
        Module.SetGetCastWindowCountListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnOpenApResultCallback(OnOpenApResultCallback cb)
    {
        onOpenApResultCallback = cb;
        Module.SetOpenApResultListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnCloseApRequestCallback(OnCloseApRequestCallback cb)
    {
        onCloseApRequestCallback = cb;
        Module.SetCloseApRequestListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnQueryApInfoResponseCallback(OnQueryApInfoResponseCallback cb)
    {
        onQueryApInfoResponseCallback = cb;
        Module.SetQueryApInfoResponseListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnVideoConfigChangeCallback(OnVideoConfigChangeCallback cb)
    {
        onVideoConfigChangeCallback = cb;
        Module.SetVideoConfigChangeListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnFileTransferCancelCallback(OnFileTransferCancelCallback cb)
    {
        onFileTransferCancelCallback = cb;
        Module.SetFileTransferCancelListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnRequestResetScreenCallback(OnRequestResetScreenCallback cb)
    {
        onRequestResetScreenCallback = cb;
        Module.SetRequestResetScreenListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnRequestDestroyScreenCallback(OnRequestDestroyScreenCallback cb)
    {
        onRequestDestroyScreenCallback = cb;
        Module.SetRequestDestroyScreenListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnRequestToggleScreenCallback(OnRequestToggleScreenCallback cb)
    {
        onRequestToggleScreenCallback = cb;
        Module.SetRequestToggleScreenListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnRequestRotateScreenCallback(OnRequestRotateScreenCallback cb)
    {
        onRequestRotateScreenCallback = cb;
        Module.SetRequestRotateScreenListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Each Set method touches only its own field, so within this class they do not depend on one
    /// another and the order they are called in does not matter here.
    /// </summary>
    public unsafe void SetOnRequestExtendedScreenCallback(OnRequestExtendedScreenCallback cb)
    {
        onRequestExtendedScreenCallback = cb;
        Module.SetRequestExtendedScreenListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnSceneChangeCallback(OnSceneChangeCallback cb)
    {
        onSceneChangeCallback = cb;
        Module.SetSceneChangeListener((TccpListenerProxy*)tccpListener, cb);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Frees nothing, so disposing does not detach the callbacks from native code.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        // No finalizer is declared in this class, so SuppressFinalize only has an effect for a
        // derived class that adds one.
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
