/*
 * Shows a topmost, click-through window the size of the screen that runs an OLE file drag out of
 * the app, with a thumbnail and a count badge following the cursor, and reports the folder where
 * the user dropped it. ShowWindow closes any open instance, stores the item data and the callback,
 * and shows the new window. Once its content renders, a DragWatcher creates a hidden marker file
 * in the temp folder and offers that file as the dragged item. Watchers on each existing logical
 * drive see the marker arrive at the target. After the drag ends, the window closes, sends a
 * messenger notice and passes the drop folder to OnDragDrop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using ObreRen.Utils;
using VelroRen.Module.TCCP.Models.Local;

namespace VelroRen.Views
{
	public partial class DragDropTopWindow : Window
	{
		public DragDropTopWindow()
		{
			InitializeComponent();

			// The extended style can only be set once the native handle exists. OR-ing in
			// WS_EX_TRANSPARENT keeps the current style bits and lets mouse input pass through
			// this full-screen window to whatever lies beneath it.
			SourceInitialized += (d, e) =>
			{
				IntPtr handle = (new WindowInteropHelper(this)).Handle;
				uint exStyle = GetWindowLong(handle, GWL_EXSTYLE);
				SetWindowLong(handle, GWL_EXSTYLE, exStyle | WS_EX_TRANSPARENT);
			};
			Loaded += DragDropTopWindow_Loaded;
			ContentRendered += DragDropTopWindow_ContentRendered;
		}

		/// <summary>
		/// The handler receives the model, package name and file info JSON exactly as they were
		/// given to ShowWindow. It also receives the drop folder, written with forward slashes and
		/// ending in a slash.
		/// </summary>
		public delegate void DragDropEvent(DragEventModel model, string packageName, string fileInfoJson, string dropPath);

		public event DragDropEvent OnDragDrop;
		// Const
		private const int WS_EX_TRANSPARENT = 0x00000020;
		private const int GWL_EXSTYLE = (-20);
		private const int MOUSEEVENTF_MOVE = 0x0001;
		[DllImport("user32")]
		private static extern uint SetWindowLong(IntPtr hwnd, int nIndex, uint dwNewLong);
		[DllImport("user32")]
		private static extern uint GetWindowLong(IntPtr hwnd, int nIndex);

		// APIs
		[DllImport("user32.dll")]
		private static extern void GetCursorPos(ref PInPoint p);
		[DllImport("user32")]
		private static extern int mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

		// Variable
		DragAdorner myAdornment;
		/// <summary>
		/// GetCursorPos fills this on each give-feedback callback, in screen pixel coordinates.
		/// </summary>
		PInPoint pointRef;

		public double phoneWindowWidth;
		public double phoneWindowHeight;
		public double phoneWindowLeft;
		public double phoneWindowTop;

		public DragEventModel model;
		public string packageName;
		public string fileInfoJson;
		public string tempDropFilePath;

		// Instance StartDrag
		// phoneWindow All content
		public static void ShowWindow(
			double width,
			double height,
			double left,
			double top,
			DragEventModel model,
			string packageName,
			DragDropEvent onDragDrop,
			string fileInfoJson)
		{
			// Only one drag window exists at a time: the static instance is closed before a new
			// one replaces it.
			if (window != null)
			{
				window.Close();
				window = null;
			}
			window = new DragDropTopWindow();
			window.Topmost = true;
			window.WindowStartupLocation = WindowStartupLocation.Manual;

			window.phoneWindowWidth = width;
			window.phoneWindowHeight = height;
			window.phoneWindowTop = top;
			window.phoneWindowLeft = left;

			// phoneWindow Data
			window.model = model;
			window.packageName = packageName;
			// OnDrap ==> PhoneWindow.DragDropEvent
			window.OnDragDrop = onDragDrop;

			// The window is sized to the screen and shifted 100 units up and left, so its area
			// reaches past the top-left corner of the screen.
			window.Width = ScreenHelper.GetScreenWidth();
			window.Height = ScreenHelper.GetScreenHeight();
			window.Left = -100;
			window.Top = -100;

			window.fileInfoJson = fileInfoJson;

			window.Show();

			// The path is built from the TEMP variable, the first item's name and ".in". The file
			// is created empty only if it is absent. An empty contents list throws at this line.
			window.tempDropFilePath = Environment.GetEnvironmentVariable("TEMP") + model.contents[0].name + ".in";
			if (!File.Exists(window.tempDropFilePath))
			{
				File.Create(window.tempDropFilePath).Close();
			}
		}

		static DragDropTopWindow window;
		bool dropInPhoneWindow = true;

		/// <summary>
		/// Runs the whole drag synchronously. DoDragDrop blocks until the user drops or cancels.
		/// Only then are the watcher, the adorner and the window torn down, in that order.
		/// </summary>
		private void DragDropTopWindow_ContentRendered(object sender, EventArgs e)
		{
			var layer = AdornerLayer.GetAdornerLayer(RootView);
			myAdornment = new DragAdorner(layer, model);

			layer.Add(myAdornment);

			var data = new DataObject();
			DragWatcher dragWatcher = new DragWatcher();
			// The marker name is the first item's name plus ".temp". For example, "photo.jpg"
			// gives "photo.jpg.temp" in the temp folder, and that path is what the drop target
			// receives.
			dragWatcher.Start(model.contents[0].name + ".temp");

			string[] files = new string[] { dragWatcher.DradSourceFullName };
			string dropPath = "";

			data.SetData(DataFormats.FileDrop, files);
			// GiveFeedback fires again and again during the drag, and each call moves the adorner
			// to the cursor.
			DragDrop.AddGiveFeedbackHandler(this, DragDropTopWindow_PreviewGiveFeedback);
			try
			{
				// A synthetic one-pixel relative mouse move is sent just before the drag begins.
				mouse_event(MOUSEEVENTF_MOVE, 1, 1, 0, 0);

				DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

				// The short sleep gives the watcher time to report the Created event before it is
				// disposed; once the marker has left the temp folder, the Created event is awaited
				// for up to a second.
				Thread.Sleep(20);
				// If the marker is still in the temp folder, the drop did not move it and no wait
				// happens. Otherwise SpinUntil returns as soon as IsDropping turns true, or after
				// 1000 ms.
				if (!File.Exists(dragWatcher.DradSourceFullName))
				{
					SpinWait.SpinUntil(() => dragWatcher.IsDropping, 1000);
				}
				Thread.MemoryBarrier();
				// Disposing the watcher also deletes the file that arrived at DropPath and the
				// temp marker, so no marker is left at the target.
				dragWatcher.Dispose();

				layer.Remove(myAdornment);

				window?.Close();

				// This message is sent after every drag that gets this far, whether it was dropped
				// or cancelled.
				Messenger.Default.Send(true, "AllowPhoneWindowDragDrop");

				if (dragWatcher.IsDropping)
				{
					// For example, a DropPath of "D:\Work\photo.jpg.temp" becomes "D:/Work/".
					dropPath = Path.GetDirectoryName(dragWatcher.DropPath);
					dropPath = dropPath.Replace('\\', '/');
					dropPath += "/";

					OnDragDrop?.Invoke(model, packageName, fileInfoJson, dropPath);
				}
			}
			catch (Exception ex)
			{
				// An exception is only logged. Any cleanup steps after the failing step in the try
				// block do not run.
				Log.ETccp("do drag drop error: {0}", ex);
			}
		}

		private void DragDropTopWindow_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void DragDropTopWindow_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			try
			{
				// Get Cursor Point
				GetCursorPos(ref pointRef);
				// The cursor's screen position plus CenterOffset (-144,-144) is converted to
				// window coordinates. For example, a cursor at (500,400) maps to screen point
				// (356,256) before the conversion.
				var point = this.PointFromScreen(pointRef.GetPoint(myAdornment.CenterOffset));

				// Arrange with the adorner's desired size puts its top-left corner at that point.
				myAdornment.Arrange(new Rect(point, myAdornment.DesiredSize));
			}
			catch (Exception ex)
			{
				Log.ETccp("PreviewGiveFeedback error: {0}", ex);
			}
		}

		/// <summary>
		/// Draws the drag preview: the first item's thumbnail at 96×96, with a round blue badge at
		/// its top-right corner showing the number of items.
		/// </summary>
		private class DragAdorner : Adorner
		{
			public Rect iconRect = new Rect(0, 0, PREVIEW_WIDTH, PREVIEW_HEIGHT);
			/// <summary>
			/// The badge is 20×20 at x=78, y=-10. It overhangs the icon's top edge and reaches two
			/// units past its right edge (78+20=98).
			/// </summary>
			public Rect badgeRect = new Rect(PREVIEW_WIDTH - 18, -10, 20, 20);
			/// <summary>
			/// Integer arithmetic gives -96*3/2 = -144 on both axes. The feedback handler adds this
			/// offset to the cursor position.
			/// </summary>
			public Point CenterOffset;
			public const int PREVIEW_WIDTH = 96;
			public const int PREVIEW_HEIGHT = 96;

			public BitmapImage image;
			FormattedText text;
			Point textPoint;
			SolidColorBrush badgeBrush = new SolidColorBrush(Color.FromRgb(60, 108, 251));

			// Contain the DragWindows except the dragDrop image
			public DragAdorner(UIElement adornedElement, DragEventModel model)
				: base(adornedElement)
			{
				var imageLists = model.contents;
				// The thumbnail is a Base64 string of encoded image bytes. Invalid Base64 throws a
				// FormatException here.
				byte[] imageBytes = Convert.FromBase64String(imageLists[0].thumbnail);

				image = new BitmapImage();
				image.BeginInit();
				image.StreamSource = new MemoryStream(imageBytes);
				image.EndInit();

				#region DrawIconBedge
				// Build Text
				string totalCount = "";
				// A count of 100 or more shows "99+". Any other count shows its number, which has
				// at most two digits. So the smaller 9-point font applies only to "99+".
				if (imageLists.Count >= 100)
					totalCount = "99+";
				else
					totalCount = imageLists.Count.ToString();

				double fontSize = 13.0;
				if (totalCount.Length >= 3)
					fontSize = 9.0;

				text = new FormattedText(totalCount,
								System.Globalization.CultureInfo.GetCultureInfo("en-us"),
								FlowDirection.LeftToRight,
								new Typeface("Verdana"),
								fontSize, Brushes.White);
				// Get TextPoint
				var centerX = badgeRect.X + badgeRect.Width / 2;
				// The badge centre is (78+10, -10+10) = (88, 0). Subtracting half the text's width
				// and height centres the count on that point.
				var centerY = badgeRect.Y + badgeRect.Height / 2;

				textPoint = new Point(centerX - text.Width / 2, centerY - text.Height / 2);

				#endregion

				// Set default Offsset
				CenterOffset = new Point(-PREVIEW_WIDTH * 3 / 2, -PREVIEW_WIDTH * 3 / 2);
			}

			protected override void OnRender(DrawingContext drawingContext)
			{
				drawingContext.DrawImage(image, iconRect);

				// Corner radii equal to half the width and half the height turn the 20×20
				// rectangle into a circle.
				drawingContext.DrawRoundedRectangle(badgeBrush,
													null,
													badgeRect,
													badgeRect.Width / 2,
													badgeRect.Height / 2);

				drawingContext.DrawText(text, textPoint);
			}
		}

		/// <summary>
		/// Sequential layout with two ints matches the Win32 POINT structure that GetCursorPos
		/// fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct PInPoint
		{
			public int X;
			public int Y;

			public PInPoint(int x, int y)
			{
				X = x;
				Y = y;
			}

			public PInPoint(double x, double y)
			{
				// The casts truncate toward zero: 12.9 becomes 12 and -3.7 becomes -3.
				X = (int)x;
				Y = (int)y;
			}

			public Point GetPoint(double xOffset = 0, double yOffet = 0)
			{
				return new Point(X + xOffset, Y + yOffet);
			}

			public Point GetPoint(Point offset)
			{
				return new Point(X + offset.X, Y + offset.Y);
			}
		}
	}

	/// <summary>
	/// Detects where a drag marker file is dropped. Watchers on each existing logical drive report
	/// the creation of a file with the marker's name anywhere under that drive.
	/// </summary>
	public class DragWatcher : IDisposable
	{
		public bool IsDropping { get; private set; }
		public string DropPath { get; set; }

		public string DradSourceFullName { get; private set; }

		List<FileSystemWatcher> fileSystemWatchers;

		/// <summary>
		/// Start must come before Dispose. It creates the marker, resets IsDropping and DropPath,
		/// and builds the watchers. If Start runs again while watchers exist, the old watchers stay
		/// in place, still filtered on the first name.
		/// </summary>
		public void Start(string dradSourceName)
		{
			DradSourceFullName = Path.GetTempPath() + dradSourceName;
			if (!File.Exists(DradSourceFullName))
			{
				File.Create(DradSourceFullName).Close();
			}

			FileInfo fileInfo = new FileInfo(DradSourceFullName);
			if (fileInfo.Exists)
			{
				// Assigning Hidden replaces the whole attribute set, so the marker carries only
				// the Hidden flag.
				fileInfo.Attributes = FileAttributes.Hidden;
			}

			IsDropping = false;

			DropPath = "";

			if (fileSystemWatchers != null)
			{
				return;
			}

			fileSystemWatchers = new List<FileSystemWatcher>();

			foreach (var drive in Directory.GetLogicalDrives())
			{
				// Drives that are listed but not ready fail Directory.Exists and get no watcher.
				if (!Directory.Exists(drive))
				{
					continue;
				}

				var fileSystemWatcher = new FileSystemWatcher()
				{
					Filter = dradSourceName,
					NotifyFilter = NotifyFilters.FileName,
					IncludeSubdirectories = true,
					Path = drive
				};

				fileSystemWatcher.Created += FileWatcherCreated;

				fileSystemWatcher.EnableRaisingEvents = true;

				fileSystemWatchers.Add(fileSystemWatcher);
			}
		}

		/// <summary>
		/// This runs on a watcher thread. DropPath is written before the barrier and IsDropping
		/// after it, so a reader that sees IsDropping as true also sees the path.
		/// </summary>
		private void FileWatcherCreated(object sender, FileSystemEventArgs args)
		{
			DropPath = args.FullPath;
			Thread.MemoryBarrier();
			IsDropping = true;
		}

		public void Dispose()
		{
			// Before any Start, or after an earlier Dispose, the list is null and nothing is
			// deleted.
			if (fileSystemWatchers == null)
			{
				return;
			}

			foreach (var fileSystemWatcher in fileSystemWatchers)
			{
				fileSystemWatcher.EnableRaisingEvents = false;
				fileSystemWatcher.Created -= FileWatcherCreated;

				fileSystemWatcher.Dispose();
			}

			fileSystemWatchers.Clear();
			fileSystemWatchers = null;
		
			TryDeleteFile(DropPath);
			TryDeleteFile(DradSourceFullName);
		}

		private void TryDeleteFile(string fileName)
		{
			// A missing file returns here, including an empty DropPath when nothing was dropped. A
			// failing delete is ignored.
			if (!File.Exists(fileName))
			{
				return;
			}

			try
			{
				File.Delete(fileName);
			}
			catch
			{
			}
		}
	}
}
