/*
 * Shows a new 100-unit-high strip across the top of the screen, kept out of the taskbar. Each
 * ShowWindow call creates another window.
 */
using System.Windows;
using System.Windows.Controls;
using ObreRen.Utils;

namespace VelroRen.Views
{
	/// <summary>
	/// FullScreenOpsWindow.xaml 的交互逻辑
	/// </summary>
	public partial class FullScreenOpsWindow : Window
	{
		public static void ShowWindow()
		{
			var window = new FullScreenOpsWindow()
			{
				ShowInTaskbar = false,
				Top = 0,
				Left = 0,
				Width = ScreenHelper.GetScreenWidth(),
				Height = 100
			};
			window.Show();
		}

		public FullScreenOpsWindow()
		{
			InitializeComponent();
		}
	}
}
