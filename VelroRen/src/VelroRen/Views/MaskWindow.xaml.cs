/*
 * Covers a screen region with a topmost, taskbar-hidden window sized and placed by ShowMaskWindow,
 * and closes it as soon as the pointer moves inside its root element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelroRen.Views
{
    /// <summary>
    /// MaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaskWindow : Window
    {
        public double phoneWindowWidth;
        public double phoneWindowHeight;
        public double phoneWindowLeft;
        public double phoneWindowTop;
        public MaskWindow()
        {
            InitializeComponent();
        }

        public static void ShowMaskWindow(double width ,double height,double left,double top)
        {
             MaskWindow window = new MaskWindow();
            window.Topmost = true;
            // Manual placement makes the window use the Left and Top set below instead of a
            // computed start position.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.phoneWindowTop = top;
            window.phoneWindowLeft = left;
             window.Width = width;
            window.Height = height;
            window.Left = left;
            window.Top = top;
            window.ShowInTaskbar = false;
            window.Show();
        }
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            var movePoint = Mouse.GetPosition(RootView);
            // Bounds are inclusive, so with a 300-wide RootView a pointer at X = 300 still closes
            // the window.
            if (movePoint.X >= 0 && movePoint.X <= RootView.ActualWidth && movePoint.Y >= 0 && movePoint.Y <= RootView.ActualHeight)
            {
                Close();
            }
        }
    }
}
