using System.Windows;
using System.Windows.Controls;
using VelroRen.Module.TCCP.FileTransfer;

namespace SL.Views
{
    /// <summary>
    /// Small top-most window with the file being received, its progress and a cancel button.
    /// </summary>
    public class FileTransferProgressWindow : Window
    {
        private readonly TextBlock fileText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly ProgressBar progressBar = new ProgressBar { Height = 6, Maximum = 100 };

        public FileTransferProgressWindow()
        {
            Width = 320;
            SizeToContent = SizeToContent.Height;
            Topmost = true;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button cancel = new Button { Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(12, 2, 12, 2) };
            cancel.Click += (s, e) => FileTransferOutHelper.Instance.CancelFileTransfer();
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(fileText);
            panel.Children.Add(progressBar);
            panel.Children.Add(cancel);
            Content = panel;
        }

        public void SetProgress(string fileName, int progress)
        {
            fileText.Text = fileName;
            progressBar.Value = progress;
        }
    }
}
