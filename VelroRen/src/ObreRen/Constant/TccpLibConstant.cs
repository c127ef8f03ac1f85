namespace ObreRen.Constant
{
    /// <summary>
    /// States the cast SDK reports, as the cast window names them. The SDK callbacks
    /// (TccpLibCallbackHelper, SocketOperations) and the windows (PhoneWindow2) use different
    /// names for one state, so each such pair shares one value.
    /// </summary>
    public class TccpLibConstant
    {
        /// <summary>
        /// Rotation of the phone picture in quarter turns (Android rotation 0 to 3).
        /// </summary>
        public enum SCREEN_ORIENTATION
        {
            STANDARD_0 = 0,
            PORTRAIT = 0,
            PORT_ORT_PORTRAIT = 0,
            LANDSCAPE = 1,
            PORT_ORT_LEFT = 1,
            PORTRAIT_REVERSE = 2,
            PORT_ORT_LAND = 2,
            LANDSCAPE_REVERSE = 3,
            PORT_ORT_RIGHT = 3,
        }

        /// <summary>
        /// Whether the window shows its navigation buttons (back, home, recent) or navigation is left to gestures.
        /// </summary>
        public enum NAVIGATION_STATUS
        {
            SHOW = 0,
            NAVIGATION_BAR = 0,
            NAVIGATION_STATUS_SHOW = 0,
            GESTURE_STATUS = 1,
            NAVIGATION_STATUS_HIDE = 1,
        }

        /// <summary>
        /// Result of opening the phone's hotspot.
        /// </summary>
        public enum OPEN_AP_STATE
        {
            UNKONWN = 0,
            CLOSE = 1,
            OPEN_AP_CONNECT_FAIL = 1,
            OPEN = 2,
            OPEN_AP_CONNECT_SUCCESS = 2,
            OPEN_AP_RECONNECT_SUCCESS = 3,
        }

        /// <summary>
        /// Why the phone paused the picture: screen locked, or secure content shown.
        /// </summary>
        public enum DISPLAY_STATE_CHANGE_REASON
        {
            NORMAL = 0,
            SCREEN_LOCK = 0,
            SCREEN_CHANGE = 0,
            SECURITY = 1,
            SECURE_STATE = 1,
            SECURITY_CHANGE = 1,
            DISPLAY_STATE_CHANGE = 2,
            UNKNOWN = 3,
        }
    }
}
