/*
 * Wraps a native screen module in a managed object. The constructor registers the shared
 * Module.screenListener with the module. Each Set…Callback method stores a delegate in a field and
 * attaches it to that same listener. Each …Proxy method forwards its arguments to the matching
 * Module call. Every method ends with GC.KeepAlive(this), which keeps the instance reachable until
 * the call returns.
 */
using System;
using System.Runtime.InteropServices;

public class ExtendScreenLib : IDisposable
{
    /// <summary>
    /// Each field holds the last delegate passed to its setter, which keeps it referenced for as
    /// long as this instance is; calling the setter again replaces the earlier delegate.
    /// </summary>
    private OnScreenDisconnectListener onScreenDisconnectCallback;
    private OnScreenExtendModeChangeListener onScreenExtendModeChangeCallback;
    private OnCreateScreenCallback createScreenCallback;
    private OnResetScreenCallback resetScreenCallback;
    private OnDestroyScreenCallback destroyScreenCallback;
    private OnRotationScreenCallback rotationScreenCallback;
    private OnPauseScreenCallback pauseScreenCallback;
    private OnResumeScreenCallback resumeScreenCallback;

    public unsafe ExtendScreenLib()
    {
        // Each new instance makes this call again with the same shared listener, since
        // screenListener belongs to Module and not to this object.
        Module.RegisterEventListener((ScreenEventListener*)Module.screenListener);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnScreenDisconnectCallback(OnScreenDisconnectListener cb)
    {
        // The field is written before Module is given the delegate, so this object already holds
        // it when the listener is updated.
        onScreenDisconnectCallback = cb;
        Module.SetScreenDisconnectListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetOnScreenExtendModeCallback(OnScreenExtendModeChangeListener cb)
    {
        onScreenExtendModeChangeCallback = cb;
        Module.SetExtendScreenModeListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetPauseScreenCallback(OnPauseScreenCallback cb)
    {
        pauseScreenCallback = cb;
        Module.SetPauseScreenListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetResumeScreenCallback(OnResumeScreenCallback cb)
    {
        resumeScreenCallback = cb;
        Module.SetResumeScreenListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetRotationScreenCallback(OnRotationScreenCallback cb)
    {
        rotationScreenCallback = cb;
        Module.SetRotationScreenListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetDestroyScreenCallback(OnDestroyScreenCallback cb)
    {
        destroyScreenCallback = cb;
        Module.SetDestroyScreenListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetCreateScreenCallback(OnCreateScreenCallback cb)
    {
        createScreenCallback = cb;
        Module.SetCreateScreenListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    public unsafe void SetResetScreenCallback(OnResetScreenCallback cb)
    {
        resetScreenCallback = cb;
        Module.SetResetScreenListener(Module.screenListener, cb);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// isFirstUse and isExtendMode are marshalled as one-byte values, and ctx is passed through
    /// unchanged. The other proxies take the same ctx and name an existing screen by id.
    /// </summary>
    public void CreateScreenProxy(int width, int height, int fps, long quality, [MarshalAs(UnmanagedType.U1)] bool isFirstUse, long ctx, [MarshalAs(UnmanagedType.U1)] bool isExtendMode)
    {
        Module.CreateScreen(width, height, fps, quality, isFirstUse, ctx, isExtendMode);
        GC.KeepAlive(this);
    }

    public void ResetScreenConfigProxy(long id, int width, int height, int fps, long quality, [MarshalAs(UnmanagedType.U1)] bool isFirstUse, long ctx, [MarshalAs(UnmanagedType.U1)] bool isExtendMode)
    {
        Module.ResetScreenConfig(id, width, height, fps, quality, isFirstUse, ctx, isExtendMode);
        GC.KeepAlive(this);
    }

    public void DestroyScreenProxy(long id, long ctx)
    {
        Module.DestroyScreen(id, ctx);
        GC.KeepAlive(this);
    }

    public void RotationScreenProxy(long id, int facing, long ctx)
    {
        Module.RotationScreen(id, facing, ctx);
        GC.KeepAlive(this);
    }

    public void PauseScreenProxy(long id, long ctx)
    {
        Module.PauseScreen(id, ctx);
        GC.KeepAlive(this);
    }

    public void ResumeScreenProxy(long id, long ctx)
    {
        Module.ResumeScreen(id, ctx);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Has no cleanup, so Dispose only suppresses finalization, and the registered listeners and
    /// stored delegates stay as they are.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
