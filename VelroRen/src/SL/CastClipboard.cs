using System;
using System.Windows;
using System.Windows.Threading;
using ObreRen.Utils;
using VelroRen.Module;

namespace SL
{
    /// <summary>
    /// Keeps the text clipboard of the PC and the phone alike while casting: text the phone copies
    /// is put on the PC clipboard, text copied on the PC is sent to the phone.
    /// </summary>
    public class CastClipboard
    {
        public static CastClipboard Instance { get; } = new CastClipboard();

        private DispatcherTimer timer;
        private string lastText;

        private CastClipboard() { }

        /// <summary>
        /// Called on every connect; the first call starts the sync, later ones do nothing.
        /// </summary>
        public void Run()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (timer != null)
                {
                    return;
                }
                lastText = Clipboard.ContainsText() ? Clipboard.GetText() : null;
                TccpLibCallbackHelper.Instance.AdClipboardContentEventCallback += OnPhoneClipboard;
                // WPF raises no clipboard-changed event; the clipboard is read once a second.
                timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                timer.Tick += (s, e) => CheckPcClipboard();
                timer.Start();
            });
        }

        private void OnPhoneClipboard(string content)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                lastText = content;
                try
                {
                    Clipboard.SetText(content ?? "");
                }
                catch (Exception ex)
                {
                    // Another program holds the clipboard; this text from the phone is dropped.
                    Log.E("CastClipboard write fail {0}", ex.Message);
                }
            });
        }

        private void CheckPcClipboard()
        {
            try
            {
                string text = Clipboard.ContainsText() ? Clipboard.GetText() : null;
                if (text == null || text == lastText)
                {
                    return;
                }
                lastText = text;
                TccpLibHelper.Instance.SetClipboardContent(text);
            }
            catch (Exception ex)
            {
                // Another program holds the clipboard for a moment; the next tick reads it.
                Log.E("CastClipboard read fail {0}", ex.Message);
            }
        }
    }
}
