/*
 * A single shared helper owns one ExtendScreenLib object and stands between it and the rest of the
 * app. Outgoing screen operations (create, reset config, destroy, rotate, pause, resume) are
 * logged and then forwarded with their arguments unchanged. Results coming back from the library
 * go to private handlers, which log them and raise this class's public events. No handler is
 * connected to the library until ExtendScreenLibInstanceCb runs, so callers should subscribe to
 * the events and call it before starting operations whose results they need. The ctx value is
 * passed through untouched in both directions.
 */
using ObreRen.Utils;

namespace VelroRen.Module
{
    public class ExtendScreenLibHelper
    {
        /// <summary>
        /// Created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static ExtendScreenLibHelper _instance = null;

        private ExtendScreenLib _extendScreenLib;

        /// <summary>
        /// Used only to guard the creation of _instance, not the library calls.
        /// </summary>
        private static readonly object obj = new object();

        /// <summary>
        /// Private, so Instance is the only way to get a helper, and so only one ExtendScreenLib is
        /// built through this class.
        /// </summary>
        private ExtendScreenLibHelper()
        {
            this._extendScreenLib = new ExtendScreenLib();
        }

        public static ExtendScreenLibHelper Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops a
                // second object being built when two threads both pass the outer check before
                // either takes the lock.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ExtendScreenLibHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gives callers direct access to the wrapped library, which bypasses the logging in the
        /// proxy methods.
        /// </summary>
        public ExtendScreenLib ExtendScreenLibInstance()
        {
            return this._extendScreenLib;
        }

        /// <summary>
        /// Each call builds new handler delegates and passes all of them to the library again.
        /// </summary>
        public void ExtendScreenLibInstanceCb()
        {
            this.RegisterCallbacks();
        }

        /// <summary>
        /// Every event is raised with ?. in its handler, so a result that arrives while an event
        /// has no subscribers is logged and then dropped.
        /// </summary>
        public event OnPauseListenerEvent OnPauseListener;
        public event OnResumeListenerEvent OnResumeListener;
        public event OnRotateListenerEvent OnRotateListener;
        /// <summary>
        /// Raised from the library's screen-disconnect notification with a screen id, not from the
        /// destroy result. That destroy result goes to OnDestroyScreenCallback instead.
        /// </summary>
        public event OnDestoryListenerEvent OnDestoryListener;
        public event OnExtendModeListenerEvent OnExtendModeListener;
        
        public event OnCreateScreenCallbackEvent OnCreateScreenCallback;
        public event OnResetScreenCallbackEvent OnResetScreenCallback;
        public event OnDestroyScreenCallbackEvent OnDestroyScreenCallback;
       

        public delegate void OnPauseListenerEvent(int result, long ctx);
        public delegate void OnResumeListenerEvent(int result, long ctx);
        public delegate void OnRotateListenerEvent(int result, long ctx);
        public delegate void OnDestoryListenerEvent(long id);
        public delegate void OnExtendModeListenerEvent(bool isExtendMode);

        /// <summary>
        /// This is the only result signature that carries an id together with result and ctx.
        /// </summary>
        public delegate void OnCreateScreenCallbackEvent(int result, long id, long ctx);
        public delegate void OnResetScreenCallbackEvent(int result, long ctx);
        public delegate void OnDestroyScreenCallbackEvent(int result, long ctx);

        /// <summary>
        /// Returns nothing. The outcome arrives later through OnCreateScreenCallback, once
        /// callbacks are registered.
        /// </summary>
        public void CreateScreenProxy(int width, int height, int fps, long quality, bool isfirstUse, long ctx,
            bool isExtendMode)
        {
            Log.D(string.Format(
                "ESLib--Creating screen with width: {0}, height: {1}, fps: {2}, quality: {3}, ctx: {4},isExtendMode:{5}",
                width, height, fps, quality, ctx, isExtendMode));
            this._extendScreenLib.CreateScreenProxy(width, height, fps, quality, isfirstUse, ctx, isExtendMode);
        }


        /// <summary>
        /// Takes the same settings as CreateScreenProxy plus the id of an existing screen. Its
        /// result is raised through OnResetScreenCallback.
        /// </summary>
        public void ResetScreenConfigProxy(long id, int width, int height, int fps, long quality, bool isfirstUse,
            long ctx,
            bool isExtendMode)
        {
            Log.D(string.Format(
                    "ESLib--Resetting screen config for ID: {0}, width: {1}, height: {2}, fps: {3}, quality: {4}, ctx: {5},isExtendMode:{6} ",
                    id, width, height, fps, quality, ctx, isExtendMode));

            this._extendScreenLib.ResetScreenConfigProxy(id, width, height, fps, quality, isfirstUse, ctx, isExtendMode);
        }

        public void DestroyScreenProxy(long id, long ctx)
        {
            Log.D(string.Format("ESLib--Destroying screen with ID: {0}, ctx: {1}", id, ctx));
            this._extendScreenLib.DestroyScreenProxy(id, ctx);
        }

        /// <summary>
        /// facing is logged as "direction" and passed to the library as-is. The result is raised
        /// through OnRotateListener.
        /// </summary>
        public void RotationScreenProxy(long id, int facing, long ctx)
        {
            Log.D(string.Format("ESLib--Rotating screen with ID: {0}, direction: {1}, ctx: {2}", id, facing, ctx));
            this._extendScreenLib.RotationScreenProxy(id, facing, ctx);
        }

