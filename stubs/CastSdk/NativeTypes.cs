// Stand-in for the native classes of the cast SDK that the wrappers only hold pointers to: the SDK's
// renderer and device host is not here, so they are opaque (no fields, no methods).
public struct ITccpManager
{
}

public struct ITccpListener
{
}

public struct TccpListenerProxy
{
}

public struct ScreenEventListener
{
}

public struct IMouseListener
{
}

public struct HWND__
{
}
