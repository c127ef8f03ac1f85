/*
 * A WPF test window opens always-on-top and takes window commands from two sources: its own
 * buttons and MvvmLight Messenger messages. Maximizing it opens a full-screen toolbar and bottom
 * bar owned by the window. Returning to normal size closes those bars.
 */
namespace VelroRen.PlayGround.xp
{
    using System.Windows;
    using GalaSoft.MvvmLight.Messaging;
    using ObreRen.Constant.UI;
    using VelroRen.Views;

    public partial class TccpLibTestWindow
    {
        private FullScreenToolbar fullScreenToolbar;
        private FullScreenBottombar fullScreenBottombar;

        public TccpLibTestWindow()
        {
            this.InitializeComponent();
            this.Topmost = true;

            // Only KEY_CODE messages sent with the "key_event" token reach HandleKeyEvent, and
            // only string messages with the "window_top" token reach ToggleWindowTop.
            Messenger.Default.Register<PhoneWindowConstant.KEY_CODE>(this, "key_event", this.HandleKeyEvent);
            Messenger.Default.Register<string>(this, "window_top", this.ToggleWindowTop);

            this.SizeChanged += this.TccpLibTestWindow_SizeChanged;
        }

        private void TccpLibTestWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                // SizeChanged can fire more than once while maximized, and each time builds a
                // fresh pair; any earlier pair is closed first.
                this.fullScreenToolbar?.Close();
                this.fullScreenBottombar?.Close();
                // Setting Owner keeps each bar above this window and minimizes it along with the
                // window.
                this.fullScreenToolbar = new FullScreenToolbar(true) { Owner = this };
                this.fullScreenToolbar.Show();

                this.fullScreenBottombar = new FullScreenBottombar(true) { Owner = this };
                this.fullScreenBottombar.Show();
            }
            else if (WindowState == WindowState.Normal)
            {
                // A Minimized state matches neither branch, so the bars are left open.
                this.fullScreenToolbar?.Close();
                this.fullScreenBottombar?.Close();
            }
        }

        /// <summary>
        /// Any key code other than MINI, RESTORE or CLOSE is ignored.
        /// </summary>
        private void HandleKeyEvent(PhoneWindowConstant.KEY_CODE keyCode)
        {
            switch (keyCode)
            {
                case PhoneWindowConstant.KEY_CODE.MINI:
                    SystemCommands.MinimizeWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.RESTORE:
                    SystemCommands.RestoreWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSE:
                    SystemCommands.CloseWindow(this);
                    break;
            }
        }

        private void ToggleWindowTop(string msg)
        {
            // The message text is ignored, and each message flips the current setting, so two
            // messages restore it.
            this.Topmost = !this.Topmost;
        }

        /// <summary>
        /// The click handlers use the same SystemCommands calls as HandleKeyEvent, so buttons and
        /// messages act the same way.
        /// </summary>
        private void mini_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void Max_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
