using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObreRen.Utils
{
    /// <summary>
    /// Sizes of the primary screen in device pixels and the scales the windows use to turn them
    /// into WPF units (DIPs): GetCurrentScale is DIPs per pixel (96 / DPI), GetCurrentDpiScaleByWidth
    /// its inverse; the width and height scales compare the screen with the 1920x1080 layout the
    /// window sizes were drawn for.
    /// </summary>
    public static class ScreenHelper
    {
        private const double DESIGN_WIDTH = 1920d;
        private const double DESIGN_HEIGHT = 1080d;

        private static double dpi = 96d;

        /// <summary>
        /// Reads the system DPI once; a DPI change takes a new sign-in, which restarts the process.
        /// </summary>
        public static void Init()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpi = graphics.DpiX;
            }
            Log.D("ScreenHelper Init dpi:{0} screen:{1}x{2}", dpi, GetScreenWidth(), GetScreenHeight());
        }

        public static double GetCurrentScale()
        {
            return 96d / dpi;
        }

        public static double GetCurrentDpiScaleByWidth()
        {
            return dpi / 96d;
        }

        public static double GetScreenWidth()
        {
            return Screen.PrimaryScreen.Bounds.Width;
        }

        public static double GetScreenHeight()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }

        public static double GetTaskbarHeight()
        {
            return Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
        }

        public static double GetWidthScale()
        {
            return GetScreenWidth() * GetCurrentScale() / DESIGN_WIDTH;
        }

        public static double GetHeightScale()
        {
            return GetScreenHeight() * GetCurrentScale() / DESIGN_HEIGHT;
        }
    }
}
