using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObreRen.Utils;

namespace VelroRen.Utils
{
    /// <summary>
    /// Global low-level mouse hook (user32 WH_MOUSE_LL). Every move and every left or right button
    /// press or release anywhere on the screen raises MouseMoveEvent with screen coordinates in
    /// device pixels; Delta carries MOUSE_DOWN or MOUSE_UP for a button, 0 for a move.
    /// </summary>
    public class MouseHook
    {
        public const int MOUSE_DOWN = 1;
        public const int MOUSE_UP = 2;

        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEPOINT
        {
            public int X;
            public int Y;

            public MOUSEPOINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public MOUSEPOINT pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out MOUSEPOINT lpPoint);

        /// <summary>
        /// Fills a Rectangle with the RECT fields in order, so Left is the window's left edge.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out System.Drawing.Rectangle lpRect);

        public delegate void MouseMoveHandler(MouseEventArgs e);
        public event MouseMoveHandler MouseMoveEvent;

        public static MouseHook Instance { get; } = new MouseHook();

        private IntPtr hookHandle = IntPtr.Zero;
        // Kept in a field so the delegate handed to user32 is not collected.
        private readonly PhoneWindowWinApi.HookProc hookProc;

        private MouseHook()
        {
            hookProc = HookCallback;
        }

        public void SetHook()
        {
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }
            using (ProcessModule module = Process.GetCurrentProcess().MainModule)
            {
                hookHandle = PhoneWindowWinApi.SetWindowsHookEx(WH_MOUSE_LL, hookProc, PhoneWindowWinApi.GetModuleHandle(module.ModuleName), 0);
            }
            Log.D("MouseHook SetHook {0}", hookHandle);
        }

        public void UnHook()
        {
            if (hookHandle != IntPtr.Zero)
            {
                PhoneWindowWinApi.UnhookWindowsHookEx(hookHandle);
                hookHandle = IntPtr.Zero;
            }
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                MouseButtons button = MouseButtons.None;
                int delta = 0;
                switch ((int)wParam)
                {
                    case WM_LBUTTONDOWN: button = MouseButtons.Left; delta = MOUSE_DOWN; break;
                    case WM_LBUTTONUP: button = MouseButtons.Left; delta = MOUSE_UP; break;
                    case WM_RBUTTONDOWN: button = MouseButtons.Right; delta = MOUSE_DOWN; break;
                    case WM_RBUTTONUP: button = MouseButtons.Right; delta = MOUSE_UP; break;
                    case WM_MOUSEMOVE: break;
                    default: return PhoneWindowWinApi.CallNextHookEx(hookHandle, nCode, wParam, lParam);
                }
                MSLLHOOKSTRUCT info = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                MouseMoveEvent?.Invoke(new MouseEventArgs(button, delta == MOUSE_DOWN ? 1 : 0, info.pt.X, info.pt.Y, delta));
            }
            return PhoneWindowWinApi.CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }
    }
}
