/*
 * Topmost popup that previews a shared image. UpdateImage shows the thumbnail and picks the local
 * target path, and OnProgress shows the download percentage. FileTranSuccess swaps in the
 * downloaded image, puts the file on the clipboard and raises the ImageDownloadComplete change.
 * Buttons and clicks then open the file in its default program or copy it to a location the user
 * chooses. The window is its own DataContext, and its header text depends on
 * FileTransferDispatcher.TypeId holding the request type when the window is built.
 */
namespace SL.FilesTransfer
{
    using global::ObreRen.Constant;
    using global::VelroRen.Module;
    using global::VelroRen.Module.FilesTransfer;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Runtime;
    using System.Runtime.Remoting.Channels;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Converters;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using VelroRen;
    using VelroRen.Utils;
    using ComboBox = System.Windows.Controls.ComboBox;
    using MessageBox = System.Windows.MessageBox;

    public partial class PhotoSharingWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// UpdateImage sets it false and FileTranSuccess sets it true, each raising
		/// PropertyChanged, since the auto-property raises nothing itself.
		/// </summary>
		public bool ImageDownloadComplete { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must match the handler's folder so both compute the same target path.
        /// </summary>
        string FilePath = Environment.GetEnvironmentVariable("TEMP") + @"\PhotoSharingFileTemp.Juv\";


		public PhotoSharingWindow()
		{
			InitializeComponent();
			if (App.isRightToLeft)
			{
				this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
			}
			// Places the window at the lower right of the primary screen, 20 pixels in from the
			// right edge.
			Left = SystemParameters.FullPrimaryScreenWidth - Width - 20;
			Top = SystemParameters.FullPrimaryScreenHeight - Height;
			// A left press that reaches the window starts a drag move, so the borderless area can
			// be used to move it.
			MouseLeftButtonDown += (s, e) =>
			{
				DragMove();
			};
			DataContext = this;
			Topmost = true;

			if (FileTransferDispatcher.TypeId == 6)
            {
				textToBlock.Text = String.Format(App.CurrentApp.LanguageManager.GetLangString("PhotoSharingText2"));
			}
            else
            {
				textToBlock.Text = String.Format(App.CurrentApp.LanguageManager.GetLangString("PhotoSharingText1"));
			}

		}

		public void OnProgress(string fileName, int progress)
		{
			// Shown on the first progress call and hidden again in FileTranSuccess.
			if (!progressPanel.IsVisible)
			{
				progressPanel.Visibility = Visibility.Visible;
			}
			progressTextBlock.Text = progress.ToString() + "%";
		}

		public void FileTranSuccess(string fileName)
		{
			// Only IOException is caught here; any other exception leaves this method.
			try{
                //延迟20毫秒测试解决异常
                Thread.Sleep(20);  
				image.Source = GetBitmapImage(fileName);

                //放入剪贴板
                StringCollection paths = new StringCollection() { fileName };
                // The file goes on the clipboard as a file list, so it is pasted as a file rather
                // than as image data.
                System.Windows.Forms.Clipboard.SetFileDropList(paths);

				ImageDownloadComplete = true;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageDownloadComplete)));
				progressPanel.Visibility = Visibility.Hidden;
			}
            catch(IOException e) { }
		}



		private BitmapImage GetBitmapImage(string imageFile)
		{
			// File.Open with only a mode asks for read-write access with no sharing, so it throws
			// IOException while another handle holds the file. That throw is outside the inner try
			// and reaches the catch in FileTranSuccess.
			using (BinaryReader br = new BinaryReader(System.IO.File.Open(imageFile, FileMode.Open)))
			{
                try
                {
					System.IO.FileInfo fi = new System.IO.FileInfo(imageFile);
					// Reading all bytes and decoding from a MemoryStream with OnLoad caching
					// leaves no handle on the file once the using block ends.
					byte[] bytes = br.ReadBytes((int)fi.Length);
					br.Close();
					BitmapImage bitmapImage = new BitmapImage();
					bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
					bitmapImage.BeginInit();
					bitmapImage.StreamSource = new MemoryStream(bytes);
					bitmapImage.EndInit();
					return bitmapImage;
				}
				catch (Exception e)
                {

                }
            }
			// Reached only when decoding fails, which leaves the image source null.
			return null;
		}

		string shareImageTempFileName;
		string originalName;
		public void UpdateImage(FileTransferRequestInfo requestInfo)
		{
			image.Source = DragAdorner.ConvertImage(requestInfo.contents[0].thumbnail);
			ImageDownloadComplete = false;
			string targetFileName = FilePath + requestInfo.contents[0].name;
			// A path outside the folder stores null, and File.Exists(null) returns false, so every
			// open and save action below then does nothing.
			shareImageTempFileName = IsInsideFolder(targetFileName) ? targetFileName : null;
			originalName = requestInfo.contents[0].name;
			// Raised so bound elements see the flag reset for the new image.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageDownloadComplete)));
		}

		private bool IsInsideFolder(string path)
		{
			try
			{
				string baseFull = Path.GetFullPath(FilePath);
				string full = Path.GetFullPath(path);
				// Same test as in PhotoSharingHandler; the length check also rejects a path equal
				// to the folder itself.
				return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				return false;
			}
		}

		private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Marks the button-up as handled so elements above the text block do not process it
			// too.
			e.Handled = true;
			try
			{
				if (System.IO.File.Exists(shareImageTempFileName))
				{
					// UseShellExecute opens the file in the program registered for its type.
					Process.Start(new ProcessStartInfo
					{
						FileName = shareImageTempFileName,
						UseShellExecute = true
					});
				}
			}catch { }
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			if (!System.IO.File.Exists(shareImageTempFileName))
			{
				return;
			}
			try
			{
				SaveFileDialog dialog = new SaveFileDialog
				{
					Filter = "Image files (*.png;*.jpeg)|*.png;*.jpeg|All files (*.*)|*.*",
					DefaultExt = Path.GetExtension(originalName),
					FileName = originalName
				};
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					string savePath = dialog.FileName;
					// Overwrites any existing file at the chosen path.
					System.IO.File.Copy(shareImageTempFileName, savePath, true);
					// Explorer opens with the saved file selected; the window closes only after
					// that explorer process exits.
					Process fileExplorerOpenProcess = System.Diagnostics.Process.Start(@"explorer", $@"/select,""{savePath}""");
					fileExplorerOpenProcess.WaitForExit();
					Close();
				}
			}catch { }
		}


		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Clicks on the grid do nothing until FileTranSuccess has set the flag.
			if (!ImageDownloadComplete)
			{
				return;
			}
			try
			{
				if (System.IO.File.Exists(shareImageTempFileName))
				{
					Process.Start(new ProcessStartInfo
					{
						FileName = shareImageTempFileName,
						UseShellExecute = true
					});
				}
			}catch { }
		}

        public Action OnClose { get; set; }

        public void FileTransferBegin()
        {
            Activate();
        }

        public void UpdateTransferFile()
        {
            UpdateImage(null);
		}

		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			try
			{
				// Unlike the grid click, this opens the file without checking
				// ImageDownloadComplete.
				if (System.IO.File.Exists(shareImageTempFileName))
				{
					Process.Start(new ProcessStartInfo
					{
						FileName = shareImageTempFileName,
						UseShellExecute = true
					});
				}
			}
			catch { }
        }
	}
}
