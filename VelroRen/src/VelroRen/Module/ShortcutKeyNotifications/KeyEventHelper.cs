using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObreRen.Utils;

namespace VelroRen.Module.ShortcutKeyNotifications
{
    /// <summary>
    /// Global low-level keyboard hook (user32 WH_KEYBOARD_LL). Each key press and release is
    /// raised by name as the shortcut table writes keys: "Ctrl", "Shift", "Alt", "Esc",
    /// "Backspace", "Enter", "F9", "S", "5", and arrows wrapped in U+200E marks.
    /// </summary>
    public class KeyEventHelper
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        public delegate void KeyDownEventHandler(string keyData);
        public delegate void KeyUpEventHandler(string keyData);

        public event KeyDownEventHandler KeyDownEvent;
        public event KeyUpEventHandler KeyUpEvent;

        public static KeyEventHelper Instance { get; } = new KeyEventHelper();

        private IntPtr hookHandle = IntPtr.Zero;
        // Kept in a field so the delegate handed to user32 is not collected.
        private readonly PhoneWindowWinApi.HookProc hookProc;

        private KeyEventHelper()
        {
            hookProc = HookCallback;
        }

        public void Start()
        {
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }
            using (ProcessModule module = Process.GetCurrentProcess().MainModule)
            {
                hookHandle = PhoneWindowWinApi.SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, PhoneWindowWinApi.GetModuleHandle(module.ModuleName), 0);
            }
            Log.D("KeyEventHelper Start {0}", hookHandle);
        }

        public void Stop()
        {
            if (hookHandle != IntPtr.Zero)
            {
                PhoneWindowWinApi.UnhookWindowsHookEx(hookHandle);
                hookHandle = IntPtr.Zero;
            }
        }

        private static string GetKeyName(Keys key)
        {
            switch (key)
            {
                case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey: return "Ctrl";
                case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey: return "Shift";
                case Keys.Menu: case Keys.LMenu: case Keys.RMenu: return "Alt";
                case Keys.Escape: return "Esc";
                case Keys.Back: return "Backspace";
                case Keys.Enter: return "Enter";
                case Keys.Up: return "\u200E↑\u200E";
                case Keys.Down: return "\u200E↓\u200E";
                case Keys.Left: return "\u200E←\u200E";
                case Keys.Right: return "\u200E→\u200E";
            }
            if (key >= Keys.D0 && key <= Keys.D9)
            {
                return ((char)('0' + (key - Keys.D0))).ToString();
            }
            return key.ToString();
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                string keyName = GetKeyName((Keys)Marshal.ReadInt32(lParam));
                int message = (int)wParam;
                if (message == WM_KEYDOWN || message == WM_SYSKEYDOWN)
                {
                    KeyDownEvent?.Invoke(keyName);
                }
                else if (message == WM_KEYUP || message == WM_SYSKEYUP)
                {
                    KeyUpEvent?.Invoke(keyName);
                }
            }
            return PhoneWindowWinApi.CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }
    }
}
