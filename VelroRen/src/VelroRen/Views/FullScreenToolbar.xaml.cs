/*
 * Toolbar window pinned to the top edge and stretched to the screen width while a phone is
 * mirrored full-screen. The constructor sizes it, binds the view model and picks the top-most
 * button template. Loaded hides it from Alt+Tab and subscribes to the Messenger "key_event"
 * channel, and Unloaded unsubscribes. Incoming messages update the hotspot icon and toggle for
 * every window, then hide or close this window only when the message carries its own port. Display
 * setting changes resize it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using ObreRen.Utils;
using ObreRen.ViewModel;
using ObreRen.Constant.UI;
using VelroRen.Module;
using System.Windows.Threading;
using Image = System.Windows.Controls.Image;
using System.Collections.Generic;
using VelroRen.Module.Local.Models;
using VelroRen.Tccp.Module.Local.UI;
using ObreRen.Constant.Event;
using System.Windows.Media.Animation;

namespace VelroRen.Views
{
	/// <summary>
	/// FullScreenToolbar.xaml 的交互逻辑
	/// </summary>
	public partial class FullScreenToolbar : Window
	{
		private PhoneWindowViewModel _viewModel;
		/// <summary>
		/// Unscaled bar height in pixels; InitCurrentSize multiplies it by the DPI scale and the
		/// width scale.
		/// </summary>
		private const int BASICHEIGHT = 42;

		/// <summary>
		/// Top toolbar for full-screen mirroring; shows hotspot state and window controls.
		/// </summary>
		public FullScreenToolbar(bool isMainCastingWindow = true, PhoneWindowViewModel viewModel = null)
		{
			InitializeComponent();
			if (App.isRightToLeft)
			{
				FlowDirection = FlowDirection.RightToLeft;
			}
			SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
			// SystemEvents is static and would keep calling this handler after the window closes,
			// so the subscription is removed on Closed.
			Closed += (s, args) => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
			// The first sizing uses GetCurrentScale, while later resizes in
			// SystemEvents_DisplaySettingsChanged use GetCurrentDpiScaleByWidth.
			InitCurrentSize(ScreenHelper.GetCurrentScale());
			InitViewModel(viewModel);
			// Requires a non-null view model; with null this line throws because InitViewModel
			// leaves _viewModel unset.
			SetTopmostResource(_viewModel.GetTopMost());

			Loaded += FullScreenToolbar_Loaded;
			Unloaded += FullScreenToolbar_Unloaded;
			Activated += FullScreenToolbar_Activated;
		}

		private void FullScreenToolbar_Activated(object sender, EventArgs e)
		{
			Log.D("------------------_viewModel.isTopMost {0}  -------", _viewModel.GetTopMost());
		}

		private void InitViewModel(PhoneWindowViewModel viewModel)
		{
			if (viewModel == null)
			{
				Log.D("FullScreenToolbar ViewModel is Null");
				return;
			}
			_viewModel = viewModel;
			DataContext = _viewModel;
		}

		private void FullScreenToolbar_Unloaded(object sender, RoutedEventArgs e)
		{
			Messenger.Default.Unregister<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
		}

		private void FullScreenToolbar_Loaded(object sender, RoutedEventArgs e)
		{
			HideAltTab();
			Messenger.Default.Register<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
			// The top-most button stays disabled while full-screen.
			WindowTop.IsEnabled = false;
		}

		void ToggleWindowTop(int port)
		{
			// Only applies when the port matches this window's view model. The template is re-read
			// from the view model, not from the call.
			if (port != _viewModel.port)
			{
				return;
			}
			SetTopmostResource(_viewModel.GetTopMost());
		}

		/// <summary>
		/// Swaps the whole control template of the WindowTop button, taken by key from application
		/// resources, rather than toggling a property.
		/// </summary>
		private void SetTopmostResource(bool IsTopmost)
		{
			if (IsTopmost)
			{
				WindowTop.SetValue(Button.TemplateProperty, Application.Current.Resources["WindowTopSelectedControlTemplate"]);
			}
			else
			{
				WindowTop.SetValue(Button.TemplateProperty, Application.Current.Resources["WindowTopNormalControlTemplate"]);
			}
		}

		private void HandleKeyEvent(KeyValuePair<PhoneWindowConstant.KEY_CODE, int> message)
		{
			// Hotspot messages carry an AccessPointState in Value instead of a port, so they are
			// handled before the port filter. APENABLED enables the toggle and APNOENABLED
			// disables it; the icon follows the state in both.
			switch (message.Key)
			{
				case PhoneWindowConstant.KEY_CODE.APENABLED:
					if (message.Value == (int)AccessPointState.AP_START)
					{
						ImageAp.Source = new Uri("/Assets/hotspot_open.svg", UriKind.Relative);
						OpenAp.IsEnabled = true;
					}
					else if (message.Value == (int)AccessPointState.AP_STOP_INACTIVE)
					{
						ImageAp.Source = new Uri("/Assets/hotspot_noEnabled.svg", UriKind.Relative);
						OpenAp.IsEnabled = true;
					}
					else
					{
						ImageAp.Source = new Uri("/Assets/hotspot_normal.svg", UriKind.Relative);
						OpenAp.IsEnabled = true;
					}
					break;
				case PhoneWindowConstant.KEY_CODE.APNOENABLED:
					if (message.Value == (int)AccessPointState.AP_START)
					{
						ImageAp.Source = new Uri("/Assets/hotspot_open.svg", UriKind.Relative);
						OpenAp.IsEnabled = false;
					}
					else if (message.Value == (int)AccessPointState.AP_STOP_INACTIVE)
					{
						ImageAp.Source = new Uri("/Assets/hotspot_noEnabled.svg", UriKind.Relative);
						OpenAp.IsEnabled = false;
					}
					else
					{
						ImageAp.Source = new Uri("/Assets/hotspot_normal.svg", UriKind.Relative);
						OpenAp.IsEnabled = false;
					}
					break;
			}
			// Window commands below apply only to this window's port.
			if (message.Value != _viewModel.port)
			{
				return;
			}

			switch (message.Key)
			{
				// MINI and RESTORE only hide the bar, so the same instance can be shown again.
				// CLOSE destroys it, which also runs the Closed unsubscription.
				case PhoneWindowConstant.KEY_CODE.MINI:
					Visibility = Visibility.Hidden;
					break;
				case PhoneWindowConstant.KEY_CODE.RESTORE:
					Visibility = Visibility.Hidden;
					break;
				case PhoneWindowConstant.KEY_CODE.CLOSE:
					Close();
					break;
				default:
					break;

			}
		}

		void InitCurrentSize(double scale)
		{
			var widthScale = ScreenHelper.GetWidthScale();
			Width = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale();
			// Example: 42 at scale 1.5 and width scale 1.0 gives 63.
			Height = BASICHEIGHT * scale * widthScale;
			Left = 0;
			// Left and Top of zero dock the bar to the top-left corner of the screen.
			Top = 0;
		}

		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth());
		}

		private void HideAltTab()
		{
			// The handle exists only after the window is shown, which is why this runs from
			// Loaded. Setting the style replaces any other extended styles.
			WindowInteropHelper wih = new WindowInteropHelper(this);
			PhoneWindowWinApi.SetWindowLong(wih.Handle, PhoneWindowWinApi.GWL_EXSTYLE, new IntPtr(PhoneWindowWinApi.WS_EX_TOOLWINDOW));
		}

		public void StateUpdate()
		{
			// Copies the application-wide hotspot flag into the toggle. Nothing here calls it, so
			// the owner must call it after that flag changes.
			OpenAp.IsChecked = App.isOpenAp;
		}
	}
}
