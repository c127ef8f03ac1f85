using CommonLib.Constant;

namespace Velvirex.Helper.Enums
{
    /// <summary>
    /// The command codes of the local "CAST" socket between ConnectCore and the cast window, as an
    /// enum: the numbers are those of LocalSocketConstant. The screen, setting and backup codes go
    /// by the names ConnectCore gives them.
    /// </summary>
    public enum SocketCode
    {
        CMD_C2S_HELLO = LocalSocketConstant.CMD_C2S_HELLO,
        CMD_C2S_STOREAGE = LocalSocketConstant.CMD_C2S_STOREAGE,
        CMD_C2S_AP_OPEN = LocalSocketConstant.CMD_C2S_AP_OPEN,
        CMD_C2S_AP_CLOSE = LocalSocketConstant.CMD_C2S_AP_CLOSE,
        CMD_C2S_DISCONNECT = LocalSocketConstant.CMD_C2S_DISCONNECT,
        CMD_C2S_DISCONNECT_ACK = LocalSocketConstant.CMD_C2S_DISCONNECT_ACK,
        CMD_C2S_NOTIFY_IS_CASTING = LocalSocketConstant.CMD_C2S_NOTIFY_IS_CASTING,
        CMD_C2S_GET_STARTSTATE_ACK = LocalSocketConstant.CMD_C2S_GET_STARTSTATE_ACK,
        CMD_C2S_SCREEN_TCCPEVENT = LocalSocketConstant.CMD_C2S_SCREEN_TCCPEVENT,
        CMD_C2S_SCREEN_RESULTEVENT = LocalSocketConstant.CMD_C2S_SCREEN_RESULTEVENT,
        CMD_C2S_BACKUPMESSAGE = LocalSocketConstant.CMD_BACKUPMSG,
        CMD_INVOKE_RESTART = LocalSocketConstant.CMD_INVOKE_RESTART,

        CMD_S2C_USERNAME = LocalSocketConstant.CMD_S2C_USERNAME,
        CMD_S2C_DISCONNECT = LocalSocketConstant.CMD_S2C_DISCONNECT,
        CMD_S2C_CAST = LocalSocketConstant.CMD_S2C_CAST,
        CMD_S2C_CANCEL_FILE_TRANSFER_IN = LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_IN,
        CMD_S2C_CANCEL_FILE_TRANSFER_OUT = LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_OUT,
        CMD_S2C_RECAST = LocalSocketConstant.CMD_S2C_RECAST,
        CMD_S2C_CLOSECASTWINDOW = LocalSocketConstant.CMD_S2C_CLOSECASTWINDOW,
        CMD_S2C_EXPAND = LocalSocketConstant.CMD_S2C_EXPAND,
        CMD_S2C_DISCONNECT_EXPAND = LocalSocketConstant.CMD_S2C_DISCONNECT_EXPAND,
        CMD_S2C_EXPAND_TO_MORRIR = LocalSocketConstant.CMD_S2C_EXPAND_TO_MORRIR,
        CMD_S2C_MORRIR_TO_EXPAND = LocalSocketConstant.CMD_S2C_MORRIR_TO_EXPAND,
        CMD_S2C_SETTING_CHANGE_IMAGE_QUALITY = LocalSocketConstant.CMD_S2C_EXPAND_SET_IMAGEQUALITY,
        CMD_S2C_SETTING_CHANGE_FRAME_RATE = LocalSocketConstant.CMD_S2C_EXPAND_SET_FRAMERATE,
        CMD_S2C_DISPLAY_LOCK = LocalSocketConstant.CMD_S2C_DISPLAY_LOCK,
        CMD_S2C_DISPLAY_SECURE = LocalSocketConstant.CMD_S2C_DISPLAY_SECURE,
        CMD_S2C_EX_ABILITY = LocalSocketConstant.CMD_S2C_EX_ABILITY,
        CMD_S2C_AP_STATE = LocalSocketConstant.CMD_S2C_AP_STATE,
        CMD_S2C_SYN_CONNECT_TYPE = LocalSocketConstant.CMD_S2C_SYN_CONNECT_TYPE,
        CMD_S2C_NOTIFICATION_MESSAGE = LocalSocketConstant.CMD_S2C_NOTIFICATION_MESSAGE,
        CMD_S2C_GET_STARTSTATE = LocalSocketConstant.CMD_S2C_GET_STARTSTATE,
        CMD_S2C_UI_INVOKE_CREATESCREEN = LocalSocketConstant.CMD_S2C_SCREEN_INVOKE_CREATESCREEN,
        CMD_S2C_UI_INVOKE_RESETSCREENCONFIG = LocalSocketConstant.CMD_S2C_SCREEN_INVOKE_RESETSCREENCONFIG,
        CMD_S2C_UI_INVOKE_DESTROYSCREEN = LocalSocketConstant.CMD_S2C_SCREEN_INVOKE_DESTROYSCREEN,
        CMD_S2C_UI_INVOKE_ROTATIONSCREEN = LocalSocketConstant.CMD_S2C_SCREEN_INVOKE_ROTATIONSCREEN,
        CMD_S2C_UI_INVOKE_PAUSESCREEN = LocalSocketConstant.CMD_S2C_SCREEN_INVOKE_PAUSESCREEN,
        CMD_S2C_UI_INVOKE_RESUMESCREEN = LocalSocketConstant.CMD_S2C_SCREEN_INVOKE_RESUMESCREEN,
        CMD_S2C_BACKUPMESSAGE = LocalSocketConstant.CMD_BACKUPMSG,
    }
}
