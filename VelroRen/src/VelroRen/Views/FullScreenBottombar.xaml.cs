/*
 * Keeps a full-width bar pinned to the bottom edge of the screen, bound to the
 * PhoneWindowViewModel it is given. It resizes when display settings change and hides itself from
 * Alt+Tab once loaded. While loaded, it listens on the "key_event" messenger token and acts only
 * on key events for its view model's port. It hides, closes, or forwards Home, Back and App Switch
 * to the device.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using ObreRen.ViewModel;
using VelroRen.Module;
using VelroRen.Tccp.Module.Local.UI;

namespace VelroRen.Views
{
	/// <summary>
	/// FullScreenBottombar.xaml
	/// </summary>
	public partial class FullScreenBottombar : Window
	{
		/// <summary>
		/// This stays null when the constructor receives no view model, and DataContext is then
		/// left unset.
		/// </summary>
		private PhoneWindowViewModel _viewModel;

		private bool isShowShortcutKey = false;       // 配置 - 快捷操作窗的配置
		/// <summary>
		/// The bar height in device-independent units, before scaling.
		/// </summary>
		private const int BASICHEIGHT = 48;

        public FullScreenBottombar(bool isMainCastingWindow = true,PhoneWindowViewModel viewModel=null,bool isShowShortcutKey=false)
        {
            InitializeComponent();
            if(App.isRightToLeft)
            {
				FlowDirection = FlowDirection.RightToLeft;
            }

			InitViewModel(viewModel);

			SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
			// The handler is detached on close because SystemEvents is static and would otherwise
			// keep this window reachable.
			Closed += (s, e) => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
			InitCurrentSize(ScreenHelper.GetCurrentScale());

			Loaded += FullScreenBottombar_Loaded;
			Unloaded += FullScreenBottombar_Unloaded;

			this.isShowShortcutKey = isShowShortcutKey;
			if (!this.isShowShortcutKey)
			{
				stackPanel.Visibility = Visibility.Collapsed;
			}
        }

        private void FullScreenBottombar_Unloaded(object sender, RoutedEventArgs e)
        {
			// This pairs with the registration in Loaded, using the same recipient, token and
			// handler.
			Messenger.Default.Unregister<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
		}

        private void FullScreenBottombar_Loaded(object sender, RoutedEventArgs e)
        {
			HideAltTab();
			Messenger.Default.Register<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
		}

		private void InitViewModel(PhoneWindowViewModel viewModel)
        {
			if(viewModel == null)
            {
				Log.D("FullScreenBottombar ViewModel is Null");
				return;
            }
			_viewModel = viewModel;
			DataContext = _viewModel;
		}

		private void HandleKeyEvent(KeyValuePair<PhoneWindowConstant.KEY_CODE, int> message)
		{
			// Each key event carries its target port as Value. Events meant for other phone
			// windows are ignored.
			if (message.Value != _viewModel.port)
			{
				return;
			}

			switch (message.Key)
			{
				// MINI and RESTORE both only hide the bar; neither closes it.
				case PhoneWindowConstant.KEY_CODE.MINI:
					Visibility = Visibility.Hidden;
					break;
				case PhoneWindowConstant.KEY_CODE.RESTORE:
					Visibility = Visibility.Hidden;
					break;
				case PhoneWindowConstant.KEY_CODE.CLOSE:
					Close();
					break;
				case PhoneWindowConstant.KEY_CODE.HOME:
					TccpLibHelper.Instance.SendHomeKeyEvent(_viewModel.videoPtr);
					break;
				case PhoneWindowConstant.KEY_CODE.BACK:
					TccpLibHelper.Instance.SendBackKeyEvent(_viewModel.videoPtr);
					break;
				case PhoneWindowConstant.KEY_CODE.APP_SWITCH:
					TccpLibHelper.Instance.SendAppSwitchKeyEvent(_viewModel.videoPtr);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Width uses the current scale, while Height uses the passed scale, which is the
		/// width-based DPI scale on display changes. For example, scale 1.0, width scale 1.0 and a
		/// 1080-unit screen give Height 48 and Top 1032.
		/// </summary>
		void InitCurrentSize(double scale)
		{
            var widthScale= ScreenHelper.GetWidthScale();
			Width = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale();
            Height = BASICHEIGHT * scale * widthScale;
			Left = 0;
			// The bottom edge is taken from the monitor that holds this window's handle, scaled by
			// the current scale.
			var screenHeight = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).Bounds.Height*ScreenHelper.GetCurrentScale();
			Top = screenHeight - Height;
		}

		// 监听系统分辨率的改变
		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth());
		}

		private void HideAltTab()
		{
			WindowInteropHelper wih = new WindowInteropHelper(this);
			// This sets the extended style to WS_EX_TOOLWINDOW alone, replacing any other extended
			// bits. Tool windows are left out of the Alt+Tab list.
			PhoneWindowWinApi.SetWindowLong(wih.Handle, PhoneWindowWinApi.GWL_EXSTYLE, new IntPtr(PhoneWindowWinApi.WS_EX_TOOLWINDOW));
		}
    }
}
