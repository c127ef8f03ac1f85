/*
 * Shows a reusable topmost notice near the bottom right of the primary screen, reporting how many
 * files went to which phone, titled for either an air copy or an air transfer. ShowBox runs on the
 * UI thread and hides any CopySuccessMB notice and this one. It then waits half a second, creates
 * the single static window on first use and fills its text. The Closing handler turns closes into
 * hides so the instance is reused.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace VelroRen.Module.FilesTransfer.TransferMessageBox
{
    /// <summary>
    /// UserCenter.xaml 的交互逻辑
    /// </summary>
    public partial class UserCenter : Window
    {
        public static UserCenter msgBox;
        public UserCenter()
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

        public static void ShowBox(bool isAirCopy, string Phonename, int TransuccessFilenums)
        {
            // Invoke is synchronous, so the caller waits until the text is set, including the 500
            // ms sleep, which runs on the UI thread.
            App.Current.Dispatcher.Invoke(() =>
            {
                CopySuccessMB.msgBox?.Close();
                msgBox?.Close();
                Thread.Sleep(500);
                if (msgBox == null)
                {
                    msgBox = new UserCenter();
                    msgBox.Closing += onClosing;
                }
                if (isAirCopy)
                {
                    initAirCopyText(Phonename, TransuccessFilenums);
                }
                else
                {
                    initAirTransferText(Phonename, TransuccessFilenums);
                }
            });
        }

        private static void onClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            msgBox.Hide();
        }

        /// <summary>
        /// Builds the message by replacing {0} and {1} in the CopyMessage template with a tilde and
        /// splitting on it, so the template must hold both placeholders and no tilde of its own to
        /// give exactly three parts. For Sent {1} files to {0}, the parts are "Sent ", " files to "
        /// and "."; {1} comes first, so the count run is placed first, giving Sent 3 files to
        /// followed by the phone name.
        /// </summary>
        private static void initAirCopyText(string Phonename, int TransuccessFilenums)
        {
            msgBox.AirtransferMessage.Text = App.CurrentApp.LanguageManager.GetLangString("AirCopy");
            var AllText = string.Format(App.CurrentApp.LanguageManager.GetLangString("CopyMessage").Replace("{0}", "~").Replace("{1}", "~"));

            msgBox.Message.Inlines.Clear();

            string[] substr = AllText.Split('~');


            // The count is drawn as a separate Run in #3C6CFB, while the phone name uses default
            // formatting.
            Run r2 = new Run
            {

                Foreground = (Brush)new BrushConverter().ConvertFromString("#3C6CFB")
            };

            r2.Text = TransuccessFilenums.ToString();

            string template = App.CurrentApp.LanguageManager.GetLangString("CopyMessage");
            bool countFirst = template.IndexOf("{1}") < template.IndexOf("{0}");
            Inline first = countFirst ? (Inline)r2 : new Run(Phonename);
            Inline second = countFirst ? (Inline)new Run(Phonename) : r2;

            msgBox.Message.Inlines.Add(substr[0].ToString());
            msgBox.Message.Inlines.Add(first);
            msgBox.Message.Inlines.Add(substr[1].ToString());
            msgBox.Message.Inlines.Add(second);
            msgBox.Message.Inlines.Add(substr[2].ToString());

            msgBox.Activate();
            msgBox.Show();
        }

        private static void initAirTransferText(string Phonename, int TransuccessFilenums)
        {
            // Same layout as initAirCopyText and the same CopyMessage template; only the header
            // text differs, Airtransfer instead of AirCopy.
            msgBox.AirtransferMessage.Text = App.CurrentApp.LanguageManager.GetLangString("Airtransfer");
            var AllText = string.Format(App.CurrentApp.LanguageManager.GetLangString("CopyMessage").Replace("{0}", "~").Replace("{1}", "~"));

            msgBox.Message.Inlines.Clear();

            string[] substr = AllText.Split('~');


            Run r2 = new Run
            {

                Foreground = (Brush)new BrushConverter().ConvertFromString("#3C6CFB")
            };

            r2.Text = TransuccessFilenums.ToString();

            string template = App.CurrentApp.LanguageManager.GetLangString("CopyMessage");
            bool countFirst = template.IndexOf("{1}") < template.IndexOf("{0}");
            Inline first = countFirst ? (Inline)r2 : new Run(Phonename);
            Inline second = countFirst ? (Inline)new Run(Phonename) : r2;

            msgBox.Message.Inlines.Add(substr[0].ToString());
            msgBox.Message.Inlines.Add(first);
            msgBox.Message.Inlines.Add(substr[1].ToString());
            msgBox.Message.Inlines.Add(second);
            msgBox.Message.Inlines.Add(substr[2].ToString());
            msgBox.Activate();
            msgBox.Show();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
