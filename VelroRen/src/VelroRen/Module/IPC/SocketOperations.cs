/*
 * Turns screen-state values and access-point results from the socket client into events for
 * subscribers. The two screen setters raise an event only when GetAbility on the socket client
 * finds the screen-control service name in the last ability list it received. A state of 0 becomes
 * pause=true, any other value becomes pause=false, and the event is raised with display id -999
 * and a reason that tells the setters apart. The access-point result is logged and passed on
 * unchanged.
 */
using ObreRen.Utils;
using ObreRen.Constant.ExtendScreen;
using ObreRen.Constant.TCCP;
using System.ComponentModel.Design;
using ObreRen.Constant.TccpLib;
using ObreRen.Constant.UtilsLibConstant;
using static ObreRen.Constant.TccpLibConstant;

namespace VelroRen.Module.IPC
{
    public class SocketOperations
    {
        private static SocketOperations _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// Created lazily; the second null test inside the lock stops two racing threads from each
        /// building an instance.
        /// </summary>
        public static SocketOperations Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SocketOperations();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Subscribers get the reason, a display id, and whether to pause.
        /// </summary>
        public delegate void DisplayStateChangeEvent(DISPLAY_STATE_CHANGE_REASON reason, int displayId, bool pause);

        public event DisplayStateChangeEvent displayStateChangeEvent;

        public delegate void OnOpenApResultCallbackEvent(bool state);

        public event OnOpenApResultCallbackEvent onOpenApResultCallbackEvent;

        /// <summary>
        /// For example, 0 pauses and 1 or any other value resumes. Nothing is raised if the ability
        /// is missing or no one subscribes.
        /// </summary>
        public void SetSceenState(int sceenState)
        {
            if (LocalSocketClientHelper.Instance.GetAbility("com.meldaria.screen_control"))
            {
                bool pause = false;
                if (sceenState == 0)
                {
                    pause = true;
                }
                displayStateChangeEvent?.Invoke(DISPLAY_STATE_CHANGE_REASON.SCREEN_LOCK, -999, pause);
            }
        }

        /// <summary>
        /// Same mapping as SetSceenState, but reported with the SECURE_STATE reason.
        /// </summary>
        public void SetSecureState(int secureState)
        {
            if (LocalSocketClientHelper.Instance.GetAbility("com.meldaria.screen_control"))
            {
                bool pause = false;
                if (secureState == 0)
                {
                    pause = true;
                }
                displayStateChangeEvent?.Invoke(DISPLAY_STATE_CHANGE_REASON.SECURE_STATE, -999, pause);
            }
        }

        /// <summary>
        /// The bool read from the socket frame is passed through unchanged.
        /// </summary>
        public void SetOpenApResult(bool state)
        {
            Log.D("SetOpenApResult state:{0}", state);
            onOpenApResultCallbackEvent?.Invoke(state);
        }
    }
}
