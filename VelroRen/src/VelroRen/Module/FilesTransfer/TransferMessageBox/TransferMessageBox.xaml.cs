/*
 * Shows a small topmost progress window for a batch file transfer, with a direction title, an
 * index/total counter and a progress bar. Shows opens it at item 1. Callers then grow the total
 * with AddNewTask, advance with AutoIncreaseCurrentIndex and move the bar with RefreshProgress.
 * The window keeps a fixed size derived from the screen scale and recomputes it when display
 * settings change. The OK button hides it and cancels the transfer on the in or out helper
 * matching the direction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using Microsoft.Win32;
using ObreRen.Utils;
using static ObreRen.Utils.TransferMessageBoxHelper;
using static VelroRen.Module.FilesTransfer.TransferMessageBox.TransferMessageBox;

namespace VelroRen.Module.FilesTransfer.TransferMessageBox
{
    /// <summary>
    /// TransferMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class TransferMessageBox : Window
    {
        int currentIndex;
        int totalCount;
        IN_OR_OUT _inOrOut;

        public enum DWM_WINDOW_CORNER_PREFERENCE : int
        {
            DWMWCP_DEFAULT,
            /// Don't round the corners
            DWMWCP_DONOTROUND,
            /// Round the corners if appropriate
            DWMWCP_ROUND,
            /// Round the corners if appropriate with a smaller radius
            DWMWCP_ROUNDSMALL
        }

        public enum DWMWINDOWATTRIBUTE : int
        {
            /// WINDOW_CORNER_PREFERENCE - Controls the policy that rounds top-level window corners
            DWMWA_WINDOW_CORNER_PREFERENCE = 33
        }

        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        public delegate void OnCloseEvent();

        public event OnCloseEvent OnCloseCallback;



        public TransferMessageBox(int currentIndex, int totalCount, IN_OR_OUT inOrOut)
        {
            InitializeComponent();
            if (App.isRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            // EnsureHandle creates the native window before Show so that DWM can be asked for
            // small rounded corners. The final size argument, 4 bytes, matches the int-backed
            // enum.
            IntPtr hwnd = new WindowInteropHelper(Window.GetWindow(this)).EnsureHandle();
            DWMWINDOWATTRIBUTE attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
            DWM_WINDOW_CORNER_PREFERENCE attribValue = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUNDSMALL;
            DwmSetWindowAttribute(hwnd, attribute, ref attribValue, sizeof(uint));

            this.ShowInTaskbar = false;
            this.Topmost = true;
            // This is a static event, so the window stays referenced by SystemEvents for as long
            // as the subscription exists; it ends when the window closes.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            Closed += (s, e) => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            InitCurrentSize(ScreenHelper.GetCurrentScale());
            _inOrOut = inOrOut;
            this.currentIndex = currentIndex;
            this.totalCount = totalCount;
            this.SetCurrentIndex(currentIndex, totalCount);
            this.Loaded += TransferMessageBox_Loaded;
            this.Unloaded += TransferMessageBox_Unloaded;
            this.RefreshProgress(0);
        }

        private void TransferMessageBox_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void TransferMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
            // IN shows the FileTransfer_PC2Phone string and OUT shows the FileTransfer_Phone2PC
            // string; any other value leaves the title unchanged.
            switch (_inOrOut)
            {
                case IN_OR_OUT.IN:
                    this.Title.Text = App.CurrentApp.LanguageManager.GetLangString("FileTransfer_PC2Phone");
                    break;
                case IN_OR_OUT.OUT:
                    this.Title.Text = App.CurrentApp.LanguageManager.GetLangString("FileTransfer_Phone2PC");
                    break;
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth());
        }

        private int BASICWIDTH = 468;

        private int BASICHEIGHT = 198;

        /// <summary>
        /// Both dimensions are multiplied by scale and by the GetWidthScale factor; for example,
        /// scale 1.25 with a factor of 1 gives 585 by 247.5. Min and max are pinned to the result
        /// so the user cannot resize the window.
        /// </summary>
        private void InitCurrentSize(double scale)
        {
            var scaleX = ScreenHelper.GetHeightScale();
            var scaleY = ScreenHelper.GetWidthScale();
            this.Width = BASICWIDTH * scale * scaleY;
            this.Height = BASICHEIGHT * scale * scaleY;
            //设置固定大小
            this.MaxHeight = this.Height;
            this.MinHeight = this.Height;
            this.MaxWidth = this.Width;
            this.MinWidth = this.Width;
        }

        /// <summary>
        /// Counting starts at 1, so the first file shows as 1/totalCount.
        /// </summary>
        public static TransferMessageBox Shows(int totalCount, IN_OR_OUT inOrOut)
        {
            var msg = new TransferMessageBox(1, totalCount, inOrOut);
            msg.Show();
            return msg;
        }

        /// <summary>
        /// Adds to the total without resetting the current index; for example, 2/3 becomes 2/5
        /// after AddNewTask(2).
        /// </summary>
        public void AddNewTask(int count)
        {
            this.totalCount += count;
            this.SetCurrentIndex(currentIndex, totalCount);
        }

        public void RefreshProgress(double progress)
        {
            Progress.Value = progress;
        }

        public void AutoIncreaseCurrentIndex()
        {
            currentIndex++;
            SetCurrentIndex(currentIndex, totalCount);
        }

        /// <summary>
        /// Only the displayed text changes. The stored currentIndex and totalCount stay the same,
        /// so the next AutoIncreaseCurrentIndex or AddNewTask redraws from the stored values.
        /// </summary>
        public void SetCurrentIndex(int current, int total)
        {
            this.Message.Text = string.Format("{0}/{1}", current, total);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden rather than closed, so it stays open while the cancel request
            // goes out.
            this.Visibility = Visibility.Hidden;
            switch (_inOrOut)
            {
                case IN_OR_OUT.IN:
                    TCCP.FileTransfer.FileTransferInHelper.Instance.CancelFileTransfer();
                    break;
                case IN_OR_OUT.OUT:
                    TCCP.FileTransfer.FileTransferOutHelper.Instance.CancelFileTransfer();
                    break;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the window be dragged from any point of its client area while the left
            // button is held.
            this.DragMove();
        }
    }
}
