/*
 * Shared constants for phone windows: messenger token strings, video casting type codes, the
 * window count limit, and enums for key actions, peer-to-peer state and window slots.
 */
namespace ObreRen.Constant.UI
{
    public class PhoneWindowConstant
    {
        public const string MESSAGE_TOKEN_KEY_EVENT = "key_event";
        public const string MESSAGE_TOKEN_TOGGLE_WINDOW_TOP = "window_top";
        /// <summary>
        /// PhoneWindowUtils sends DISCONNECT under this same literal string on tear down, so the
        /// two values must stay equal.
        /// </summary>
        public const string MESSAGE_TOKEN_P2P_STATE_CHANGED = "p2p_state_change";
        public const string MESSAGE_TOKEN_CLOSE_AUDIO_WINDOW = "close_audio_window";
        public const string MESSAGE_TOKEN_PHONE_WINDOW_COUNT_CHANGED = "phone_window_count_changed";

        /// <summary>
        /// Type 1 is the value PhoneWindowUtils treats as the main window; every other type goes to
        /// a sub slot.
        /// </summary>
        public const int VIDEO_CASTING_TYPE_MAIN = 1;
        public const int VIDEO_CASTING_TYPE_SUB = 3;

        /// <summary>
        /// This is static but not const, unlike the values around it, so code can change it at
        /// runtime.
        /// </summary>
        public static int PHONE_WINDOW_MAX_COUNT = 3;

        public enum KEY_CODE
        {
            HOME,
            BACK,
            APP_SWITCH,
            MINI,
            MAX,
            RESTORE,
            CLOSE,
            REPARENT,
            POPSHOW,
            SHORTCUTKEY,
            CLOSEHINTMASK,
            POPSCREENSHORT,
            APENABLED,
            APNOENABLED,
            CLOSEALLWINDOW,
            
        }

        public enum P2P_STATE
        {
            DISCONNECT,
            CONNECT
        }

        /// <summary>
        /// PhoneWindowUtils gives MAIN_WINDOW to type 1 streams and fills SUB_WINDOW_1, then
        /// SUB_WINDOW_2, for the others.
        /// </summary>
        public enum PHONE_WINDOW_INDEX
        {
            MAIN_WINDOW,
            SUB_WINDOW_1,
            SUB_WINDOW_2

        }

        public const string PHONE_WINDOW_REPARENT_DISABLE_PACKAGE_NAME = "com.meldaria.hilauncher.upgrade";
    }
}
