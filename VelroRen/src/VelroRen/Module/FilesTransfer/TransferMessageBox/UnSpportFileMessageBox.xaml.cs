/*
 * Shows a small, fixed-size, always-on-top notice window whose only button closes it. ShowBox
 * checks the application's open windows and creates and shows a new one only when none of this
 * type is open, so repeated calls keep to a single visible notice. The size comes from base
 * dimensions multiplied by screen scales and is recomputed when display settings change. The
 * subscription to that static system event is removed when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using ObreRen.Utils;
using VelroRen.Module.TCCP.FileTransfer;

namespace VelroRen.Module.FilesTransfer.TransferMessageBox
{
    /// <summary>
    /// UnSpportFileMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class UnSpportFileMessageBox : Window
    {
        public UnSpportFileMessageBox()
        {
            InitializeComponent();
            if (App.isRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            Closed += (s, e) => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            // The first sizing uses GetCurrentScale, while later resizes from display changes use
            // GetCurrentDpiScaleByWidth.
            this.InitCurrentSize(ScreenHelper.GetCurrentScale());
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth());
        }

        private int BASICWIDTH = 426;

        private int BASICHEIGHT = 141;

        private void InitCurrentSize(double scale)
        {
            var scaleX = ScreenHelper.GetHeightScale();
            var scaleY = ScreenHelper.GetWidthScale();
            // Fixed size scaled like TransferMessageBox, e.g. at scale 2 it is 852 × 282.
            this.Width = BASICWIDTH * scale * scaleY;
            this.Height = BASICHEIGHT * scale * scaleY;
            //设置固定大小
            this.MaxHeight = this.Height;
            // Pinning the Min and Max values to the computed size keeps the user from resizing the
            // window.
            this.MinHeight = this.Height;
            this.MaxWidth = this.Width;
            this.MinWidth = this.Width;
        }

        /// <summary>
        /// At most one instance is shown; if one is already open, the call returns without doing
        /// anything.
        /// </summary>
        public static void ShowBox()
        {
            if (GetBasicMessageBox() != null) return;
            var unSpportFileMessageBox = new UnSpportFileMessageBox() { ShowInTaskbar = false, Topmost = true };
            unSpportFileMessageBox.Show();
        }

        /// <summary>
        /// Scans Application.Current.Windows, which must be accessed on the UI thread.
        /// </summary>
        private static UnSpportFileMessageBox GetBasicMessageBox()
        {
            foreach (Window wind in Application.Current.Windows)
            {
                if (wind is UnSpportFileMessageBox)
                {
                    return (UnSpportFileMessageBox)wind;
                }
            }
            return null;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closing ends this instance and runs the Closed handler that unsubscribes. The window
            // also leaves Application.Current.Windows, so a later ShowBox builds a fresh one.
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