        public void PauseScreenProxy(long id, long ctx)
        {
            Log.D(string.Format("ESLib--Pausing screen with ID: {0}, ctx: {1}", id, ctx));
            this._extendScreenLib.PauseScreenProxy(id, ctx);
        }

        public void ResumeScreenProxy(long id, long ctx)
        {
            Log.D(string.Format("ESLib--Resuming screen with ID: {0}, ctx: {1}", id, ctx));

            this._extendScreenLib.ResumeScreenProxy(id, ctx);
        }


        /// <summary>
        /// Connects all eight library callbacks. Each setter is independent of the others, so the
        /// order here has no effect on routing.
        /// </summary>
        private void RegisterCallbacks()
        {
            this.SetOnScreenDisconnectCallback();
            this.SetOnScreenExtendModeChangeCallback();
            this.SetPauseScreenCallback();
            this.SetResumeScreenCallback();
            this.SetRotationScreenCallback();
            this.SetDestroyScreenCallback();
            this.SetCreateScreenCallback();
            this.SetResetScreenCallback();
        }

        private void SetOnScreenDisconnectCallback()
        {
            OnScreenDisconnectListener listener = new OnScreenDisconnectListener(this.ScreenDisconnectCallback);
            this._extendScreenLib.SetOnScreenDisconnectCallback(listener);
        }

        private void SetOnScreenExtendModeChangeCallback()
        {
            OnScreenExtendModeChangeListener listener = new OnScreenExtendModeChangeListener(ScreenExtendModeChangeCallback);
            this._extendScreenLib.SetOnScreenExtendModeCallback(listener);
        }

        private void ScreenDisconnectCallback(long id)
        {
            // Uses Log.D's format-and-arguments overload rather than string.Format like the proxy
            // methods do.
            Log.D("ESLib--ScreenDisconnectCallback id:{0}", id);
            this.OnDestoryListener?.Invoke(id);
        }

        private void ScreenExtendModeChangeCallback(bool isExtendMode)
        {
            Log.D("ESLib--ScreenExtendModeChangeCallback id:{0}", isExtendMode);
            this.OnExtendModeListener?.Invoke(isExtendMode);
        }

        private void SetPauseScreenCallback()
        {
            OnPauseScreenCallback callback = new OnPauseScreenCallback(this.PauseScreenCallback);
            this._extendScreenLib.SetPauseScreenCallback(callback);
        }

        private void PauseScreenCallback(int result, long ctx)
        {
            Log.D("ESLib--PauseScreenCallback result:{0} ctx:{1}", result, ctx);
            this.OnPauseListener?.Invoke(result, ctx);
        }

        private void SetResumeScreenCallback()
        {
            OnResumeScreenCallback callback = new OnResumeScreenCallback(this.ResumeScreenCallback);
            this._extendScreenLib.SetResumeScreenCallback(callback);
        }

        private void ResumeScreenCallback(int result, long ctx)
        {
            Log.D("ESLib--ResumeScreenCallback result:{0} ctx:{1}", result, ctx);
            this.OnResumeListener?.Invoke(result, ctx);
        }

        private void SetRotationScreenCallback()
        {
            OnRotationScreenCallback callback = new OnRotationScreenCallback(this.RotateScreenCallback);
            this._extendScreenLib.SetRotationScreenCallback(callback);
        }

        private void RotateScreenCallback(int result, long ctx)
        {
            Log.D("ESLib--RotateScreenCallback result:{0} ctx:{1}", result, ctx);
            this.OnRotateListener?.Invoke(result, ctx);
        }

        private void SetDestroyScreenCallback()
        {
            OnDestroyScreenCallback callback = new OnDestroyScreenCallback(this.DestroyScreenCallback);
            this._extendScreenLib.SetDestroyScreenCallback(callback);
        }

        /// <summary>
        /// Reports the result of a DestroyScreenProxy request, keyed only by ctx.
        /// </summary>
        private void DestroyScreenCallback(int result, long ctx)
        {
            Log.D("ESLib--DestroyScreenCallback result:{0} ctx:{1}", result, ctx);
            this.OnDestroyScreenCallback?.Invoke(result, ctx);
        }

        private void SetCreateScreenCallback()
        {
            OnCreateScreenCallback callback = new OnCreateScreenCallback(this.CreateScreenCallback);
            this._extendScreenLib.SetCreateScreenCallback(callback);
        }

        /// <summary>
        /// Forwards the id from the library unchanged alongside result and ctx.
        /// </summary>
        private void CreateScreenCallback(int result, long id, long ctx)
        {
            Log.D("ESLib--CreateScreenCallback result:{0} id:{1} ctx:{2}", result, id, ctx);
            this.OnCreateScreenCallback?.Invoke(result, id, ctx);
        }


        private void SetResetScreenCallback()
        {
            OnResetScreenCallback callback = new OnResetScreenCallback(this.ResetScreenCallback);
            this._extendScreenLib.SetResetScreenCallback(callback);
        }

        /// <summary>
        /// Reports the result of ResetScreenConfigProxy through OnResetScreenCallback.
        /// </summary>
        private void ResetScreenCallback(int result, long ctx)
        {
            Log.D("ESLib--ResetScreenCallback result:{0} ctx:{1}", result, ctx);

            this.OnResetScreenCallback?.Invoke(result, ctx);
        }
    }
}
