using ObreRen.Utils;

namespace VelroRen.Module
{
    /// <summary>
    /// The registrations whose handlers keep a "Direct" delegate: the delegate is stored in its
    /// field, so it stays reachable as long as the helper, and handed to the cast SDK.
    /// </summary>
    partial class TccpLibCallbackHelper
    {
        private void SetOnMsgNotifyCallback()
        {
            OnMsgNotifyEventCallbackDirect = MsgNotifyCb;
            _tccpLib.SetOnMsgNotifyCallback(new OnMsgNotifyCallback(OnMsgNotifyEventCallbackDirect));
        }

        private void SetOnDragEventCallback()
        {
            dragCbDirect = DragEventCb;
            _tccpLib.SetOnDragEventCallback(new OnDragEventCallback(dragCbDirect));
        }

        private void SetOnRunningContentChangedCallback()
        {
            OnRunningContentChangedEventCallbackDirect = RunningContentChangedCb;
            _tccpLib.SetOnRunningContentChangedCallback(new OnRunningContentChangedCallback(OnRunningContentChangedEventCallbackDirect));
        }

        /// <summary>
        /// The cast SDK wrapper has no registration for receive progress or backup messages; the
        /// delegates are kept ready for one, and nothing calls them until then.
        /// </summary>
        private void SetOnReceiveProgressCallback()
        {
            onReceiveDirect = ReceiveProgressCb;
            Log.DTccp("SetOnReceiveProgressCallback: no SDK registration");
        }

        private void SetOnTccpSyncBackupMsgCallback()
        {
            onTccpSyncBackupMsgCallbackDirect = OnTccpSyncBackupMsg;
            Log.DTccp("SetOnTccpSyncBackupMsgCallback: no SDK registration");
        }
    }
}
