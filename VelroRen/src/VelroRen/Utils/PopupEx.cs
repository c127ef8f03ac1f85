using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using ObreRen.Utils;

namespace VelroRen.Utils
{
    /// <summary>
    /// A Popup whose window follows the top-most state of the phone window it belongs to; a plain
    /// WPF Popup is always top-most.
    /// </summary>
    public class PopupEx : Popup
    {
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        // SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE
        private const int SWP_FLAGS = 0x0001 | 0x0002 | 0x0010;

        public static readonly DependencyProperty TopmostProperty = DependencyProperty.Register(
            "Topmost", typeof(bool), typeof(PopupEx), new PropertyMetadata(false, (d, e) => ((PopupEx)d).ApplyTopmost()));

        public bool Topmost
        {
            get { return (bool)GetValue(TopmostProperty); }
            set { SetValue(TopmostProperty, value); }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            ApplyTopmost();
        }

        private void ApplyTopmost()
        {
            if (Child == null || !(PresentationSource.FromVisual(Child) is HwndSource source))
            {
                return;
            }
            PhoneWindowWinApi.SetWindowPos(source.Handle, Topmost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_FLAGS);
        }
    }
}
