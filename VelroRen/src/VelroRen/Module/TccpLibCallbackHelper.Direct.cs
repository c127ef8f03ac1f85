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

        private void SetOnReceiveProgressCallback()
        {
            onReceiveDirect = ReceiveProgressCb;
            _tccpLib.SetOnReceiveProgressCallback(new OnReceiveProgressCallback(onReceiveDirect));
        }

        private void SetOnTccpSyncBackupMsgCallback()
        {
            onTccpSyncBackupMsgCallbackDirect = OnTccpSyncBackupMsg;
            _tccpLib.SetOnTccpSyncBackupMsgCallback(new global::OnTccpSyncBackupMsgCallback(onTccpSyncBackupMsgCallbackDirect));
        }
    }
}
