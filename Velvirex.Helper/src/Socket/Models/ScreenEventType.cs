namespace Velvirex.Helper.Socket.Models
{
    /// <summary>
    /// Result events of the virtual screen; the numbers are those of the PCManagerRpc
    /// ScreenResultEvent.ScreenEventType enum, into which ConnectCore casts them.
    /// </summary>
    public enum ScreenEventType
    {
        Pause = 0,
        Resume = 1,
        Rotate = 2,
        Destroy = 3,
        CreateScreen = 4,
        ResetScreen = 5,
        ActiveDestroy = 6,
        ExtendModeChange = 7,
    }

    /// <summary>
    /// Requests of the phone for the virtual screen; the numbers are those of the PCManagerRpc
    /// ScreenTccpEvent.ScreenTccpEventType enum, into which ConnectCore casts them.
    /// </summary>
    public enum ScreenTccpEventType
    {
        RequestOpen = 0,
        RequestReset = 1,
        RequestDestroy = 2,
        RequestToggle = 3,
        RequestRotate = 4,
    }
}
