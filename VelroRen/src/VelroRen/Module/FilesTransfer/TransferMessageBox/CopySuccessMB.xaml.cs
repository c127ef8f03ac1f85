/*
 * Shows a single reusable, topmost notice near the bottom right of the primary screen after a copy
 * succeeds. ShowBox hides any UserCenter notice and this one, waits half a second, creates the
 * window only on first use, and then shows and activates it. The Closing handler cancels every
 * close of that instance and hides it instead, so the static window stays usable.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ObreRen.Utils;

namespace VelroRen.Module.FilesTransfer.TransferMessageBox
{
    /// <summary>
    /// CopySuccessMB.xaml 的交互逻辑
    /// </summary>
    public partial class CopySuccessMB : Window
    {
        public static CopySuccessMB msgBox;
        public CopySuccessMB()
        {
            InitializeComponent();
            if (App.isRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            this.Topmost = true;
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Left = SystemParameters.FullPrimaryScreenWidth - this.Width - 5;
            this.Top = SystemParameters.FullPrimaryScreenHeight - this.Height + 10;

        }

        public static void ShowBox()
        {
            UserCenter.msgBox?.Close();
            msgBox?.Close();
            // Sleep blocks the calling thread for 500 ms before the window reappears.
            Thread.Sleep(500);
            if (msgBox == null)
            {
                msgBox = new CopySuccessMB();
                msgBox.Closing += onClosing;
            }
            msgBox.Show();
            msgBox.Activate();
        }

        private static void onClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            msgBox.Hide();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
