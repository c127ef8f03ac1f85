/*
 * Window for an audio-only stream. On load it hosts a zero-size WinForms PictureBox and hands its
 * native handle to TccpLibHelper.SetupPreview, together with a WebSocket URL built from
 * App.P2P_REMOTE_IP and App.PORT_AUDIO. It then listens for a "close_audio_window" message. Both
 * App values must be set before the window loads. A true message closes the window on the UI
 * thread, and closing notifies the library that the audio port's stream has ended.
 */
namespace VelroRen.Views
{
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using ObreRen.Utils;
    using VelroRen.Module;
    using VelroRen.Module.TCCP;
    using VelroRen.Utils;
    using Color = System.Drawing.Color;
    using Image = System.Windows.Controls.Image;
    using MessageBox = System.Windows.MessageBox;
    using Point = System.Windows.Point;

    public partial class AudioPhoneWindow : Window
    {

        public static void ShowWindow()
        {
            Log.E("AudioPhoneWindow ShowWindow");
            AudioPhoneWindow audioPhoneWindow = new AudioPhoneWindow();
            audioPhoneWindow.Show();
        }

        public AudioPhoneWindow()
        {
            InitializeComponent();
            // The message registration is tied to Loaded and removed on Unloaded, so the messenger
            // stops reaching the window once it leaves the tree.
            this.Loaded += AudioPhoneWindow_Loaded;
            this.Unloaded += AudioPhoneWindow_Unloaded;
            Closed += AudioPhoneWindow_Closed;
            
        }

        private void AudioPhoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Log.E("AudioPhoneWindow AudioPhoneWindow_Loaded");
            var intPtr = InitPreviewHandle();
            SetupPreview(intPtr);
            RegisterMessage();
        }

        private void AudioPhoneWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            UnRegisterMessage();
        }

        private void AudioPhoneWindow_Closed(object sender, EventArgs e)
        {
            Log.ETccp("----- 关闭 audio port:{0}", (uint)App.PORT_AUDIO);
            // Sent once per close, for the same port the preview URL used.
            TccpLibHelper.Instance.NotifyStreamClosed((uint)App.PORT_AUDIO);
        }

        #region 低耦合注册和解除注册
        private void RegisterMessage()
        {
            Messenger.Default.Register<bool>(this, "close_audio_window", HandleCloseAudioWindow);
        }

        private void UnRegisterMessage()
        {
            Messenger.Default.Unregister<bool>(this, "close_audio_window", HandleCloseAudioWindow);
        }
        private void HandleCloseAudioWindow(bool state)
        {
            // A false message is ignored.
            if (state)
            {
                OnCloseWindow();
            }
        }
        #endregion


        #region 显示菜单设置
        private void OnCloseWindow()
        {
            // Dispatcher.Invoke runs the close on the UI thread, because the message may be sent
            // from another thread.
            App.Current.Dispatcher.Invoke(() =>
            {
                Log.D("关闭Audio窗口");
                SystemCommands.CloseWindow(this);
            });
        }
        #endregion

        private IntPtr InitPreviewHandle()
        {
            var loadHandle = new WindowInteropHelper(this).Handle;
            Log.E("AudioPhoneWindow InitPreviewHandle");
            // Zero width and height give SetupPreview a native handle without taking any visible
            // space.
            PictureBox surfaceView = new PictureBox
            {
                Width = 0,
                Height = 0,
                BackColor = Color.Yellow
            };
            // Placed in FormHost, so the handle returned below belongs to a control inside this
            // window.
            FormHost.Child = surfaceView;
            return surfaceView.Handle;
        }

        private void SetupPreview(IntPtr handle)
        {
            TccpLibHelper.Instance.SetupPreview($"ws://{App.P2P_REMOTE_IP}:{App.PORT_AUDIO}", 0, 0, 44100, 2, 16, handle);
        }

    }
}
