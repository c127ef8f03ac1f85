/*
 * Holds a lazily created singleton that takes the shared native TccpLib from TccpLibHelper, and
 * declares a drag callback delegate whose two strings are marshalled as LPTStr.
 */
using System.Runtime.InteropServices;
using ObreRen.Message;
using ObreRen.Utils;
using static VelroRen.Module.PreviewEngine;

namespace VelroRen.Module
{
    /**
     * 处理dll里的所有callback事件
     * */
    public class TccpLibDelegateHelper
    {

        /// <summary>
        /// LPTStr marshals each string as a platform TCHAR string, which is Unicode on Windows.
        /// </summary>
        public delegate void OnDragEventCallback([MarshalAs(UnmanagedType.LPTStr)] string dragInfo, [MarshalAs(UnmanagedType.LPTStr)] string packageName);

        private OnDragEventCallback dragCb;

        public void callback01(string dragInfo, string packageName)
        {
            // Shows a modal message box with both strings joined by a comma, then logs them. The
            // message box blocks the calling thread until it is closed.
            System.Windows.MessageBox.Show(dragInfo + "," + packageName);
            ObreRen.Utils.Log.D("dragInfo!!!!!: {0}, packageName: {1}", dragInfo, packageName);
        }

        private static TccpLibDelegateHelper _instance = null;

        private static readonly object obj = new object();

        public static TccpLibDelegateHelper Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from
                // creating two instances.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TccpLibDelegateHelper();
                        }
                    }
                }
                return _instance;
            }
        }


        private ObreRen.CsharpInterop.TccpLib _tccpLib;

        private TccpLibDelegateHelper()
        {
            // Reuses TccpLibHelper's wrapper instead of constructing another one, so both helpers
            // act on the same object. This also creates TccpLibHelper's singleton if it does not
            // exist yet.
            _tccpLib = TccpLibHelper.Instance.TccpLibInstance();
        }

    }
}
