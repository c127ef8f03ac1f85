using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using VelroRen.Module;
using VelroRen.Module.IPC;
using VelroRen.Module.ShortcutKeyNotifications;
using VelroRen.Module.FilesTransfer.TransferMessageBox;
using VelroRen.Module.TCCP.Models.Local;
using VelroRen.Module.TCCP.FileTransfer;
using VelroRen.Utils;
using ObreRen.Constant;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using ObreRen.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using SharedClass;
using Velvirex.Helper;
using Velvirex.Dictionary.Constant;
using TccpLibConstant = ObreRen.Constant.TccpLibConstant;
using Log = ObreRen.Utils.Log;

namespace VelroRen.Views
{
    /// <summary>
    /// PhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneWindow2 : Window
    {
        private const bool SCREEN_CAPTURE_ENABLE = false;

        /*窗口初始大小 */
        private const double BASICWIDTH = 418.5;
        /// <summary>
        /// BASICHEIGHT is also the reference width that CalculateChild divides by in landscape, so
        /// a landscape window 1020 wide lays out its toolbar children at scale 1.
        /// </summary>
        private const double BASICHEIGHT = 1020;
        /// <summary>
        /// Toolbar height in DIPs. GetBasicSize multiplies it by the width and DPI scales, and
        /// CalculateChild reuses it as the base left margin of the OpenAp toggle.
        /// </summary>
        private const double BASICHEIGHT_TOOLBAR = 42;
        private const double BASICHEIGHT_NAV_BOTTOM = 48;
        /// <summary>
        /// One value with three uses: the top and bottom padding subtracted from the work area in
        /// GetBasicSize, the size of each toolbar button in CalculateChild, and the edge offset in
        /// AdjustWindowPosition.
        /// </summary>
        private const double BASIC_PADDING = 30;

        /// <summary>
        /// Pop height in device pixels. InitPopSize sets it only in its main-window branches and
        /// OpenPop copies it to Pop.Height; until then it stays 0.
        /// </summary>
        private double POPHIGTH;

        /// <summary>
        /// Refreshed at the end of GetBasicSize with the size that was just applied.
        /// </summary>
        private double basicWidth = BASICWIDTH;
        private double basicHeight = BASICHEIGHT;
        /// <summary>
        /// Pop width. It is 52 until InitPopSize multiplies that base by the DPI and width scales,
        /// and OpenPop and StartNavBottomPop copy it into the pop controls.
        /// </summary>
        private double POPWIDTH = 52;

        /*可以全局使用窗口句柄 从预览模块获取 */
        private IntPtr videoPtr = IntPtr.Zero;
        /*父窗口大小调整参数 */
        private double _aspectRatio = .45;

        /// <summary>
        /// -1 is the Win32 HWND_TOPMOST insert-after value for SetWindowPos.
        /// </summary>
        private static readonly int HWND_TOPMOST = -1;

        /*主窗口(固定的) 副窗口 需要从预览模块获取 */
        bool isMainCastingWindow = true;

        /// <summary>
        /// Resolved once per window in InitViewModel and used as the DataContext. It carries the
        /// port, the preview handle and the topmost flag that SyncTopMostState reads and writes.
        /// </summary>
        private PhoneWindowViewModel _viewModel;
        /// <summary>
        /// Whether the phone currently shows its navigation bar. It selects the pop height and
        /// button set in InitPopSize, and OnNavModeChangeCallback flips it.
        /// </summary>
        private bool _showNavBottom;
        /// <summary>
        /// Current phone orientation for this stream, changed only by OnRotateScreenCallback.
        /// IsLandScape treats LEFT and RIGHT as landscape, and every ratio calculation in the
        /// window flips on that test.
        /// </summary>
        private TccpLibConstant.SCREEN_ORIENTATION _orientation;

        /// <summary>
        /// True between a left-button press in the drag strip of a maximised portrait window and
        /// the next release. While it is set, Window_PreviewMouseMove slides the window and
        /// DragHook stops correcting sizes.
        /// </summary>
        private bool _IsDrag;
        /// <summary>
        /// Which pair of edges a resize drag started nearest to, or null outside a drag. It is set
        /// on the first WINDOWPOSCHANGING of a drag and cleared on EXITSIZEMOVE.
        /// </summary>
        private bool? _adjustingHeight;
        /// <summary>
        /// Cleared by DismissCapture. While it is false, DismissCapture returns false and leaves
        /// the hint mask alone.
        /// </summary>
        private bool isCapturing;
        /// <summary>
        /// Latest pause flags for the security reason and the lock reason. If either is true, the
        /// shared App.isShowingScreenHint is set and the live video is hidden behind the matching
        /// hint.
        /// </summary>
        private bool isSecurity2Pause;
        private bool isLocked2Pause;
        /// <summary>
        /// Stream id for this window. It is the key into the App resolution dictionaries and
        /// CurrentCastingPhoneWindows, the filter for shared callbacks and messages, and the port
        /// in the preview URL.
        /// </summary>
        private short castingPort;
        /// <summary>
        /// Last reparent permission from the running-content callback.
        /// HandleMainPhoneWindowCanReparent returns it only after the window-limit and orientation
        /// checks pass.
        /// </summary>
        private bool canReparent;
        private WindowState currentWindowState;
        /// <summary>
        /// Height band Instance_MouseMoveEvent uses to decide when the full-screen toolbar shows
        /// and hides.
        /// </summary>
        private double currentToolBarHeight = BASICHEIGHT_TOOLBAR;
        /// <summary>
        /// One-second countdown that auto-hides the full-screen bars. Loaded creates it stopped,
        /// and its callback runs on a thread-pool thread, which is why ShowOrHideMaxBar dispatches
        /// to the UI thread.
        /// </summary>
        private System.Threading.Timer ThreadTimer;
        /// <summary>
        /// Tick counter for ThreadTimer. StopTimer resets it to 5, and ThreadMethod hides the bars
        /// when it reads 0.
        /// </summary>
        private int CountDownCount = 4;
        /// <summary>
        /// Work area of the window's current screen multiplied by the DPI scale. GetBasicSize
        /// refreshes both values and AdjustWindowPositionInsideScreen clamps against them.
        /// </summary>
        private double workAreaHeight;
        private double workAreaWidth;
        /// <summary>
        /// Starting sizes from the last GetBasicSize call. AdjustWindow1 caps the toolbar at
        /// initToolbarHeight, AdjustWindow2 scales it by Height / initWindowHeight, and
        /// OnNavModeChangeCallback rebuilds _aspectRatio from the two window values.
        /// </summary>
        private double initWindowWidth;
        private double initWindowHeight;
        private double initToolbarHeight;
        private double initBottombarHeight;
        private double initFormHostHeight;
        /// <summary>
        /// Screen X of RootView's left edge, recorded by AdjustWindow whenever RootView is visible.
        /// The portrait maximise in PhoneWindow2_StateChanged tries to keep the window at this X.
        /// </summary>
        private int POINTX;
        /// <summary>
        /// An X of int.MinValue means no cursor position has been taken yet for the current drag.
        /// </summary>
        private MouseHook.MOUSEPOINT _lastPoint = new MouseHook.MOUSEPOINT(int.MinValue, int.MinValue);

        //全屏子窗口
        FullScreenToolbar fullScreenToolbar;
        /// <summary>
        /// The full-screen toolbar and bottom bar are separate windows shown over a
        /// landscape-maximised window. Each is created on first show and afterwards only hidden and
        /// shown again.
        /// </summary>
        FullScreenBottombar fullScreenBottombar;
        /// <summary>
        /// Keys currently held, used to match shortcuts and sorted Ctrl, Shift, Alt, then other
        /// keys. hook_KeyDown adds a key and joins the list with '+', and hook_KeyUp removes
        /// released keys.
        /// </summary>
        List<ShortcutKeyLists.CMyKey> keyList = new List<ShortcutKeyLists.CMyKey>();

        /// <summary>
        /// The handler delegates are kept so the Stop methods can unsubscribe exactly the instances
        /// that were added. Null means nothing is subscribed.
        /// </summary>
        KeyEventHelper.KeyDownEventHandler myKeyDownEventHandeler = null;
        KeyEventHelper.KeyUpEventHandler myKeyUpEventHandeler = null;

        /// <summary>
        /// HintPopup, popupContainer and mediaElement are built together on the first
        /// ShowVideoHintmask call and reused afterwards.
        /// </summary>
        PopupEx HintPopup;
        Border popupContainer;
        MediaElement mediaElement;

        /// <summary>
        /// Stamped by OnRotateScreenCallback. IsSizedRealChanged ignores size changes that arrive
        /// within ROTATE_IGNORE_SIZE_CHANGED_DURATION of it.
        /// </summary>
        long rotateWindowTimeStamp;
        private const int ROTATE_IGNORE_SIZE_CHANGED_DURATION = 200;
        /// <summary>
        /// True while this window has focus. Sending shortcuts and Esc-as-Home require it, and
        /// PhoneWindow2_Activated uses the old false value to run its pop logic once per
        /// activation.
        /// </summary>
        bool isWindowActivated = false;
        /// <summary>
        /// Cleared when the user closes the hint mask. After that, ShowHintmask only ties FormHost
        /// visibility to the screen-hint state.
        /// </summary>
        bool isShowHintmask = true;
        /// <summary>
        /// Has two roles. While landscape is maximised it tells whether the full-screen bottom bar
        /// is shown; after a restore it tells that the side Pop was closed for that bar and should
        /// reopen.
        /// </summary>
        bool isFullScreenBottombarShow = false;
        /// <summary>
        /// Written by the scene callback and read inside the dispatcher continuation that
        /// GetBasicSize starts during a rotation.
        /// </summary>
        private volatile bool isVideoScene = false; // 是否是视频场景, true=视频场景
        /// <summary>
        /// Set when the maximise key is pressed in landscape, so AdjustWindow goes through
        /// AdjustWindow2 before the window maximises. It is cleared once the landscape maximised
        /// layout is applied, and on every rotation of a maximised window.
        /// </summary>
        private bool ischeckMaxbutton = false;
        /// <summary>
        /// Set when minimising closed the Pop. PhoneWindow2_StateChanged reopens the Pop on the
        /// next state that is not minimised.
        /// </summary>
        private bool isRecoverPop = false;

        public class Win32Native
        {
            [DllImport("user32.dll", EntryPoint = "SetParent")]
            public static extern IntPtr SetParent(IntPtr childPtr, IntPtr parentPtr);
        }

        public PhoneWindow2(bool showNavBottom, TccpLibConstant.SCREEN_ORIENTATION orientation, short port = 0, bool isMainCasting = true)
        {
            _showNavBottom = showNavBottom;
            _orientation = orientation;
            isMainCastingWindow = isMainCasting;
            castingPort = port;
            // Both handlers are attached before GetBasicSize sets the first size.
            SizeChanged += PhoneWindow_SizeChanged;
            StateChanged += PhoneWindow2_StateChanged;
            InitializeComponent();
            // GetBasicSize indexes App.TP_WIDTH_DICT and App.TP_HEIGHT_DICT by castingPort, so the
            // caller must store this port's resolution before constructing the window.
            GetBasicSize();
            // EnsureHandle creates the native window without showing it, so the DWM corner
            // preference can be applied before the first frame.
            var hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
            // 窗口圆角
            var attribute = PhoneWindowWinApi.DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
            var preference = PhoneWindowWinApi.DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
            // The size argument is the byte size of the preference value passed by reference.
            PhoneWindowWinApi.DwmSetWindowAttribute(hWnd, attribute, ref preference, sizeof(uint));
            // The title-bar commands are bound here. Close goes through OnCloseWindow so the hint
            // video and its popup are stopped before the window closes.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (_, __) =>
            {
                OnCloseWindow();
            }));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (_, __) =>
            {
                SystemCommands.MinimizeWindow(this);
            }));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (_, __) =>
            {
                SystemCommands.MaximizeWindow(this);
            }));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (_, __) =>
            {
                SystemCommands.RestoreWindow(this);
            }));
            // InitViewModel must run before the port is stored, because it is what creates the
            // view model.
            InitViewModel();
            _viewModel.port = port;

            // SystemEvents is static, so this subscription is removed in PhoneWindow2_Closed. A
            // display change rebuilds the base size.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            Loaded += PhoneWindow_Loaded;
            // Activated and Deactivated attach and detach the right-click Back hook. Activated
            // also re-shows the pops.
            Activated += PhoneWindow2_Activated;
            Deactivated += PhoneWindow2_Deactivated;
            ContentRendered += PhoneWindow_ContentRendered;
            Unloaded += PhoneWindow_Unloaded;
            Closed += PhoneWindow2_Closed;
            // ShowHintmask also runs before Loaded, so FormHost already has the right visibility
            // when the window first renders.
            ShowHintmask();
            LocationChanged += window_LocationChanged;
            // Secondary windows open NavBottomPop later, in Loaded and on activation; main windows
            // open Pop instead.
            NavBottomPop.IsOpen = false;
            // Both pops use custom placement callbacks that compute offsets beside the window's
            // right edge.
            NavBottomPop.CustomPopupPlacementCallback = NavBottomPopup; //弹跳信息的显示
            Pop.CustomPopupPlacementCallback = placePopup; //弹跳信息的显示
        }

        public static void ShowWindow(bool showNavBottom, TccpLibConstant.SCREEN_ORIENTATION orientation, short port, int type = 1)
        {
            // Creates and positions the window before showing it. Type 1 is the main window and
            // goes near the right edge of the screen. Any other type is a secondary window placed
            // next to the main one, using the corner points HandleMainPhoneWindowCanReparent saved
            // in App.
            Log.E("PhoneWindow ShowWindow");
            PhoneWindow2 phoneWindow2 = new PhoneWindow2(showNavBottom, orientation, port, type == 1);
            if (App.isRightToLeft)
            {
                phoneWindow2.ButtonView.FlowDirection = FlowDirection.RightToLeft;
                phoneWindow2.Agreement.FlowDirection = FlowDirection.RightToLeft;
            }
            // The left edge starts flush with the right side of the screen. Example: a screen
            // width of 1920 at scale 1 with Width 450 gives Left 1470.
            phoneWindow2.Left = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale() - phoneWindow2.Width;
            // This value is only logged. Top below applies the same centring and then multiplies
            // by the scale. Example: height 1080, taskbar 40 and Height 1000 at scale 1 give Top
            // 20.
            double top = (ScreenHelper.GetScreenHeight() - ScreenHelper.GetTaskbarHeight() - phoneWindow2.Height / ScreenHelper.GetCurrentScale()) / 2;
            Log.E("top {0}", top);
            phoneWindow2.Top = (ScreenHelper.GetScreenHeight() - ScreenHelper.GetTaskbarHeight() - phoneWindow2.Height / ScreenHelper.GetCurrentScale()) * ScreenHelper.GetCurrentScale() / 2;
            if (type != 1)
            {
                //副窗口显示在主窗口的左侧
                Point leftTopPoint = App.MainWindowTopLeftPoint;
                // The secondary window goes left of the main window by its own width, plus 60 and
                // 52 more for the pop column, and is then clamped at 0. Example: main X 1374,
                // Width 450 and scale 1 give 1374 - 450 - 112 = 812.
                leftTopPoint.X = leftTopPoint.X - phoneWindow2.Width / ScreenHelper.GetCurrentScale() - 60 - 52;
                leftTopPoint.X = leftTopPoint.X < 0 ? 0 : leftTopPoint.X;
                double left = leftTopPoint.X * ScreenHelper.GetCurrentScale();
                if (App.isRightToLeft)
                {
                    // Right-to-left layouts put the secondary window 112 past the main window's
                    // right edge. If it would not fit there, it goes flush with the primary
                    // screen's right edge.
                    double rightLeft = (App.MainWindowTopRightPoint.X + 112) * ScreenHelper.GetCurrentScale();
                    phoneWindow2.Left = rightLeft + phoneWindow2.Width < SystemParameters.PrimaryScreenWidth ? rightLeft : SystemParameters.PrimaryScreenWidth - phoneWindow2.Width;
                }
                else
                {
                    phoneWindow2.Left = left;
                }
                Log.D("leftTopPoint.X {0}  phoneWindow2.Width{1}   ScreenHelper.GetCurrentScale {2} ScreenHelper.GetWidthScale {3} ", leftTopPoint.X, phoneWindow2.Width, ScreenHelper.GetCurrentScale(), ScreenHelper.GetWidthScale());
                // Top follows the main window only when the main window's Y is exactly 0;
                // otherwise the centred Top stays.
                if (leftTopPoint.Y == 0)
                {
                    phoneWindow2.Top = leftTopPoint.Y;
                }
            }
            else
            {
                double left = phoneWindow2.Left;
                // The main window moves left by the pop width (52 times both scales) plus a 44
                // gap. Example: Left 1470 at scale 1 becomes 1470 - 52 - 44 = 1374.
                left = left - 52 * ScreenHelper.GetCurrentScale() * ScreenHelper.GetWidthScale() - 44;
                phoneWindow2.Left = left;
                if (App.isRightToLeft)
                {
                    // Right-to-left main windows go to a fixed Left of 44 instead.
                    phoneWindow2.Left = 44;
                }
                Log.D("phoneWindow2.Left {0}  ScreenHelper.GetCurrentScale {2}  ", phoneWindow2.Left, ScreenHelper.GetCurrentScale(), ScreenHelper.GetWidthScale());
            }
            // The hint popup is built before Show, so HintPopup is set by the time anything can
            // call OnCloseWindow.
            phoneWindow2.ShowVideoHintmask(phoneWindow2.Width, phoneWindow2.Height, phoneWindow2.ToolBar.Height);
            phoneWindow2.Show();
            // Runs after Show and pushes the App-level lock and AP flags into the socket layer's
            // local state.
            CacheStatusInit();
        }

        /// <summary>
        /// Placement callback for Pop. It returns an offset 12 past the window's width, with the
        /// pop's bottom on the window's bottom. The point is pulled back when the pop plus a 40
        /// margin would leave the primary screen. The DPI factors come from the window's
        /// composition transform.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {

            PresentationSource source = PresentationSource.FromVisual(this);
            double desktopDpiX = 0;
            double desktopDpiY = 0;
            if (source != null)
            {
                desktopDpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                desktopDpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            }
            double dpiX = desktopDpiX / 96;
            double dpiY = desktopDpiY / 96;

            //窗口距离右边界的距离
            int emptySpace = 40;
            //窗口距离下边界的距离
            int emptySpaceBottom = 40;
            //以下都是全局坐标
            //window右边的坐标
            double X = (this.Width + 12) * dpiX;
            //Pop定义的top值
            double Y = (this.Height - Pop.Height) * dpiY;
            //电脑显示器
            //电脑显示器的width
            double screenWidth = SystemParameters.PrimaryScreenWidth * dpiY;
            //电脑显示器的height
            double screenHeight = SystemParameters.PrimaryScreenHeight * dpiY;

            //弹出框左上角的坐标
            Point toolBarPoint = ToolBar.PointToScreen(new Point(0, 0));

            //透明框的右边超出了显示器宽度
            if (screenWidth < toolBarPoint.X + this.Width * dpiX + 12 + Pop.Width * dpiX + emptySpace * dpiX)
            {
                // X is reduced by exactly the overshoot. Example: toolbar X 1374, Width 450 and
                // Pop width 52 at dpi 1 need 1374 + 450 + 12 + 52 + 40 = 1928 on a 1920 screen, so
                // X drops from 462 to 454.
                X = (this.Width + 12) * dpiX - (toolBarPoint.X + this.Width * dpiX + 12 + Pop.Width * dpiX + emptySpace * dpiX - screenWidth);
            }
            //透明框的下边超出了显示器高度
            if (screenHeight < toolBarPoint.Y + this.Height * dpiY + emptySpaceBottom * dpiY)
            {
                // The bottom works the same way: the point moves up by however far the window plus
                // a 40 margin would pass the bottom of the screen.
                Y = (this.Height - Pop.Height) * dpiY - (toolBarPoint.Y + this.Height * dpiY + emptySpaceBottom * dpiY - screenHeight);
            }

            //水平方向
            CustomPopupPlacement h = new CustomPopupPlacement(new Point(X, Y), PopupPrimaryAxis.Vertical);
            //垂直方向
            CustomPopupPlacement v = new CustomPopupPlacement(new Point(X, Y), PopupPrimaryAxis.Horizontal);
            // Both entries hold the same point and differ only in primary axis, so the pop lands
            // at the computed offset whichever entry is used.
            return new CustomPopupPlacement[]
            {
                h,
                v,
            };
        }

        /// <summary>
        /// Same placement as placePopup, but measured with NavBottomPop's size. Secondary windows
        /// use this for their bottom navigation pop.
        /// </summary>
        public CustomPopupPlacement[] NavBottomPopup(Size popupSize, Size targetSize, Point offset)
        {

            PresentationSource source = PresentationSource.FromVisual(this);
            double desktopDpiX = 0;
            double desktopDpiY = 0;
            if (source != null)
            {
                desktopDpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                desktopDpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            }
            double dpiX = desktopDpiX / 96;
            double dpiY = desktopDpiY / 96;

            //窗口距离右边界的距离
            int emptySpace = 40;
            //窗口距离下边界的距离
            int emptySpaceBottom = 40;
            //以下都是全局坐标
            //window右边的坐标
            double X = (this.Width + 12) * dpiX;
            //Pop定义的top值
            double Y = (this.Height - NavBottomPop.Height) * dpiY;
            //电脑显示器
            //电脑显示器的width
            double screenWidth = SystemParameters.PrimaryScreenWidth * dpiY;
            //电脑显示器的height
            double screenHeight = SystemParameters.PrimaryScreenHeight * dpiY;

            //弹出框左上角的坐标
            Point toolBarPoint = ToolBar.PointToScreen(new Point(0, 0));

            //透明框的右边超出了显示器宽度
            if (screenWidth < toolBarPoint.X + this.Width * dpiX + 12 + NavBottomPop.Width * dpiX + emptySpace * dpiX)
            {
                X = (this.Width + 12) * dpiX - (toolBarPoint.X + this.Width * dpiX + 12 + NavBottomPop.Width * dpiX + emptySpace * dpiX - screenWidth);
            }
            //透明框的下边超出了显示器高度
            if (screenHeight < toolBarPoint.Y + this.Height * dpiY + emptySpaceBottom * dpiY)
            {
                Y = (this.Height - NavBottomPop.Height) * dpiY - (toolBarPoint.Y + this.Height * dpiY + emptySpaceBottom * dpiY - screenHeight);
            }

            //水平方向
            CustomPopupPlacement h = new CustomPopupPlacement(new Point(X, Y), PopupPrimaryAxis.Vertical);
            //垂直方向
            CustomPopupPlacement v = new CustomPopupPlacement(new Point(X, Y), PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[]
            {
                h,
                v,
            };
        }

        /// <summary>
        /// Only LEFT and RIGHT count as landscape. PORTRAIT, LAND and any other value are laid out
        /// as portrait.
        /// </summary>
        private bool IsLandScape()
        {
            if (_orientation == TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_LEFT || _orientation == TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_RIGHT)
            {
                return true;
            }
            return false;
        }

        //初始化Window窗口大小 横竖屏全屏切换时调用
        private void GetBasicSize(bool isRotate = false, bool isAvoid = false)
        {
            // Rebuilds the window from scratch. It computes the initial window, toolbar and video
            // sizes from the current screen's work area and the stream ratio, applies them, sets
            // the minimum height, lays out all child controls and records _aspectRatio. The
            // constructor, restore, display changes, nav-bar changes and rotations all call it.
            Log.DTccp("GetBasicSize isRotate{0} isAvoid{1}", isRotate, isAvoid);
            bool showPop = false;
            // With isAvoid, an open Pop on the main window is closed first so it cannot stay at
            // the old position while the window swaps size. showPop brings it back after the
            // delayed reposition.
            if (isAvoid && this.Pop.IsOpen && isMainCastingWindow)
            {
                showPop = true;
                HidePop();
            }

            // The minimums are cleared so the new size, which may be smaller on one side after a
            // rotation, is not clamped by the old limits.
            this.MinWidth = 0d;
            this.MinHeight = 0d;

            // Scale combines the width scale with the DPI scale, so paddings and the toolbar
            // height grow with both. Example: a width scale of 1 at 150% gives 1.5, making each
            // padding 45.
            double Scale = ScreenHelper.GetWidthScale() * ScreenHelper.GetCurrentScale();

            System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            // Working area of the monitor under this window, multiplied by the DPI scale.
            workAreaHeight = currentScreen.WorkingArea.Height * ScreenHelper.GetCurrentScale();
            workAreaWidth = currentScreen.WorkingArea.Width * ScreenHelper.GetCurrentScale();
            double formHostWidth;
            //窗口的初始宽高
            if (!IsLandScape())
            {
                //竖屏tp手机屏幕窗口的初始化高度
                initWindowHeight = workAreaHeight - BASIC_PADDING * Scale - BASIC_PADDING * Scale;
                //toolbar的初始化高度
                initToolbarHeight = BASICHEIGHT_TOOLBAR * Scale;
                //formhost的初始化高度
                initFormHostHeight = _showNavBottom ? initWindowHeight - initToolbarHeight : initWindowHeight - initToolbarHeight;
                //竖屏tp手机屏幕窗口的初始化宽度
                var radio = (double)(App.TP_WIDTH_DICT[castingPort]) / (double)(App.TP_HEIGHT_DICT[castingPort]);
                // Portrait: the height comes from the work area minus top and bottom padding, and
                // the width follows the stream ratio. Example: a 1080x2400 stream gives ratio
                // 0.45, so a 900 high form host is 405 wide.
                formHostWidth = radio * (initFormHostHeight);
                // There are no side borders, so the window is exactly as wide as the video.
                // Example: a work area of 1040 at Scale 1 gives height 980, video height 938 and
                // width 422.1 for a 0.45 ratio.
                initWindowWidth = formHostWidth;

                Log.D("radtio {0}  initFormHostHeight{1} initWindowWidth{2}", radio, initFormHostHeight, initWindowWidth);
            }
            //横屏tp手机屏幕窗口的初始化高度
            else
            {
                // Landscape: the work-area height (less padding) becomes the window width, and the
                // height is width times the stream's width/height ratio. Example: width 900 with
                // ratio 0.45 gives a form host 405 high plus the toolbar.
                formHostWidth = (int)(workAreaHeight - BASIC_PADDING * Scale - BASIC_PADDING * Scale);
                initWindowWidth = formHostWidth;
                //toolbar的初始化高度
                initToolbarHeight = (int)(BASICHEIGHT_TOOLBAR * Scale);
                //横屏tp手机屏幕窗口的初始化宽度
                var radio = (double)(App.TP_WIDTH_DICT[castingPort]) / (double)(App.TP_HEIGHT_DICT[castingPort]);
                // In landscape the sizes are truncated to whole numbers. Example: width 980 with
                // ratio 0.45 gives a video height of 441 and, with a 42 toolbar, a window height
                // of 483.
                initFormHostHeight = (int)(radio * (initWindowWidth));
                initWindowHeight = _showNavBottom ? initToolbarHeight + initFormHostHeight : initToolbarHeight + initFormHostHeight;
            }

            // The centre stays at (0, 0) unless this is a rotation with isAvoid, where it is the
            // window's current centre.
            double midX = 0;
            double midY = 0;
            double minHeight = this.MinHeight;
            double minWidth = this.MinWidth;

            // The single & evaluates both flags and gives the same result as &&.
            if (isRotate & isAvoid)
            {
                midX = Left + Width / 2;
                midY = Top + Height / 2;

            }

            // One specific 1080x2640 landscape stream gets a smaller minimum height of 380 instead
            // of 482; both are multiplied by Scale.
            if (App.TP_WIDTH_DICT[(int)castingPort] == 1080 && App.TP_HEIGHT_DICT[(int)castingPort] == 2640 && IsLandScape())
            {
                minHeight = 380 * Scale;
            }
            else
            {
                minHeight = 482 * Scale;
            }

            // The minimum width keeps the same ratio as the initial size. Example: initial
            // 450x1000 with minHeight 482 gives 216.9. The parity check only affects whole odd
            // numbers, so a fractional value like this passes unchanged.
            minWidth = (int)(initWindowWidth) * minHeight / initWindowHeight;
            Log.D("MinWidth {0}", minWidth);
            if (minWidth % 2 != 0)
            {
                minWidth = minWidth + 1;
            }

            // Fractional initial sizes are rounded up to whole DIPs, so the video area never ends
            // up one pixel short of the computed ratio.
            if (initWindowWidth - (int)(initWindowWidth) > 0)
            {
                // Example: 422.1 becomes 423, while 980 stays 980.
                initWindowWidth = (int)(initWindowWidth) + 1;
            }

            if (initWindowHeight - (int)(initWindowHeight) > 0)
            {
                initWindowHeight = (int)(initWindowHeight) + 1;
            }

            if (isRotate & isAvoid)
            {
                SetWindowOutOfScreen();
                // Width and height are set in an order that grows the longer side last. This keeps
                // each intermediate WINDOWPOSCHANGING, which derives width from height, from
                // clamping against the old orientation.
                if (initWindowHeight > initWindowWidth)
                {
                    this.Width = this.initWindowWidth;
                    this.Height = initWindowHeight;
                }
                else
                {
                    this.Height = initWindowHeight;
                    this.Width = this.initWindowWidth;
                }
                // The 100 ms wait lets the new Width and Height settle before repositioning around
                // the old centre (midX, midY). That centre was captured before the resize, so the
                // window rotates in place.
                Task.Factory.StartNew(() =>
                {
                    // This runs on a pool thread; the work after the sleep is marshalled back to
                    // the UI thread.
                    Thread.Sleep(TimeSpan.FromMilliseconds(100));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        AdjustWindowPositionInsideScreen(midX - this.initWindowWidth / 2, midY - this.initWindowHeight / 2, showPop);
                        // A landscape video scene goes straight to maximised after rotation. The
                        // side pop is closed first and isFullScreenBottombarShow remembers that it
                        // should reappear as the full-screen bottom bar.
                        if (IsVideoScene() && IsLandScape() && isMainCastingWindow)
                        {
                            if (showPop || this.Pop.IsOpen)
                            {
                                showPop = false;
                                HidePop();
                                isFullScreenBottombarShow = true;
                            }
                            SystemCommands.MaximizeWindow(this);
                        }
                        // The player is told the new rotation only after the window has its new
                        // size and position.
                        SendOrientationCmd(_orientation);
                        if (showPop)
                        {
                            OpenPop();
                        }
                    });
                });
            }
            else
            {
                this.Width = initWindowWidth;
                this.Height = initWindowHeight;
            }

            // This is first set from the initial sizes, and it is the value DragHook uses when the
            // early return below is taken. Otherwise it is replaced by the applied Width and
            // Height further down.
            _aspectRatio = (double)initWindowWidth / initWindowHeight;
            Log.D("AdjustWindow1 windowState:{0} width:{1} height:{2} TP_HEIGHT_DICT:{3} TP_WIDTH_DICT:{4}", WindowState, this.Width, this.Height, App.TP_HEIGHT_DICT[(int)castingPort], App.TP_WIDTH_DICT[(int)castingPort]);

            // A maximised landscape window is laid out by AdjustLandMaxWindow; the child layout
            // below would shrink it back.
            if (IsLandScape() && (WindowState == WindowState.Maximized))
            {
                return;
            }

            // Users can shrink the window to 60% of the freshly computed size at most.
            this.MinHeight = this.Height * 0.6d;
            var formhostHeight = initFormHostHeight;
            var toolbarheight = initToolbarHeight;
            var rootheight = this.Height;
            var rootwidth = this.Width;

            // RootView and the three overlays cover the whole window. The overlays and the video
            // host are pushed below the toolbar by a top margin equal to its height.
            RootView.Width = rootwidth;
            RootView.Height = rootheight;

            ToolBar.Visibility = Visibility.Visible;
            ToolBar.Width = rootwidth;
            ToolBar.Height = toolbarheight;
            ToolBar.Margin = new Thickness(0, 0, 0, 0);

            ScreenLockedHint.Width = RootView.Width;
            ScreenLockedHint.Height = RootView.Height;
            ScreenLockedHint.Margin = new Thickness(0, toolbarheight, 0, 0);
            Hintmask.Width = RootView.Width;
            Hintmask.Height = RootView.Height;
            Hintmask.Margin = new Thickness(0, toolbarheight, 0, 0);
            // The hint image sits with its bottom edge on the overlay's vertical centre. Example:
            // an overlay 980 high with a 130 image gives a top margin of 360.
            ScreenLockedHintImage.Margin = new Thickness(0, ScreenLockedHint.Height / 2 - ScreenLockedHintImage.Height, 0, 0);

            ScreenSecurityHint.Width = RootView.Width;
            ScreenSecurityHint.Height = RootView.Height;
            ScreenSecurityHint.Margin = new Thickness(0, toolbarheight, 0, 0);
            // The security image is positioned from the lock hint's sizes; both overlays have the
            // same height here.
            ScreenSecurityHintImage.Margin = new Thickness(0, ScreenLockedHint.Height / 2 - ScreenLockedHintImage.Height, 0, 0);

            // The host uses the unrounded formHostWidth, so it can be up to one DIP narrower than
            // the rounded window width.
            FormHost.Width = formHostWidth;
            FormHost.Height = formhostHeight;
            FormHost.Margin = new Thickness(0, toolbarheight, 0, 0);
            ShowHintmask();

            //锁屏截图默认隐藏,在发生锁屏截图时显示,在恢复锁屏截图时隐藏
            if (!App.isShowingScreenHint)
            {
                ScreenShotImage.Width = rootwidth;
                ScreenShotImage.Height = formhostHeight;
                ScreenShotImage.Margin = new Thickness(0, toolbarheight, 0, 0);
                ScreenShotImage.Visibility = Visibility.Visible;
            }

            // The child controls are rescaled from the final Width.
            CalculateChild(IsLandScape());

            Log.D($"GetBasicSize Width: {Width}  Height: {Height}");

            //更新比例
            _aspectRatio = (double)Width / Height;// 初始化窗口的宽高比例
            basicWidth = Width;
            basicHeight = Height;

            // UpdateLayout runs measure and arrange now, so the new sizes are in effect before
            // callers continue.
            this.UpdateLayout();
        }

        //当Window窗口发生横屏全屏切换时调用 会调整Window窗口大小至屏幕边缘或使Window整体完全处于屏幕中
        private void AdjustWindowPositionInsideScreen(double left, double top, bool showPop)
        {
            // Clamps a requested top-left so the window stays inside the stored work area,
            // together with the pop column when a pop is open. It then moves the window with
            // SetWindowPos.
            double rightWidth = Width;
            double bottomHeight = Height;
            if (showPop || NavBottomPop.IsOpen)
            {
                // Pop's width is added even when only NavBottomPop is open. Example: left 1700
                // with Width 450 and Pop width 52 gives rightWidth 552, so on a 1920 work area the
                // left becomes 1368.
                rightWidth += Pop.Width + 50;
            }

            double dpiScaling = ScreenHelper.GetCurrentScale();

            // The left edge is clamped to [0, workAreaWidth - rightWidth]. rightWidth includes the
            // side pop plus a 50 margin when it is shown, so the pop stays on screen as well.
            int positionX = (int)((left < 0 ? 0 : left + rightWidth > workAreaWidth ? workAreaWidth - rightWidth : left) / dpiScaling);
            // Vertically only the window's own height counts. Example: top -20 becomes 0, and top
            // 100 with Height 1000 on a 1040 work area becomes 40.
            int positionY = (int)((top < 0 ? 0 : top + Height > workAreaHeight ? workAreaHeight - Height : top) / dpiScaling);

            IntPtr hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
            // Flags 69 include SWP_NOSIZE and SWP_NOZORDER, so only the position changes; the cx
            // and cy of 0 are ignored. Coordinates are divided by the DPI scale because
            // SetWindowPos takes device pixels while the inputs are in the same scaled units as
            // workAreaWidth.
            PhoneWindowWinApi.SetWindowPos(hWnd, HWND_TOPMOST, positionX, positionY, 0, 0, 69);
        }

        private void SetWindowOutOfScreen()
        {
            // The window is parked far off-screen while its size is swapped for the new
            // orientation, so the intermediate wrong-ratio frame is not visible. The delayed
            // AdjustWindowPositionInsideScreen brings it back.
            int x = int.MinValue + 1;
            IntPtr hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
            PhoneWindowWinApi.SetWindowPos(hWnd, HWND_TOPMOST, x, 0, 0, 0, 69);
        }

        // 保证窗口的size的比例正确，是以tp输出分辨率的比例或更大
        void AdjustWindow1()
        {
            // Keeps the current width and recomputes the height. The video height follows from the
            // width and the stream ratio, and the toolbar takes what is left, never more than
            // initToolbarHeight. Landscape-maximised windows are left to AdjustLandMaxWindow.
            Log.D("AdjustWindow1 windowState:{0} width:{1} height:{2} TP_HEIGHT_DICT:{3} TP_WIDTH_DICT:{4}", WindowState, this.Width, this.Height, App.TP_HEIGHT_DICT[(int)castingPort], App.TP_WIDTH_DICT[(int)castingPort]);
            if (IsLandScape() && (WindowState == WindowState.Maximized))
            {
                return;
            }

            // An odd height is bumped to even before the split into toolbar and video heights.
            if (this.Height % 2 != 0)
            {
                this.Height += 1;
            }

            double formRadtio;
            if (IsLandScape())
            {
                // In landscape the ratio is height over width, so dividing the width by it gives
                // width times TP_WIDTH / TP_HEIGHT. Example: width 980 with a 1080x2400 stream
                // gives 441.
                formRadtio = (double)App.TP_HEIGHT_DICT[(int)castingPort] / (double)App.TP_WIDTH_DICT[(int)castingPort];
            }
            else
            {
                formRadtio = (double)App.TP_WIDTH_DICT[(int)castingPort] / (double)App.TP_HEIGHT_DICT[(int)castingPort];
            }
            Log.D("formRadtio {0}", formRadtio);
            // The form host takes the full width, and its height follows the stream ratio.
            // Whatever height is left over goes to the toolbar, capped at initToolbarHeight, and
            // then the window height is recomputed. Example: width 450 with ratio 0.45 gives 1000
            // for the video plus at most 42*Scale for the toolbar.
            int formhostHeight = (int)(this.Width / formRadtio);
            double toolbarheight = initToolbarHeight;
            // If the window is shorter than the video, the toolbar keeps initToolbarHeight and the
            // window grows. Example: Width 450, Height 900 and ratio 0.45 give a video of 1000 and
            // a new Height of 1042 at Scale 1.
            if (this.Height - formhostHeight > 0)
            {
                toolbarheight = this.Height - formhostHeight;
            }

            if (toolbarheight > initToolbarHeight)
            {
                toolbarheight = initToolbarHeight;
            }

            this.Height = formhostHeight + toolbarheight;

            var rootheight = this.Height;
            var rootwidth = this.Width;

            // From here the child layout matches GetBasicSize, but it uses the toolbar height just
            // computed, and the host takes the full window width.
            RootView.Width = rootwidth;
            RootView.Height = rootheight;

            ToolBar.Visibility = Visibility.Visible;
            ToolBar.Width = rootwidth;
            ToolBar.Height = toolbarheight;
            ToolBar.Margin = new Thickness(0, 0, 0, 0);

            ScreenLockedHint.Width = RootView.Width;
            ScreenLockedHint.Height = RootView.Height;
            ScreenLockedHint.Margin = new Thickness(0, toolbarheight, 0, 0);
            Hintmask.Width = RootView.Width;
            Hintmask.Height = RootView.Height;
            Hintmask.Margin = new Thickness(0, toolbarheight, 0, 0);
            ScreenLockedHintImage.Margin = new Thickness(0, ScreenLockedHint.Height / 2 - ScreenLockedHintImage.Height, 0, 0);

            ScreenSecurityHint.Width = RootView.Width;
            ScreenSecurityHint.Height = RootView.Height;
            ScreenSecurityHint.Margin = new Thickness(0, toolbarheight, 0, 0);
            ScreenSecurityHintImage.Margin = new Thickness(0, ScreenLockedHint.Height / 2 - ScreenLockedHintImage.Height, 0, 0);

            FormHost.Width = rootwidth;
            FormHost.Height = formhostHeight;
            FormHost.Margin = new Thickness(0, toolbarheight, 0, 0);
            ShowHintmask();

            //锁屏截图默认隐藏,在发生锁屏截图时显示,在恢复锁屏截图时隐藏
            if (!App.isShowingScreenHint)
            {
                ScreenShotImage.Width = rootwidth;
                ScreenShotImage.Height = formhostHeight;
                ScreenShotImage.Margin = new Thickness(0, toolbarheight, 0, 0);
                ScreenShotImage.Visibility = Visibility.Visible;
            }

            CalculateChild(IsLandScape());

            Log.D($"GetBasicSize Width: {Width}  Height: {Height}");

            //更新比例
            _aspectRatio = (double)Width / Height;// 初始化窗口的宽高比例

            this.UpdateLayout();
        }

        private void AdjustWindow()
        {
            // PointToScreen needs the element to be shown in a presentation source, hence the
            // visibility check.
            if (RootView.IsVisible)
            {
                POINTX = (int)RootView?.PointToScreen(new Point(0, 0)).X;
            }
            // Every size change also resynchronises the AP toggle with the shared App.isOpenAp
            // flag.
            if (OpenAp.Visibility == Visibility.Visible)
            {
                if (OpenAp.IsChecked != App.isOpenAp)
                {
                    OpenAp.IsChecked = App.isOpenAp;
                }
            }
            //强制横屏占满全屏
            if (IsLandScape() && ischeckMaxbutton)
            {
                AdjustWindow2();
                return;
            }

            //tp手机进行窗口的大小调整
            if (!ischeckMaxbutton && WindowState == WindowState.Maximized && (double)App.TP_HEIGHT_DICT[(int)castingPort] / (double)App.TP_WIDTH_DICT[(int)castingPort] > 1.2)
            {
                // For a maximised window with a tall stream (height over width above 1.2, for
                // example 2400 / 1080 = 2.22), AdjustWindow2 first fits the width to the height.
                // AdjustWindow1 still runs afterwards and refits the height to that width.
                AdjustWindow2();
            }

            AdjustWindow1();
        }
        //保证整体的比例是正确的 整体窗口才是要求的比例
        void AdjustWindow2()
        {
            // Keeps the current height and derives the width, so the whole window has the required
            // ratio. Example in portrait: Height 1040 with initWindowHeight 980 caps the scale at
            // 1, so the toolbar stays 42, the video is 998 high and the width is 449.1 for a 0.45
            // ratio.
            Log.D("AdjustWindow2 windowState:{0} width:{1} height:{2}", WindowState, this.Width, this.Height);
            if (IsLandScape() && (WindowState == WindowState.Maximized))
            {
                return;
            }
            var orgHeight = Height;
            // The toolbar shrinks in proportion when the window is shorter than its initial
            // height, but never grows: the scale is capped at 1.
            var heightScale = orgHeight / initWindowHeight;
            heightScale = heightScale > 1 ? 1 : heightScale;

            Log.DTccp("toolbarHeight {0} {1}", initToolbarHeight, heightScale);

            double toolbarHeight = 0;
            double bottomHeight = 0;
            if (IsLandScape())
            {
                // In landscape the toolbar is 1 DIP taller and the video area 2 DIP taller than a
                // plain split gives, so the two overlap slightly.
                toolbarHeight = initToolbarHeight * heightScale + 1;
                if (orgHeight - toolbarHeight + 2 > 0)
                {
                    bottomHeight = orgHeight - toolbarHeight + 2;
                }
            }
            else
            {
                toolbarHeight = initToolbarHeight * heightScale;
                if (orgHeight - toolbarHeight > 0)
                {
                    bottomHeight = orgHeight - toolbarHeight;
                }
            }

            // Landscape uses TP_HEIGHT / TP_WIDTH here and portrait uses TP_WIDTH / TP_HEIGHT;
            // both are multiplied by the video height.
            double windowWidth = (IsLandScape() ? (double)App.TP_HEIGHT_DICT[(int)castingPort] / (double)App.TP_WIDTH_DICT[(int)castingPort] : (double)App.TP_WIDTH_DICT[(int)castingPort] / (double)App.TP_HEIGHT_DICT[(int)castingPort]) * bottomHeight;

            // The window's width is replaced, but its height is left as it was.
            this.Width = windowWidth;
            RootView.Width = windowWidth;
            RootView.Height = orgHeight;
            ScreenLockedHint.Width = RootView.Width;
            ScreenLockedHint.Height = RootView.Height;
            ScreenLockedHint.Margin = new Thickness(0, toolbarHeight, 0, 0);
            Hintmask.Width = RootView.Width;
            Hintmask.Height = RootView.Height;
            Hintmask.Margin = new Thickness(0, toolbarHeight, 0, 0);
            ScreenLockedHintImage.Margin = new Thickness(0, ScreenLockedHint.Height / 2 - ScreenLockedHintImage.Height, 0, 0);

            ScreenSecurityHint.Width = RootView.Width;
            ScreenSecurityHint.Height = RootView.Height;
            ScreenSecurityHint.Margin = new Thickness(0, toolbarHeight, 0, 0);
            ScreenSecurityHintImage.Margin = new Thickness(0, ScreenLockedHint.Height / 2 - ScreenLockedHintImage.Height, 0, 0);

            ToolBar.Visibility = Visibility.Visible;
            ToolBar.Width = windowWidth;
            ToolBar.Height = toolbarHeight;
            ToolBar.Margin = new Thickness(0, 0, 0, 0);
            FormHost.Width = windowWidth;
            FormHost.Height = bottomHeight;
            FormHost.Margin = new Thickness(0, toolbarHeight, 0, 0);
            ShowHintmask();

            //锁屏截图默认隐藏,在发生锁屏截图时显示,在恢复锁屏截图时隐藏
            if (!App.isShowingScreenHint)
            {
                ScreenShotImage.Width = windowWidth;
                ScreenShotImage.Height = bottomHeight;
                ScreenShotImage.Margin = new Thickness(0, toolbarHeight, 0, 0);
                ScreenShotImage.Visibility = Visibility.Visible;
            }

            CalculateChild(IsLandScape());

            Log.D($"GetBasicSize Width: {Width}  Height: {Height}");

            // When the maximise button was pressed in landscape, the restore size is set to a
            // tenth of the primary screen before MaximizeWindow runs. The maximised landscape
            // layout then comes from StateChanged.
            if (IsLandScape() && ischeckMaxbutton)
            {
                this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 10;
                this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 10;
            }
            //更新比例
            _aspectRatio = (double)Width / Height;// 初始化窗口的宽高比例

            this.UpdateLayout();
        }

        private void AdjustLandMaxWindow()
        {
            // Lays out the children for a landscape window maximised to the whole screen. The
            // toolbar is hidden, the video starts at the top, and the lock and security images are
            // centred using the DPI scale. PhoneWindow2_StateChanged calls it after setting Width
            // and Height to the screen size.
            Log.DTccp("AdjustLandMaxWindow");

            var Scale = ScreenHelper.GetCurrentScale();
            // In landscape full screen the toolbar is hidden at zero height and the video starts
            // at the top, scaled by the DPI factor.
            RootView.Width = this.Width * Scale;
            RootView.Height = this.Height;
            ScreenLockedHint.Width = RootView.Width;
            ScreenLockedHint.Height = RootView.Height;
            ScreenLockedHint.Margin = new Thickness(0, 0, 0, 0);
            // Example: an overlay 1080 high at scale 1.5 gives 1080 * 1.5 / 2 - 130 = 680 for a
            // 130 image.
            ScreenLockedHintImage.Margin = new Thickness(0, (ScreenLockedHint.Height * Scale) / 2 - ScreenLockedHintImage.Height, 0, 0);

            Hintmask.Width = RootView.Width;
            Hintmask.Height = RootView.Height;
            Hintmask.Margin = new Thickness(0, 0, 0, 0);

            ScreenSecurityHint.Width = RootView.Width;
            ScreenSecurityHint.Height = RootView.Height;
            ScreenSecurityHint.Margin = new Thickness(0, 0, 0, 0);
            ScreenSecurityHintImage.Margin = new Thickness(0, (ScreenSecurityHint.Height * Scale) / 2 - ScreenSecurityHintImage.Height, 0, 0);

            ToolBar.Width =this.Width * Scale;
            ToolBar.Height = 0;
            ToolBar.Visibility = Visibility.Hidden;

            FormHost.Width = this.Width * Scale;
            FormHost.Height = this.Height * Scale;
            ShowHintmask();
            FormHost.Margin = new Thickness(0, 0, 0, 0);

            ScreenShotImage.Width = this.Width;
            ScreenShotImage.Height = this.Height;
            ScreenShotImage.Margin = new Thickness(0, 0, 0, 0);
            // The screenshot image is hidden while the window is full screen.
            ScreenShotImage.Visibility = Visibility.Hidden;

            this.UpdateLayout();
        }

        private void PhoneWindow2_StateChanged(object sender, EventArgs e)
        {
            // Maximised lays the window out full screen in landscape, or at full working-area
            // height in portrait. Normal rebuilds the base size, and Minimized stops the auto-hide
            // timer. The pop handling at the end runs for every state.
            Log.D("PhoneWindow2_StateChanged{0}", WindowState);
            if (WindowState == WindowState.Maximized)
            {
                // The maximise and restore buttons share one spot, and only one of them is
                // visible.
                WindowMax.Visibility = Visibility.Hidden;
                WindowRetore.Visibility = Visibility.Visible;

                if (IsLandScape())
                {
                    // The topmost value is saved before it is forced on below.
                    SaveTopMostState();
                    IntPtr hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
                    if (hWnd != IntPtr.Zero)
                    {
                        // Resizing is disabled while maximised in landscape. The window is sized
                        // to the whole screen, not the work area, and is forced topmost, covering
                        // the taskbar. SaveTopMostState keeps the earlier topmost value so
                        // RestoreTopMostState can return to it.
                        this.ResizeMode = ResizeMode.NoResize;

                        double screenWidth = ScreenHelper.GetScreenWidth();
                        double screenHeight = ScreenHelper.GetScreenHeight();
                        this.Width = screenWidth;
                        this.Height = screenHeight;

                        AdjustLandMaxWindow();

                        PhoneWindowWinApi.SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, 69);
                        // Passing true as the second argument also writes topmost into the view
                        // model, so the pin button shows as selected.
                        SyncTopMostState(true, true);
                        // Clearing the flag keeps later size changes from taking the
                        // maximise-button path in AdjustWindow.
                        ischeckMaxbutton = false;
                    }
                }
                else
                {
                    IntPtr hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
                    if (hWnd != IntPtr.Zero)
                    {
                        // Portrait maximise uses the full working-area height, with width derived
                        // from _aspectRatio. The window keeps its horizontal position (POINTX)
                        // unless it plus the open pop would run past the right edge, in which case
                        // it is pushed left.
                        int workingAreaHeight = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
                        this.Height = workingAreaHeight;
                        int workingAreaWidth = (int)(workingAreaHeight * _aspectRatio);
                        if (this.Pop.IsOpen || this.NavBottomPop.IsOpen)
                        {
                            // Only the 60 is divided by the scale; the pop width is added whole.
                            // Example: a Pop width of 52 at scale 1.5 adds 52 + 40 = 92.
                            workingAreaWidth = workingAreaWidth + (int)(Pop.Width + 60 / ScreenHelper.GetCurrentScale());
                        }
                        int curPositionX = 0;
                        // Example: with a working width of 1920 and a window 468 wide with no pop,
                        // a POINTX of 1500 is not below 1452, so the window goes to X 1452. A
                        // POINTX of 300 would keep it at 300.
                        if (POINTX < System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - workingAreaWidth)
                        {
                            curPositionX = POINTX < 0 ? 0 : POINTX;
                        }
                        else
                        {
                            curPositionX = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - workingAreaWidth;
                        }
                        // Flags 68 keep the z-order but allow size and move, unlike the 69 used
                        // elsewhere.
                        PhoneWindowWinApi.SetWindowPos(hWnd, 0, curPositionX, 0, (int)(this.Width), workingAreaHeight, 68);
                    }
                }
                // The native preview is resized after the new layout is in place.
                UpdatePrevieSize();
                // The shared loaded-and-visible flag is true while the window is maximised or
                // normal and false while it is minimised.
                modifyWindowPhoneNotificationState("WindowState Maximized", true);
            }
            else if (WindowState == WindowState.Normal)
            {
                // Stopping the timer keeps it from hiding bars after the window has left full
                // screen.
                StopTimer();
                WindowMax.Visibility = Visibility.Visible;
                WindowRetore.Visibility = Visibility.Hidden;
                // Restores the topmost value saved when landscape was maximised, provided the
                // saved slot still belongs to this port.
                RestoreTopMostState();
                ShowOrHideMaxBar(false);
                // Restoring recomputes the base size from scratch because the maximised layout has
                // overwritten every child size.
                GetBasicSize();
                UpdatePrevieSize();
                modifyWindowPhoneNotificationState("WindowState Normal", true);
                if (isFullScreenBottombarShow && !Pop.IsOpen)
                {
                    OpenPop();
                    isFullScreenBottombarShow = false;
                }
                OpenAp.IsChecked = App.isOpenAp;
            }
            else if (WindowState == WindowState.Minimized)
            {
                StopTimer();
                ShowOrHideMaxBar(false);
                modifyWindowPhoneNotificationState("WindowState Minimized)", false);
            }

            // isRecoverPop is set when minimising hid the pop, so the pop reopens as soon as the
            // window is visible again.
            if (WindowState != WindowState.Minimized && isRecoverPop)
            {
                isRecoverPop = false;
                if (!this.Pop.IsOpen)
                {
                    OpenPop();
                }
            }

            // This check comes after the restore check. A minimise therefore sets isRecoverPop,
            // and the next state that is not minimised reopens the pop.
            if (WindowState == WindowState.Minimized && this.Pop.IsOpen)
            {
                isRecoverPop = true;
                HidePop();
            }
        }

        private void InitViewModel()
        {
            Log.D("InitViewModel {0}", _showNavBottom);
            // A new GUID key each time makes the container build a fresh view model that it does
            // not keep, so every window has its own.
            _viewModel = SimpleIoc.Default.GetInstanceWithoutCaching<PhoneWindowViewModel>($"{Guid.NewGuid().ToString()}");
            DataContext = _viewModel;
        }

        private void PhoneWindow2_Activated(object sender, EventArgs e)
        {
            Log.DTccp("PhoneWindow2_StateChanged");
            // On the first activation after the window lost focus, isWindowActivated is still
            // false here.
            if (!isWindowActivated)
            {
                if (isMainCastingWindow)
                {
                    // The activation branch calls OpenPop only when Pop is already open; this
                    // reapplies its size and position after focus returns.
                    if (Pop.IsOpen)
                        OpenPop();
                }
                else
                {
                    // Secondary windows reopen their bottom pop each time they regain focus.
                    StartNavBottomPop();
                }
            }
            isWindowActivated = true;
            // The right-click mouse hook is attached only while active, so a right click elsewhere
            // does not send Back to the phone. Deactivated detaches it.
            MouseHook.Instance.MouseMoveEvent += ShortcutKey_MouseClickEvent;
            // Reapplies the view model's topmost value, which another window's toggle may have
            // changed.
            SyncTopMostState(_viewModel.GetTopMost());
        }

        private void PhoneWindow2_Deactivated(object sender, EventArgs e)
        {
            MouseHook.Instance.MouseMoveEvent -= ShortcutKey_MouseClickEvent;
            isWindowActivated = false;
        }

        private void PhoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Log.E("PhoneWindow PhoneWindow_Loaded");
            Log.DTag("Performance", "PhoneWindow_Loaded");
            // The AP controls are hidden for every window; the else branch repeats this for
            // secondary windows.
            ImageAp.Visibility = Visibility.Collapsed;
            OpenAp.Visibility = Visibility.Collapsed;
            modifyWindowPhoneNotificationState("PhoneWindow Loaded", true);
            if (isMainCastingWindow)
            {
                AppName.Visibility = Visibility.Hidden;
                // Only the main window follows nav-bar changes, since only it shows the side Pop
                // whose height depends on them.
                TccpLibCallbackHelper.Instance.OnNavModeChangeCallback += OnNavModeChangeCallback;
                OpenPop();
            }
            else
            {
                ImageAp.Visibility = Visibility.Collapsed;
                OpenAp.Visibility = Visibility.Collapsed;
                PopShow.Visibility = Visibility.Collapsed;
                StartNavBottomPop();
            }

            // These handlers live on shared singletons and are detached in PhoneWindow_Unloaded.
            // Each handler does its own port filtering where it filters at all.
            TccpLibCallbackHelper.Instance.OnRunningContentChangedEventCallback += OnRunningContentChangedEventCallback;
            // Tells the local socket client that casting is on. PhoneWindow2_Closed sends false
            // for the main window.
            LocalSocketClientHelper.Instance.SendIsCasting(true);
            TccpLibCallbackHelper.Instance.OnRotateScreenCallback += OnRotateScreenCallback;
            // The last recorded scene is replayed at background priority after load, so a video
            // already playing when the window opens triggers the landscape maximise.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OnSceneChangeCallback(0, PhoneWindowUtils.Instance.sceneRecorded);
            }), DispatcherPriority.Background);
            TccpLibCallbackHelper.Instance.OnSceneChangeCallback += OnSceneChangeCallback;
            TccpLibCallbackHelper.Instance.OnDragEventCallback += OnDragEventCallback;
            TccpLibCallbackHelper.Instance.OnToggleDisplayStateChangeCallback += OnToggleDisplayStateChangeCallback;

            // The same display-state handler is fed by both the native library and the socket
            // layer.
            SocketOperations.Instance.displayStateChangeEvent += OnToggleDisplayStateChangeCallback;
            SocketOperations.Instance.onOpenApResultCallbackEvent += OnOpenApResultCallback;
            TccpLibCallbackHelper.Instance.OnSetOnVideoConfigChangeCallback += Instance_OnSetOnVideoConfigChangeCallback;
            TccpLibCallbackHelper.Instance.OnStopPlayCallbackCallbackEven += Instance_OnStopPlayCallbackCallbackEven;

            RootView.Drop += DropFile;
            RootView.PreviewDrop += PreviewDropFile;
            // Every layout change of the host resizes the native preview.
            FormHost.SizeChanged += FormHost_SizeChanged;
            // The host child must exist before its handle is given to the player, so these two
            // calls must stay in this order.
            IntPtr videoHandle = InitPreviewHandle();
            SetupPreview(videoHandle);

            // Each change the watcher reports for a matching file is passed to DeleteTmpFile,
            // which deletes that file.
            FileSystemWatcherHelper.Instance.OnFileModifyDeteced += Instance_OnFileModifyDeteced;
            FileSystemWatcherHelper.Instance.StartWatcher("*.obreren");

            RegisterMessage();
            //timer
            ThreadTimer = new System.Threading.Timer(ThreadMethod, null, Timeout.Infinite, Timeout.Infinite);
            // The global mouse hook drives pop repositioning, the full-screen bars and the
            // portrait drag.
            MouseHook.Instance.MouseMoveEvent += Instance_MouseMoveEvent;
            ShowHintmask();
            // The main window subscribes to key-down and key-up and starts the global hook.
            // Secondary windows subscribe only to key-up and do not start the hook.
            if (isMainCastingWindow)
            {
                StartKeyHookListen();
            }
            else
            {
                StartKeyUpListen();
            }
        }

        private void OnRunningContentChangedEventCallback(int port, string appName, string packageName, string iconBase64, bool canReparent, int appType)
        {
            // All casting windows share these callbacks, and each filters by its own port.
            if (port != castingPort) return;
            if (isMainCastingWindow)
            {
                // This one package name always disables Reparent, whatever the phone reports.
                if (packageName != null && packageName.Equals("com.meldaria.hilauncher.upgrade"))
                {
                    this.canReparent = false;
                }
                else
                {
                    this.canReparent = canReparent;
                }

                // Recomputed right away because canReparent is one of its inputs.
                this.Reparent.IsEnabled = HandleMainPhoneWindowCanReparent();
            }
            else
            {
                // Secondary windows show the foreground app's name in the toolbar and in the
                // title.
                AppName.Text = appName;
                this.Title = appName;
            }

            if (!isMainCastingWindow)
            {
                // The icon comes from the base64 image the phone reports.
                Icon = SL.DragAdorner.ConvertImage(iconBase64);
            }
        }

        /// <summary>
        /// The native library reports that this port's stream has stopped playing, so the window
        /// closes.
        /// </summary>
        private void Instance_OnStopPlayCallbackCallbackEven(int port)
        {
            if (port != (int)castingPort)
                return;
            Log.D("Instance_OnStopPlayCallbackCallbackEven {0}", port);
            OnCloseWindow();
        }

        public void Instance_OnSetOnVideoConfigChangeCallback(int wPort, int width, int height)
        {
            if (castingPort != wPort)
            {
                return;
            }
            Log.DTccp("Instance_OnSetOnVideoConfigChangeCallback {0}", wPort);
            Log.DTccp($"{WindowState}");
            // App.TP_WIDTH and App.TP_HEIGHT keep the last reported size from any port.
            App.TP_WIDTH = width;
            App.TP_HEIGHT = height;
            // Storing the new resolution first is required: every ratio calculation after this
            // reads the per-port dictionaries.
            App.TP_WIDTH_DICT[wPort] = width;
            App.TP_HEIGHT_DICT[wPort] = height;
            // The minimums are cleared so the window can shrink to the new ratio; MinHeight is set
            // again below.
            this.MinWidth = 0;
            this.MinHeight = 0;
            bool showPop = false;
            if (this.Pop.IsOpen)
            {
                showPop = true;
                HidePop();
            }
            // The old position is taken from the toolbar's top-left corner in screen coordinates.
            var tpoint = ToolBar.PointToScreen(new Point(0, 0));
            var windowLeft = tpoint.X;
            var windowTop = tpoint.Y;
            var windowWidth = this.Width;
            var windowHeight = this.Height;
            var formhostWidth = FormHost.Width;
            var formhostHeight = FormHost.Height;

            var radio = (double)App.TP_WIDTH_DICT[(int)castingPort] / (double)App.TP_HEIGHT_DICT[(int)castingPort];
            if (IsLandScape())
            {
                Log.D("windowTop:{0} formhostHeight{1} radtio{2}", windowTop, formhostHeight, radio);
                // In landscape the width is kept and the height follows the new ratio. Portrait
                // keeps the height and changes the width. In both cases the window is recentred on
                // its old middle along the axis that changed.
                formhostHeight = formhostWidth * radio;
                windowTop = windowTop + windowHeight / 2 - formhostHeight / 2;
                // Example: a video width of 980 and a new ratio of 0.5 give a height of 490. A
                // window of 483 with a 441 video becomes 532, rounded up to 533.
                this.Height = this.Height - FormHost.Height + formhostHeight;
                // Adds 1 after truncating, so the height is always rounded up, even when it is
                // already whole.
                this.Height = (int)(this.Height) + 1;
                FormHost.Height = formhostHeight;
                Log.D("windowTop:{0} formhostHeight{1}", windowTop, formhostHeight);
            }
            else
            {
                Log.D("windowTop:{0} formhostHeight{1} radtio{2}", windowTop, formhostHeight, radio);
                formhostWidth = formhostHeight * radio;
                // Example: a video height of 938 and a new ratio of 0.5 give width 469, and the
                // window becomes 470 wide. Left moves by half the width change so the centre stays
                // put.
                windowLeft = windowLeft + windowWidth / 2 - formhostWidth / 2;
                FormHost.Width = formhostWidth;
                this.Width = (int)(formhostWidth) + 1;
            }

            // Users can shrink the window to 60% of the new height.
            this.MinHeight = this.Height * 0.6d;

            if (videoPtr != IntPtr.Zero)
            {
                Log.D("update preview size: {0} {1}", FormHost.Width, FormHost.Height);
                TccpLibHelper.Instance.UpdateSziePreview(videoPtr);
                TccpLibHelper.Instance.RefreshPreview(videoPtr);
                // Repositioning happens only once a preview exists, using coordinates taken from
                // the toolbar's screen position.
                AdjustWindowPositionInsideScreen(windowLeft, windowTop, showPop);
                this.UpdateLayout();
            }

            if (showPop)
            {
                OpenPop();
            }
        }

        private void PhoneWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Log.DTccp("PhoneWindow_Unloaded");
            // Undoes the subscriptions made in the constructor and in PhoneWindow_Loaded. The
            // display-settings handler is removed in PhoneWindow2_Closed instead.
            SizeChanged -= PhoneWindow_SizeChanged;
            StateChanged -= PhoneWindow2_StateChanged;
            TccpLibCallbackHelper.Instance.OnRotateScreenCallback -= OnRotateScreenCallback;
            TccpLibCallbackHelper.Instance.OnDragEventCallback -= OnDragEventCallback;
            TccpLibCallbackHelper.Instance.OnToggleDisplayStateChangeCallback -= OnToggleDisplayStateChangeCallback;
            SocketOperations.Instance.displayStateChangeEvent -= OnToggleDisplayStateChangeCallback;
            TccpLibCallbackHelper.Instance.OnSceneChangeCallback -= OnSceneChangeCallback;
            SocketOperations.Instance.onOpenApResultCallbackEvent -= OnOpenApResultCallback;
            TccpLibCallbackHelper.Instance.OnSetOnVideoConfigChangeCallback -= Instance_OnSetOnVideoConfigChangeCallback;
            TccpLibCallbackHelper.Instance.OnStopPlayCallbackCallbackEven -= Instance_OnStopPlayCallbackCallbackEven;

            if (isMainCastingWindow)
            {
                // Only the main window subscribed to nav-mode changes.
                TccpLibCallbackHelper.Instance.OnNavModeChangeCallback -= OnNavModeChangeCallback;
            }
            TccpLibCallbackHelper.Instance.OnRunningContentChangedEventCallback -= OnRunningContentChangedEventCallback;
            RootView.Drop -= DropFile;
            RootView.PreviewDrop -= PreviewDropFile;
            FormHost.SizeChanged -= FormHost_SizeChanged;
            FileSystemWatcherHelper.Instance.OnFileModifyDeteced -= Instance_OnFileModifyDeteced;
            FileSystemWatcherHelper.Instance.StopWatcher();
            MouseHook.Instance.MouseMoveEvent -= Instance_MouseMoveEvent;
            UnRegisterMessage();
            if (isMainCastingWindow)
            {
                // The key-hook teardown mirrors the setup chosen in Loaded.
                StopKeyHookListen();
            }
            else
            {
                StopKeyUpListen();
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Log.DTccp("SystemEvents_DisplaySettingsChanged");
            // A resolution or DPI change alters the work area, so the base size is rebuilt.
            GetBasicSize();
        }

        private void RegisterMessage()
        {
            Log.DTccp("RegisterMessage");
            // Messenger messages are matched by type and token string, and every window receives
            // each one. The key_event and window_top handlers filter by port; the others act on
            // every window.
            Messenger.Default.Register<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
            Messenger.Default.Register<int>(this, "window_top", ToggleWindowTop);
            Messenger.Default.Register<PhoneWindowConstant.P2P_STATE>(this, "p2p_state_change", HandleP2pConnectStateChanged);
            Messenger.Default.Register<bool>(this, "AllowPhoneWindowDragDrop", AllowPhoneWindowDragDrop);
            if (isMainCastingWindow)
            {
                // Only the main window tracks the window count, because only it has a Reparent
                // button.
                Messenger.Default.Register<int>(this, "phone_window_count_changed", HandlePhoneWindowCountChanged);
            }
        }

        private void UnRegisterMessage()
        {
            Log.DTccp("UnRegisterMessage");
            // Unregistering must repeat the same type, token and handler used in RegisterMessage.
            Messenger.Default.Unregister<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
            Messenger.Default.Unregister<int>(this, "window_top", ToggleWindowTop);
            Messenger.Default.Unregister<PhoneWindowConstant.P2P_STATE>(this, "p2p_state_change", HandleP2pConnectStateChanged);
            Messenger.Default.Unregister<bool>(this, "AllowPhoneWindowDragDrop", AllowPhoneWindowDragDrop);
            if (isMainCastingWindow)
            {
                Messenger.Default.Unregister<int>(this, "phone_window_count_changed", HandlePhoneWindowCountChanged);
            }
        }

        private IntPtr InitPreviewHandle()
        {
            // The handle read here is not used. The preview renders into the PictureBox created
            // below, whose HWND is handed to the native player.
            var hWnd = new WindowInteropHelper(this).Handle;
            Log.E("PhoneWindow InitPreviewHandle");

            var faceWindow = new System.Windows.Forms.PictureBox
            {
                Width = 0,
                Height = 0,
                BackColor = System.Drawing.Color.Yellow,
            };

            FormHost.Child = faceWindow;
            ShowHintmask();
            // Reading Handle creates the PictureBox's native window if it does not exist yet.
            return faceWindow.Handle;
        }

        private void RefreshScreenShot()
        {
            SetImageSource();
        }

        private void SetImageSource()
        {
            // Copies what the preview window is showing into a bitmap with BitBlt and puts it in
            // ScreenShotImage. The size is the host size divided by the DPI scale. Example: a
            // 450x1000 host at scale 1.25 gives a 360x800 bitmap.
            Log.DTccp("SetImageSource");
            var pbScale = ScreenHelper.GetCurrentScale();
            var pbWidth = (int)(FormHost.Width / pbScale);
            var pbHeight = (int)(FormHost.Height / pbScale);
            var graphics = System.Drawing.Graphics.FromHwnd(FormHost.Child.Handle);
            var myBitmap = new System.Drawing.Bitmap(pbWidth, pbHeight, graphics);
            var drawGraphics = System.Drawing.Graphics.FromImage(myBitmap);

            var hDrawingDc = graphics.GetHdc();
            var hMemoryDc = drawGraphics.GetHdc();

            // SRCCOPY
            PhoneWindowWinApi.BitBlt(hMemoryDc, 0, 0, pbWidth, pbHeight, hDrawingDc, 0, 0, 0x00CC0020);
            // Both device contexts are released before the bitmap is converted.
            graphics.ReleaseHdc(hDrawingDc);
            drawGraphics.ReleaseHdc(hMemoryDc);

            ScreenShotImage.Source = BitmapUtils.BitmapToImageSource(myBitmap);

            // The bitmap is also written as capture.png in the current working directory.
            myBitmap.Save("capture.png");
        }

        private void SetupPreview(IntPtr handle)
        {
            Log.E("PhoneWindow SetupPreview");
            Log.DTag("Performance", "PhoneWindow SetupPreview");
            // The stream URL is built from the remote IP and the port, which doubles as the
            // display id for this window.
            videoPtr = TccpLibHelper.Instance.SetupPreview("ws://" + App.P2P_REMOTE_IP + ":" + castingPort, App.TP_WIDTH_DICT[(int)castingPort], App.TP_HEIGHT_DICT[(int)castingPort], 0, 0, 0, handle);
            _viewModel.videoPtr = videoPtr;

            if (isMainCastingWindow)
            {
                // Only the main window records its preview handle globally, because
                // ReparentPreviewContent moves other content into it.
                App.MAIN_CASTING_INTPTR = videoPtr;
            }

            // The current rotation is sent as soon as the preview exists, and then the player is
            // told to fit the host size.
            SendOrientationCmd(_orientation);
            TccpLibHelper.Instance.UpdateSziePreview(videoPtr);
        }

        /*预览事件: 拖拽移动窗口*/
        private void Window_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_IsDrag)
            {
                // Capturing the mouse keeps move events coming when the cursor leaves the window
                // during the drag.
                CaptureMouse();
                MouseHook.MOUSEPOINT mousePoint;
                MouseHook.GetCursorPos(out mousePoint);
                // int.MinValue marks "no previous point", so the first move after a drag starts
                // moves the window by 0.
                if (_lastPoint.X == int.MinValue)
                {
                    _lastPoint = mousePoint;
                }

                // Example: a last X of 500 and a current X of 530 move the window 30 pixels right.
                double deltaX = mousePoint.X - _lastPoint.X;

                var hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
                if (hWnd != IntPtr.Zero)
                {
                    MouseHook.GetWindowRect(hWnd, out System.Drawing.Rectangle rect);
                    // Only the horizontal position follows the mouse, and the vertical position is
                    // pinned to 0. This drag is used for a maximised portrait window, which must
                    // stay full height.
                    PhoneWindowWinApi.SetWindowPos(hWnd, 0, rect.Left + (int)deltaX, 0, 0, 0, 69);
                }
                _lastPoint = mousePoint;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Log.DTccp("Window_MouseLeftButtonDown");
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (IsInDragView())
                {
                    // Landscape windows, and any window that is not maximised, use DragMove. A
                    // maximised portrait window is moved by the hook-driven drag instead.
                    if (IsLandScape() || WindowState != WindowState.Maximized)
                    {
                        //这里将大小拖动功能去掉
                        ResizeMode resizeMode = this.ResizeMode;
                        // Resizing is turned off during DragMove, then the previous mode is
                        // restored. The comparison uses the property's current value against the
                        // saved copy.
                        if (ResizeMode != ResizeMode.NoResize)
                        {
                            this.ResizeMode = System.Windows.ResizeMode.NoResize;
                        }

                        this.UpdateLayout();
                        // DragMove returns only when the mouse button is released, so the restore
                        // below runs after the move ends.
                        DragMove();

                        //设置大小拖动功能状态到之前的状态
                        if (ResizeMode != resizeMode)
                        {
                            this.ResizeMode = resizeMode;
                        }

                        this.UpdateLayout();
                    }
                }
            }
        }

        /*执行关闭窗口*/
        private void OnCloseWindow()
        {
            // Close is marshalled to the UI thread because this is reached from native stop
            // callbacks and the P2P message.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Invoke blocks the caller until Close has finished, including the Closed handler.
                mediaElement?.Stop();
                // HintPopup is assigned only by ShowVideoHintmask; ShowWindow always calls it
                // before Show.
                HintPopup.IsOpen = false;
                Close();
            }));
        }

        private void PhoneWindow2_Closed(object sender, EventArgs e)
        {
            Log.ETccp("----- 关闭 video port:{0}", (uint)castingPort);
            // Closed is the last event, so the static subscription from the constructor is removed
            // here.
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            // The host is disposed before and after the native preview is closed; the second call
            // comes after the dictionary entries are removed.
            FormHost?.Dispose();

            // 关闭与服务端的websocket连接
            TccpLibHelper.Instance.NotifyStreamClosed((uint)castingPort);
            // The stream is announced as closed before the native preview is torn down.
            TccpLibHelper.Instance.ClosePreview(videoPtr);
            // Removing this port before sending the count lets the main window re-enable Reparent.
            // A count of zero also closes the audio window.
            bool removed = App.CurrentCastingPhoneWindows.Remove(castingPort);
            Log.D("phoneWindowCount = {0}, removed = {1}", App.CurrentCastingPhoneWindows.Count, removed);
            // Every window receives the new count, and the main window recomputes Reparent from
            // it.
            Messenger.Default.Send(App.CurrentCastingPhoneWindows.Count, "phone_window_count_changed");
            // 当窗口关闭数量为0时，通知音频播放窗口也同时关闭
            if (App.CurrentCastingPhoneWindows.Count == 0)
            {
                Log.ETccp("----- 通知音频窗口关闭");
                Messenger.Default.Send(true, "close_audio_window");
            }

            //是主屏幕 则需要发送给通信模块
            if (isMainCastingWindow)
            {
                // Only the main window reports casting off to the local socket client, matching
                // the true sent in Loaded.
                LocalSocketClientHelper.Instance.SendIsCasting(false);
            }
            // These entries are read by GetBasicSize and the Adjust methods, so nothing on this
            // window may resize it after Closed.
            App.TP_WIDTH_DICT.Remove(castingPort);
            App.TP_HEIGHT_DICT.Remove(castingPort);
            FormHost?.Dispose();
            // Marks the main window as no longer loaded and visible.
            modifyWindowPhoneNotificationState("PhoneWindow Closed", false);
        }

        private void HandleP2pConnectStateChanged(PhoneWindowConstant.P2P_STATE p2pState)
        {
            Log.D($"处理P2P连接状态切换事件 p2pState: {p2pState}");
            // Every state other than DISCONNECT is ignored.
            if (p2pState != PhoneWindowConstant.P2P_STATE.DISCONNECT)
            {
                return;
            }
            OnCloseWindow();
        }

        //----------------------------------------------rotate screen
        private void OnRotateScreenCallback(int id, TccpLibConstant.SCREEN_ORIENTATION screenOrientation, bool rotationWindow)
        {
            Log.DTccp("OnRotateScreenCallback orientation:{0} rotationWindow:{1} port:{2}", screenOrientation, rotationWindow, id);
            if (id != castingPort)
            {
                return;
            }
            // The stamp is taken before any restore or resize, so the size changes that follow
            // fall inside the window IsSizedRealChanged ignores.
            rotateWindowTimeStamp = DateTimeUtil.GetTimeStampInLong();
            if (WindowState == WindowState.Maximized)
            {
                // A rotation always starts from the normal state. A maximised window is restored,
                // and if the bottom bar had replaced the Pop, the Pop is reopened.
                SystemCommands.RestoreWindow(this);
                ischeckMaxbutton = false;
                if (!this.Pop.IsOpen && isFullScreenBottombarShow)
                {
                    OpenPop();
                    isFullScreenBottombarShow = false;
                }
            }
            // A real orientation change rebuilds the whole base size. The same orientation only
            // resends the rotation to the player and re-fits the current size.
            if (this._orientation != screenOrientation)
            {
                this._orientation = screenOrientation;
                GetBasicSize(true, true);
            }
            else
            {
                SendOrientationCmd(_orientation);
                AdjustWindow();
            }
            // Reparent is unavailable in landscape, so it is recomputed after every rotation.
            Reparent.IsEnabled = HandleMainPhoneWindowCanReparent();
        }

        private void SendOrientationCmd(TccpLibConstant.SCREEN_ORIENTATION screenOrientation)
        {
            
            // Values outside the four cases send nothing.
            Log.DTccp("SendOrientationCmd");
            switch (screenOrientation)
            {
                // Portrait and the LAND value both map to rotation 0. IsLandScape treats only LEFT
                // and RIGHT as landscape, using 90 and 270.
                case TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_PORTRAIT:
                    TccpLibHelper.Instance.RotateScreenRotation0Proxy(videoPtr);
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_LEFT:
                    TccpLibHelper.Instance.RotateScreenRotation90Proxy(videoPtr);
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_LAND:
                    TccpLibHelper.Instance.RotateScreenRotation0Proxy(videoPtr);
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_RIGHT:
                    TccpLibHelper.Instance.RotateScreenRotation270Proxy(videoPtr);
                    break;
            }
        }

        //----------------------------------------------drag and drop file

        private void DropFile(object sender, System.Windows.DragEventArgs e)
        {
            Log.DTccp("DropFile");
            // Marking the drop handled stops it from bubbling further; the files themselves are
            // processed in PreviewDropFile.
            e.Handled = true;
        }

        private void PreviewDropFile(object sender, System.Windows.DragEventArgs e)
        {
            Log.DTccp("PreviewDropFile");
            // AllowDrop is off while a drag out of the phone is in progress, so files dropped
            // during that time are ignored.
            if (!RootView.AllowDrop)
            {
                Log.D("控件禁止拖入拖出");
                return;
            }

            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                var filesStr = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                if (filesStr == null || filesStr.Length == 0)
                {
                    Log.E("传入的文件为空, skip");
                    return;
                }

                List<string> pathList = new List<string>();
                bool check2Yuntab = false;
                foreach (string s in filesStr)
                {
                    FileInfo info = new FileInfo(s);
                    // Folders are skipped. Files ending in .temp are the placeholders this app
                    // writes while dragging out of the phone; dropping one back does not count as
                    // an unsupported drop.
                    if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Log.D("不支持传入文件夹: {0}", s);
                        continue;
                    }
                    else if ((Path.GetExtension(s).Equals(".temp")))
                    {
                        // The extension check is case-sensitive, so only a lowercase .temp is
                        // skipped.
                        Log.D(".temp 默认拖出文件temp保存后缀: {0}", s);
                        check2Yuntab = true;
                        continue;
                    }
                    pathList.Add(s);
                }

                // The unsupported-file box appears only when nothing usable was dropped and no
                // .temp placeholder was present.
                if (pathList.Count == 0 && !check2Yuntab)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        UnSpportFileMessageBox.ShowBox();
                    }));
                    return;
                }

                if (pathList.Count > 0)
                {

                    // The remaining files go to the phone behind this window's port. Example:
                    // dropping a folder, a.temp and b.jpg sends only b.jpg, while dropping only a
                    // folder shows the unsupported box.
                    FileTransferInHelper.Instance.TransferStart(pathList.ToArray(), (uint)castingPort);
                }
            }
        }
        private void OnDragEventCallback(string fileInfoJson, string packageName)
        {
            try
            {
                // A parsing failure, or any later one, is logged and the event is dropped.
                var model = Json.ToObject<DragEventModel>(fileInfoJson);

                // Only type 1 events start a drag out of the phone. Drops onto this window are
                // disabled until OnDragDrop or AllowPhoneWindowDragDrop turns them back on.
                if (model.type != 1)
                {
                    return;
                }
                Log.DTccp("OnDragEventCallback");
                RootView.AllowDrop = false;
                // The host's mouse capture is released so the drag window can take the mouse.
                FormHost.ReleaseMouseCapture();

                if (isMainCastingWindow)
                {
                    // Only the main window opens the drag target window over its own bounds, with
                    // OnDragDrop called back with the chosen path. Secondary windows only disable
                    // drops here.
                    DragDropTopWindow.ShowWindow(Width, Height, Left, Top, model, packageName, OnDragDrop, fileInfoJson);
                }
            }
            catch (Exception e)
            {
                Log.ETccp("DragEventCb fail: {0}", e);
            }
        }

        private void OnToggleDisplayStateChangeCallback(TccpLibConstant.DISPLAY_STATE_CHANGE_REASON reason, int displayId, bool pause)
        {
            // A real display id with SCREEN_CHANGE is ignored when the phone supports screen
            // control; that state arrives another way. The -999 id bypasses this filter.
            if (displayId != -999 && reason == TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.SCREEN_CHANGE && LocalSocketClientHelper.Instance.GetAbility("com.meldaria.screen_control"))
            {
                return;//兼容低版本回调
            }
            // A security change for another display is ignored; -1 applies to every window.
            if (displayId != (int)castingPort && displayId != -1 && reason == TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.SECURITY_CHANGE)
            {
                return;
            }
            Log.DTccp("OnToggleDisplayStateChangeCallback {0}", displayId);
            switch (reason)
            {
                case TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.DISPLAY_STATE_CHANGE:
                    //息屏亮屏状态暂时废弃
                    break;
                case TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.SECURITY_CHANGE:
                    // The comparison only guards the assignment; the UI update below runs either
                    // way.
                    if (isSecurity2Pause != pause)
                    {
                        isSecurity2Pause = pause;
                    }
                    break;
                case TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.SCREEN_CHANGE:
                    if (isLocked2Pause != pause)
                    {
                        isLocked2Pause = pause;
                    }
                    break;
            }
            // The visual changes are marshalled to the UI thread. Example: lock true and security
            // false shows the lock hint, hides the security hint, sets the shared
            // App.isShowingScreenHint and, through ShowHintmask, hides the video host.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Log.DTccp("LockedPause--{0} SecurityPause--{1}", this.isLocked2Pause, this.isSecurity2Pause);
                if (isLocked2Pause || isSecurity2Pause)
                {
                    App.isShowingScreenHint = true;
                    // When locked and secure at the same time, only the lock hint is shown.
                    if (isLocked2Pause && isSecurity2Pause)
                    {
                        ScreenSecurityHint.Visibility = Visibility.Hidden;
                        ScreenLockedHint.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ScreenSecurityHint.Visibility = isSecurity2Pause ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                        ScreenLockedHint.Visibility = isLocked2Pause ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    }
                }
                else
                {
                    // With neither pause set, only the shared flag is cleared here. The screenshot
                    // image and, through ShowHintmask, the video host then become visible again.
                    App.isShowingScreenHint = false;
                }
                ScreenShotImage.Visibility = App.isShowingScreenHint ? Visibility.Hidden : Visibility.Visible;
                ShowHintmask();
            }));
        }
        private void OnNavModeChangeCallback(TccpLibConstant.NAVIGATION_STATUS status)
        {
            Log.D("navigatio bar state change: {0}", status);
            // A status equal to the current nav-bar state is ignored, so the window is not rebuilt
            // needlessly.
            if ((status == TccpLibConstant.NAVIGATION_STATUS.NAVIGATION_STATUS_HIDE && !_showNavBottom)
                || (status == TccpLibConstant.NAVIGATION_STATUS.NAVIGATION_STATUS_SHOW && _showNavBottom))
            {
                return;
            }

            // The new state is applied on the UI thread because the window is resized.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                switch (status)
                {
                    case TccpLibConstant.NAVIGATION_STATUS.NAVIGATION_STATUS_HIDE:
                        _showNavBottom = false;
                        break;
                    case TccpLibConstant.NAVIGATION_STATUS.NAVIGATION_STATUS_SHOW:
                        _showNavBottom = true;
                        break;
                }

                // Base size is recomputed only from the restored state, with the pop closed first
                // so its width is not mixed into the layout.
                if (WindowState == WindowState.Maximized)
                {
                    SystemCommands.RestoreWindow(this);
                }
                HidePop();
                GetBasicSize();
                OpenPop();
                // The ratio is reset from the initial sizes, replacing the one GetBasicSize took
                // from the applied Width and Height.
                _aspectRatio = (double)initWindowWidth / initWindowHeight;
            }));
        }

        private void OnOpenApResultCallback(bool state)
        {
            // The socket layer reports the AP state, and the toggle is updated on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                OpenAp.IsChecked = state;
            }));
        }

        private void OnOpenApResultCallback(string ssid, string pwd, string bssid, TccpLibConstant.OPEN_AP_STATE status)
        {
            Log.DTccp("OnOpenApResultCallback");
            // Success states tick the toggle and forward the hotspot name and password to the
            // local socket client. Failure unticks it, and other states change nothing.
            switch (status)
            {
                case TccpLibConstant.OPEN_AP_STATE.OPEN_AP_CONNECT_SUCCESS:
                case TccpLibConstant.OPEN_AP_STATE.OPEN_AP_RECONNECT_SUCCESS:
                    Log.DTccp("open ap success: ssid-{0}", ssid);
                    OpenAp.IsChecked = true;
                    LocalSocketClientHelper.Instance.SendApOpenOrClose(true);
                    LocalSocketClientHelper.Instance.SendApSSID(ssid, pwd);
                    break;
                case TccpLibConstant.OPEN_AP_STATE.OPEN_AP_CONNECT_FAIL:
                    Log.DTccp("open ap failed");
                    OpenAp.IsChecked = false;
                    LocalSocketClientHelper.Instance.SendApOpenOrClose(false);
                    break;
                default:
                    return;
            }
        }
        private void OnCloseApRequestCallback()
        {
            Log.DTccp("OnCloseApRequestCallback");
            // A close request unticks the toggle and reports AP off.
            OpenAp.IsChecked = false;
            LocalSocketClientHelper.Instance.SendApOpenOrClose(false);
        }
        private void Instance_OnFileModifyDeteced(string fullPath)
        {
            Log.D("Instance_OnFileModifyDeteced");
            DeleteTmpFile(fullPath);
        }
        public void OnDragDrop(DragEventModel model, string packageName, string fileInfoJson, string savePath)
        {
            Log.D("OnDragDrop");
            //恢复生命周期
            this.RootView.AllowDrop = true;

            // Drops are re-enabled before either outcome is reported to the phone.
            if (savePath == null || savePath.Length == 0)
            {
                Log.E("not find target path");
                Log.D("ConfirmFileTask---2");
                // Result 2 tells the phone the drag was refused because no target path was chosen;
                // 1 accepts it before the transfer starts.
                TccpLibHelper.Instance.ConfirmFileTask(fileInfoJson, 2);
                return;
            }
            Log.D("ConfirmFileTask---1");
            TccpLibHelper.Instance.ConfirmFileTask(fileInfoJson, 1);

            // The transfer pulls the dragged contents from the phone into savePath.
            FileTransferOutHelper.Instance.TransferStart(model.contents, packageName, savePath);
        }

        /// <summary>
        /// Synchronized locks on this instance, so watcher notifications arriving on different
        /// threads delete one file at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void DeleteTmpFile(string filePath)
        {
            Log.D("DeleteTmpFile");
            try
            {
                // A file that is already gone is skipped, and any failure is only logged.
                if (File.Exists(filePath))
                {
                    Log.D("删除临时文件");
                    // Forcing finalisers releases handles the process still holds on the file,
                    // which would otherwise make Delete fail. Read-only is cleared for the same
                    // reason.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                Log.E("删除临时文件失败 {0}", e);
            }
        }

        private bool ShowCapture()
        {
            // Reapplies the hint mask state and always reports true.
            Log.DTccp("ShowCapture");
            ShowHintmask();

            return true;
        }

        /*取消截图*/
        private bool DismissCapture()
        {
            // Returns whether a capture was active. While the screen hint is showing, the hint
            // mask is left as it is.
            if (!isCapturing)
            {
                return false;
            }
            Log.D("取消截图");
            isCapturing = false;
            if (!App.isShowingScreenHint)
            {
                ShowHintmask();
            }

            return true;
        }

        private void PhoneWindow_ContentRendered(object sender, EventArgs e)
        {
            // The message hook is attached once the window has rendered and its HwndSource exists;
            // from then on DragHook sees every window message.
            Log.DTccp("PhoneWindow_ContentRendered");
            ((HwndSource)PresentationSource.FromVisual((Window)sender)).AddHook(DragHook);
            ShowHintmask();
        }

        /// <summary>
        /// Handles every event from the shared mouse hook. It re-places both pops, shows or hides
        /// the full-screen bars while landscape is maximised, and starts or ends the portrait drag.
        /// </summary>
        private void Instance_MouseMoveEvent(System.Windows.Forms.MouseEventArgs e)
        {

            #region Hack Popup's Invalidate Position Logic
            //水平偏移量
            double h = this.Pop.HorizontalOffset;
            // Nudging and restoring HorizontalOffset makes the Popup run its placement callback
            // again, so it follows the window. Setting the same value alone does not.
            this.Pop.HorizontalOffset = h + 0.001;
            this.Pop.HorizontalOffset = h;

            h = this.NavBottomPop.HorizontalOffset;
            this.NavBottomPop.HorizontalOffset = h + 0.001;
            this.NavBottomPop.HorizontalOffset = h;
            #endregion

            if (this.WindowState == WindowState.Maximized)
            {
                if (_orientation == TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_LEFT
                || _orientation == TccpLibConstant.SCREEN_ORIENTATION.PORT_ORT_RIGHT)
                {
                    if (isFullScreenBottombarShow)
                    {
                        // With the bottom bar shown, the bars appear when the pointer is near the
                        // top (twice the toolbar height) or within 96 DIPs of the bottom.
                        // Elsewhere they hide, and the timer hides them anyway after a few
                        // seconds.
                        if (e.Y >= 0 && e.Y < currentToolBarHeight * 2 /ScreenHelper.GetCurrentScale() 
                            || e.Y > SystemParameters.PrimaryScreenHeight /ScreenHelper.GetCurrentScale() - 96 /ScreenHelper.GetCurrentScale()
                            && e.Y <= SystemParameters.PrimaryScreenHeight /ScreenHelper.GetCurrentScale())
                        {
                            // Example at scale 1 on a 1080 screen with a 42 toolbar: a y below 84
                            // or above 984 shows the bars.
                            ShowOrHideMaxBar(true);
                            StopTimer();
                        }
                        else
                        {
                            if (e.Y >= currentToolBarHeight /ScreenHelper.GetCurrentScale() 
                                && e.Y <= SystemParameters.PrimaryScreenHeight /ScreenHelper.GetCurrentScale() - 96/ ScreenHelper.GetCurrentScale())
                            {
                                ShowOrHideMaxBar(false);
                            }
                            StartTimer();
                        }
                    }
                    else
                    {
                        // 显示顶部活动栏
                        if (e.Y >= 0 && e.Y <= currentToolBarHeight)
                        {
                            ShowOrHideMaxBar(true);
                            StopTimer();
                        }
                        else
                        {
                            // Between one and two toolbar heights the bars keep their state and
                            // only the timer restarts. Example with a 42 toolbar: y 30 shows them,
                            // y 60 leaves them as they are, and y 100 hides them.
                            if (e.Y >= currentToolBarHeight * 2)
                            {
                                ShowOrHideMaxBar(false);
                            }
                            StartTimer();
                        }
                    }
                }
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The hook reports button down and button up through Delta.
                if (e.Delta == MouseHook.MOUSE_DOWN) //左键按下
                {
                    // A custom drag starts only for a maximised portrait window, where DragMove is
                    // skipped in Window_MouseLeftButtonDown.
                    if (IsInDragView() && !IsLandScape() && WindowState == WindowState.Maximized)
                    {
                        //首先获取鼠标的坐标           
                        MouseHook.GetCursorPos(out MouseHook.MOUSEPOINT mousePoint);
                        _lastPoint = mousePoint;
                        _IsDrag = true;
                    }
                    Point p = new Point(0, 0);
                    Point p1 = new Point(this.ActualWidth, this.ActualHeight);
                    // The window's screen corners are only logged here.
                    p = this.PointToScreen(p);
                    p1 = this.PointToScreen(p1);


                    Log.DTccp("Instance_MouseMoveEvent {0} {1} {2} {3} {4} {5}", e.X, e.Y, p.X, p.Y, p1.X, p1.Y);
                    IsInCaptureArea(e.X, e.Y);
                }
                else if (e.Delta == MouseHook.MOUSE_UP) //左键弹起
                {
                    // Releasing the left button anywhere on screen ends the portrait drag.
                    _IsDrag = false;
                    ReleaseMouseCapture();
                }
            }
        }

        private void ShortcutKey_MouseClickEvent(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                //右键点击 
                if (e.Delta == MouseHook.MOUSE_DOWN)
                {
                    // Only the press sends Back, so one click sends one Back.
                    TccpLibHelper.Instance.SendBackKeyEvent(videoPtr);
                }
            }
        }

        /*判断鼠标是否在绿色边框上*/
        private bool IsInCaptureArea(int pointX, int pointY)
        {
            // Builds two rectangles around the window's screen bounds, one 15 pixels smaller and
            // one 15 pixels larger; outerPath holds the smaller one. Example: for a window
            // spanning x 100 to 550 and y 0 to 1000, (90, 500) gives true and (300, 500) gives
            // false.
            System.Drawing.PointF position = new System.Drawing.PointF(pointX, pointY);
            Point p = new Point(0, 0);
            Point p1 = new Point(this.ActualWidth, this.ActualHeight);
            p = this.PointToScreen(p);
            p1 = this.PointToScreen(p1);
            // 相对于屏幕得出来的绿框坐标
            int captureDis = 15;
            int outX = (int)(p.X + captureDis);
            int outY = (int)(p.Y + captureDis);
            int outrow = (int)(p1.X - captureDis);
            int outcol = (int)(p1.Y - captureDis);
            // 矩形内部
            var innerRectF = System.Drawing.RectangleF.FromLTRB(outX, outY, outrow, outcol);
            var outerPath = new System.Drawing.Drawing2D.GraphicsPath();
            outerPath.AddRectangles(new[] { innerRectF });
            int intX = (int)(p.X - captureDis);
            int intY = (int)(p.Y - captureDis);
            int introw = (int)(p1.X + captureDis);
            int intcol = (int)(p1.Y + captureDis);
            // 点位于矩形内部
            var outerRectF = System.Drawing.RectangleF.FromLTRB(intX, intY, introw, intcol);
            var innerPath = new System.Drawing.Drawing2D.GraphicsPath();
            innerPath.AddRectangles(new[] { outerRectF });

            // True when the point lies in a 15-pixel band around the window edge: inside the
            // enlarged rectangle but outside the shrunk one.
            return !outerPath.IsVisible(position) && innerPath.IsVisible(position);
        }

        private void ThreadMethod(object state)
        {
            // Timer callback on a pool thread. Starting from 4, ticks one to four read 4, 3, 2 and
            // 1, and the fifth tick reads 0, hides the bars and calls StopTimer. That reset to 5
            // is then decremented back to 4. After a StopTimer from elsewhere the count starts at
            // 5, so hiding takes six ticks.
            Log.DTccp("ThreadMethod");
            //倒计时结束后自动隐藏顶部活动栏
            if (CountDownCount == 0)
            {
                //隐藏顶部活动栏
                ShowOrHideMaxBar(false);
                StopTimer();
            }
            CountDownCount--;
        }

        /*开启计时器*/
        private void StartTimer()
        {
            // The first tick comes a second later. Calling this again, as every mouse move away
            // from the bars does, only pushes that tick back and keeps the current count.
            ThreadTimer.Change(1000, 1000);
        }
        /*暂停计时器*/
        private void StopTimer()
        {
            // A due time of -1 stops the timer; the period value is ignored while stopped.
            ThreadTimer.Change(-1, 1000);
            // The count is reset so the next run starts a full countdown.
            CountDownCount = 5;
        }

        private IntPtr DragHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // While the custom drag in Window_PreviewMouseMove is running, messages are left
            // unchanged so that drag's SetWindowPos calls are not resized.
            if (_IsDrag)
            {
                return IntPtr.Zero;
            }

            switch ((PhoneWindowWinApi.WM)msg)
            {
                // 窗口位置或大小即将更改时，按窗口比例修正宽高
                case PhoneWindowWinApi.WM.WINDOWPOSCHANGING:
                    // The hook reads the proposed WINDOWPOS, rewrites its width from the height
                    // and _aspectRatio, and writes it back, so every user resize keeps the phone's
                    // proportions. A move-only change (SWP_NOMOVE clear but size unchanged) still
                    // passes through here; a size-only change with SWP_NOMOVE set returns early
                    // and is not corrected.
                    var position = (PhoneWindowWinApi.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(PhoneWindowWinApi.WINDOWPOS));
                    // SWP_NOMOVE
                    if ((position.flags & 0x0002) != 0)
                    {
                        return IntPtr.Zero;
                    }
                    // The root visual is the window itself; if it is missing, the message is left
                    // alone.
                    var window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (window == null)
                    {
                        return IntPtr.Zero;
                    }
                    if (_adjustingHeight == null)
                    {
                        var p = PhoneWindowWinApi.GetMousePosition();
                        //鼠标距离左右边和上下边的距离
                        double diffWidth = Math.Min(Math.Abs(p.X - position.x), Math.Abs(p.X - position.x - position.cx));
                        double diffHeight = Math.Min(Math.Abs(p.Y - position.y), Math.Abs(p.Y - position.y - position.cy));
                        // _adjustingHeight is decided once per drag from the nearer pair of edges
                        // and cleared on EXITSIZEMOVE. Nothing below this point reads it, so it
                        // does not change the computed width.
                        _adjustingHeight = diffHeight > diffWidth;
                    }
                    // Width is always derived from height; the edge the user drags does not matter
                    // here. Example: cy 1000 with _aspectRatio 0.45 gives cx 450. The result is
                    // capped at the screen width.
                    double width = (int)(position.cy * _aspectRatio);
                    double screenWidth = ScreenHelper.GetScreenWidth();
                    if (width > screenWidth)
                    {
                        width = screenWidth;
                    }
                    position.cx = (int)width;
                    // When the derived width reaches exactly the screen width, the size snaps to
                    // the whole screen so a landscape window can fill it.
                    if ((int)ScreenHelper.GetScreenWidth() == position.cx)
                    {
                        // Example on a 1920x1080 screen: cy 1200 with ratio 2.0 gives 2400, which
                        // is capped to 1920, so the window becomes 1920x1080.
                        position.cx = (int)ScreenHelper.GetScreenWidth();
                        position.cy = (int)ScreenHelper.GetScreenHeight();
                    }
                    // The corrected WINDOWPOS is written back, and handled stops WPF from
                    // processing the message further.
                    Marshal.StructureToPtr(position, lParam, true);
                    handled = true;
                    break;
                case PhoneWindowWinApi.WM.EXITSIZEMOVE:
                    Log.D("EXITSIZEMOVE 结束缩放");
                    // Resetting here makes the next drag pick its edge again. Refreshing the
                    // preview once at the end avoids a refresh on every intermediate size.
                    _adjustingHeight = null;
                    UpdatePrevieSize();
                    // The end of a resize also dismisses any capture in progress.
                    DismissCapture();
                    break;
            }
            return IntPtr.Zero;
        }

        private void HandleKeyEvent(KeyValuePair<PhoneWindowConstant.KEY_CODE, int> message)
        {
            // Works in two passes. The first switch handles the AP icon updates and close-all for
            // every window, whatever the value. The second sends phone keys and window actions
            // only when the value equals this window's port.
            switch (message.Key)
            {
                case PhoneWindowConstant.KEY_CODE.APENABLED:
                    // For the AP keys the value is a state, not a port. 1 shows the open icon, 0
                    // the not-enabled icon and anything else the normal icon. APENABLED enables
                    // the toggle and APNOENABLED disables it.
                    if (message.Value == 1)
                    {
                        ImageAp.Source = new Uri(@"/Assets/hotspot_open.svg", UriKind.Relative);
                        OpenAp.IsEnabled = true;
                    }
                    else if (message.Value == 0)
                    {
                        ImageAp.Source = new Uri(@"/Assets/hotspot_noEnabled.svg", UriKind.Relative);
                        OpenAp.IsEnabled = true;
                    }
                    else
                    {
                        ImageAp.Source = new Uri(@"/Assets/hotspot_normal.svg", UriKind.Relative);
                        OpenAp.IsEnabled = true;
                    }
                    break;
                case PhoneWindowConstant.KEY_CODE.APNOENABLED:
                    if (message.Value == 1)
                    {
                        ImageAp.Source = new Uri(@"/Assets/hotspot_open.svg", UriKind.Relative);
                        OpenAp.IsEnabled = false;
                    }
                    else if (message.Value == 0)
                    {
                        ImageAp.Source = new Uri(@"/Assets/hotspot_noEnabled.svg", UriKind.Relative);
                        OpenAp.IsEnabled = false;
                    }
                    else
                    {
                        ImageAp.Source = new Uri(@"/Assets/hotspot_normal.svg", UriKind.Relative);
                        OpenAp.IsEnabled = false;
                    }
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSEALLWINDOW:
                    Log.D("CLOSEALLWINDOW");
                    SystemCommands.CloseWindow(this);
                    break;
            }

            var port = message.Value;
            Log.D("HandleKeyEvent ------------------------------------ port:{0} keyCode{1}", port, message.Key);
            // Value is the target port. Key events for other windows are dropped here.
            if (port != castingPort)
            {
                return;
            }

            var code = message.Key;
            switch (code)
            {
                case PhoneWindowConstant.KEY_CODE.HOME:
                    TccpLibHelper.Instance.SendHomeKeyEvent(videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.BACK:
                    TccpLibHelper.Instance.SendBackKeyEvent(videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.APP_SWITCH:
                    TccpLibHelper.Instance.SendAppSwitchKeyEvent(videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.MINI:
                    SystemCommands.MinimizeWindow(this);
                    //存储消息框的状态 解决最小化时 消息框仍然存在的问题
                    if (Pop.IsOpen)
                    {
                        isRecoverPop = true;
                        HidePop();
                    }
                    break;
                case PhoneWindowConstant.KEY_CODE.MAX:
                    if (IsLandScape())
                    {
                        // A landscape maximise goes through AdjustWindow with this flag set, which
                        // runs AdjustWindow2. The StateChanged handler then applies the
                        // full-screen layout.
                        ischeckMaxbutton = true;
                        //恢复窗口大小之前 存储消息框的状态
                        if (Pop.IsOpen)
                        {
                            // The pop is closed before landscape maximise because its width is
                            // counted in the window's fitted size. The full-screen bottom bar
                            // takes its place.
                            HidePop(); //消息框会影响窗口大小
                            isFullScreenBottombarShow = true;
                        }
                    }
                    AdjustWindow();
                    SystemCommands.MaximizeWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.RESTORE:
                    // Restoring from a maximise that replaced the Pop with the bottom bar reopens
                    // the Pop on the main window.
                    SystemCommands.RestoreWindow(this);
                    if (isMainCastingWindow && isFullScreenBottombarShow)
                    {
                        OpenPop();
                    }
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSE:
                    SystemCommands.CloseWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.REPARENT:
                    // 抓换浮层渲染
                    Log.DTccp(" reparent preview content");
                    ReparentPreviewContent();
                    break;
                case PhoneWindowConstant.KEY_CODE.POPSHOW: //更多图标
                    // In landscape full screen the more button toggles the bottom bar window;
                    // otherwise it opens or closes the side Pop.
                    if (IsLandScape() && WindowState == WindowState.Maximized)
                    {
                        isFullScreenBottombarShow = !isFullScreenBottombarShow;
                        if (isFullScreenBottombarShow)
                        {
                            if(fullScreenBottombar != null)
                            {
                                fullScreenBottombar.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                fullScreenBottombar?.Close();
                                fullScreenBottombar = null;
                                bool ability = LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability);
                                fullScreenBottombar = new FullScreenBottombar(isMainCastingWindow, _viewModel, ability);
                                fullScreenBottombar.Show();
                            }
                            
                        }
                        else
                        {
                            if(fullScreenBottombar != null)
                            {
                                fullScreenBottombar.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
                    }
                    else
                    {
                        if (Pop.IsOpen)
                        {
                            HidePop();
                        }
                        else
                        {
                            OpenPop();
                        }
                    }
                    break;
                case PhoneWindowConstant.KEY_CODE.SHORTCUTKEY:
                    ShortcutKeyWindow.SHOW(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSEHINTMASK:
                    Hintmask.Visibility = System.Windows.Visibility.Hidden;
                    isShowHintmask = false;
                    // Closing the mask makes ShowHintmask show the video again. If the agreement
                    // box is ticked, the choice is saved to the registry on a pool thread so later
                    // windows skip the mask.
                    ShowHintmask();
                    if (Agreement.IsChecked.Value)
                    {
                        Task.Run(() => RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_HINTMASK_AGREEMENT, "True"));
                    }
                    break;
                case PhoneWindowConstant.KEY_CODE.POPSCREENSHORT:
                    uint type = 3;
                    Log.D("Check POPSCREENSHORT");
                    TccpLibHelper.Instance.SendShortcutType(type, (uint)castingPort);
                    break;
            }
        }

        private void ReparentPreviewContent()
        {
            // 将当前投屏内容切换到主屏幕, typeId: 0= phoneWindow2, 1= airtalk, 2=airtool, 3=phoneWindow
            TccpLibHelper.Instance.ReparentPreviewContent(App.MAIN_CASTING_INTPTR, 3, 0);
        }

        /*存储初始化状态*/
        private void SaveTopMostState()
        {
            // The saved value lives in a single App-wide slot keyed by port. A later landscape
            // maximise on another window overwrites it, and RestoreTopMostState then does nothing
            // for this window.
            if (IsLandScape())
            {
                Log.D("saveTopMostState {0} {1}", castingPort, Topmost);
                App.HORIZONTAL_FULL_SCREEN_ORIGIN_TOP_MOST_VALUE = new KeyValuePair<int, bool>(castingPort, Topmost);
            }
        }

        /*恢复状态*/
        private void RestoreTopMostState()
        {
            if (App.HORIZONTAL_FULL_SCREEN_ORIGIN_TOP_MOST_VALUE.Key == castingPort)
            {
                bool lastState = App.HORIZONTAL_FULL_SCREEN_ORIGIN_TOP_MOST_VALUE.Value;
                Log.D("restoreTopMostState {0} {1}", castingPort, lastState);
                // The restore passes needSyncLocalState as true, so the view model also gets the
                // saved value back.
                SyncTopMostState(lastState);
            }
        }

        private void ToggleWindowTop(int port)
        {
            Log.DTccp("ToggleWindowTop");
            if (port != castingPort)
            {
                // When another window's topmost is toggled, this window drops topmost so only one
                // window stays above the others.
                SyncTopMostState(false, true);
                return;
            }
            // For its own port, the window applies whatever topmost value the view model holds.
            SyncTopMostState(_viewModel.GetTopMost());
        }

        private bool IsSizedRealChanged(SizeChangedEventArgs e)
        {
            // OnRotateScreenCallback stamps rotateWindowTimeStamp. Size changes within 200 ms of
            // that stamp come from the rotation itself, so they are ignored to keep AdjustWindow
            // from fighting GetBasicSize.
            if (DateTimeUtil.GetTimeStampInLong() - rotateWindowTimeStamp <= ROTATE_IGNORE_SIZE_CHANGED_DURATION)
            {
                return false;
            }
            Log.DTccp("IsSizedRealChanged");
            // The name reads inverted: this holds true when both dimensions moved by less than 1
            // DIP. The method returns its negation, so sub-pixel jitter does not trigger a
            // re-layout.
            var valueChanged = Math.Abs(e.PreviousSize.Width - e.NewSize.Width) < 1 && Math.Abs(e.PreviousSize.Height - e.NewSize.Height) < 1;
            Log.DTccp("IsSizedRealChanged prevW:{0}, prevH:{1}, newW:{2}, newH:{3}", e.PreviousSize.Width, e.PreviousSize.Height, e.NewSize.Width, e.NewSize.Height);
            Log.DTccp("IsSizedRealChanged {0}", !valueChanged);
            // Example: a change from 450.4 to 450.9 wide and from 1000 to 1000.6 high counts as no
            // change.
            return !valueChanged;
        }

        void FormHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Log.DTccp("FormHost_SizeChanged");
            Log.DTccp("FormHost_SizeChanged {0} {1}", FormHost.Width, FormHost.Height);
            UpdatePrevieSize();
        }

        private void ScreenShotImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Logs the requested and actual sizes only.
            Log.D("ScreenShotImage_SizeChanged w:{0} aw:{1} h:{2} ah:{3}", ScreenShotImage.Width, ScreenShotImage.ActualWidth, ScreenShotImage.Height, ScreenShotImage.ActualHeight);
        }

        private void PhoneWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Log.D("PhoneWindow_SizeChanged");

            #region Hack Popup's Invalidate Position Logic
            //水平偏移量
            double h = this.Pop.HorizontalOffset;
            // The pops are re-placed on every size change, including the ones filtered out below.
            this.Pop.HorizontalOffset = h + 0.001;
            this.Pop.HorizontalOffset = h;

            h = this.NavBottomPop.HorizontalOffset;
            this.NavBottomPop.HorizontalOffset = h + 0.001;
            this.NavBottomPop.HorizontalOffset = h;
            #endregion

            // AdjustWindow can set Width or Height again and raise this event once more. The check
            // for changes under one DIP ends that cycle once the size settles.
            if (IsSizedRealChanged(e))
            {
                Log.D("尺寸发生变化");
                AdjustWindow();
                UpdatePrevieSize();
            }
        }

        private void UpdatePrevieSize()
        {
            Log.DTccp("UpdatePrevieSize");
            // Does nothing until SetupPreview has produced a handle.
            if (videoPtr != IntPtr.Zero)
            {
                Log.D("update preview size: {0} {1}", FormHost.Width, FormHost.Height);
                TccpLibHelper.Instance.UpdateSziePreview(videoPtr);
            }
        }

        private void ShowOrHideMaxBar(bool IsShow)
        {
            // Invoke is needed because the timer callback calls this from a pool thread. The bars
            // are created on first show and later only shown or hidden, and StateUpdate runs on
            // the toolbar before each show.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (IsShow)
                {
                    if (fullScreenToolbar == null)
                    {
                        fullScreenToolbar = new FullScreenToolbar(isMainCastingWindow, _viewModel);
                        fullScreenToolbar.StateUpdate();
                        fullScreenToolbar.Show();
                    }
                    else
                    {
                        fullScreenToolbar.StateUpdate();
                        fullScreenToolbar.Visibility = Visibility.Visible;
                    }

                    // The bottom bar comes with the toolbar only while isFullScreenBottombarShow
                    // is set, and hiding hides both bars.
                    if (isFullScreenBottombarShow)
                    {
                        if(fullScreenBottombar != null)
                        {
                            fullScreenBottombar.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            fullScreenBottombar?.Close();
                            fullScreenBottombar = null;
                            bool ability = LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability);
                            fullScreenBottombar = new FullScreenBottombar(isMainCastingWindow, _viewModel, ability);
                            fullScreenBottombar.Show();
                        }
                       
                    }
                }
                else
                {
                    if(fullScreenToolbar != null)
                    {
                        fullScreenToolbar.Visibility = Visibility.Hidden;
                    }

                    if(fullScreenBottombar != null)
                    {
                        fullScreenBottombar.Visibility = Visibility.Hidden;
                    }
                    
                }
            }));
        }

        //按照基本大小比例调整包括界面的组件比例缩放等初始化
        private void CalculateChild(bool isLandscape)
        {
            Log.DTccp("CalculateChild");
            // 计算widthscale 这里的缩放比例
            double scaleFactor = 1;
            // Example: a portrait window 450 wide with a tall stream gives 450 / 418.5 = 1.075,
            // and a landscape window 1020 wide gives 1.
            if (!isLandscape)
            {
                // Near-square streams (height/width below 1.2) scale against a 903 base width;
                // tall portrait ones against 418.5; landscape against BASICHEIGHT.
                if ((double)App.TP_HEIGHT_DICT[(int)castingPort] / (double)App.TP_WIDTH_DICT[(int)castingPort] < 1.2)
                    scaleFactor = (double)this.Width / 903;
                else
                    scaleFactor = (double)this.Width / 418.5;
            }
            else
            {
                scaleFactor = (double)this.Width / BASICHEIGHT;
            }
            Log.D("castingPort {0},scaleFactor {1}", castingPort, scaleFactor);
            // Text and icons stop growing at 110%, while margins keep scaling so the toolbar
            // layout still fills the width.
            double visualScale = Math.Min(scaleFactor, 1.1); //最大到1.1

            // TaskBar Child
            ImageAp.Width = 24 * visualScale;
            ImageAp.Height = 24 * visualScale;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);
            OpenAp.Width = 26 * visualScale;
            OpenAp.Height = 16 * visualScale;
            OpenAp.Margin = new Thickness(BASICHEIGHT_TOOLBAR * scaleFactor, 0, 0, 0);

            PopShow.Width = BASIC_PADDING * scaleFactor;
            PopShow.Height = BASIC_PADDING * scaleFactor;
            // The right-side buttons are 30 wide at right margins of 134, 102, 70, 38 and 6, each
            // a step of 32, all times scaleFactor. Maximise and restore share the 38 slot.
            PopShow.Margin = new Thickness(0, 0, 134 * scaleFactor, 0);

            WindowTop.Width = BASIC_PADDING * scaleFactor;
            WindowTop.Height = BASIC_PADDING * scaleFactor;
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            // DragView fills the width left of the 132-wide button block. Example: Width 450 at
            // scale 1.075 leaves about 308.
            DragView.Width = this.Width - 132 * scaleFactor;
            DragView.Height = BASIC_PADDING * scaleFactor;
            DragView.Margin = new Thickness(0, 0, 132 * scaleFactor, 0);

            WindowMini.Width = BASIC_PADDING * scaleFactor;
            WindowMini.Height = BASIC_PADDING * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMax.Width = BASIC_PADDING * scaleFactor;
            WindowMax.Height = BASIC_PADDING * scaleFactor;
            WindowMax.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowRetore.Width = BASIC_PADDING * scaleFactor;
            WindowRetore.Height = BASIC_PADDING * scaleFactor;
            WindowRetore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = BASIC_PADDING * scaleFactor;
            WindowClose.Height = BASIC_PADDING * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);

            ScreenLockedHintImage.Width = 130 * visualScale;
            ScreenLockedHintImage.Height = 130 * visualScale;
            ScreenLockedHintContent.FontSize = 16 * visualScale;

            ScreenSecurityHintImage.Width = 130 * visualScale;
            ScreenSecurityHintImage.Height = 130 * visualScale;
            ScreenSecurityHintTitle.FontSize = 20 * visualScale;
            ScreenSecurityHintDesc.FontSize = 16 * visualScale;
        }

        private void AdjustWindowPosition(bool isInit = false)
        {
            // Puts the window in the top-right corner with a padding of 30 times both scales. An
            // initial secondary window moves a further 356 left for each unit of the count stored
            // for its port. Example: a 1920 screen, scales of 1 and Width 450 give Left 1440 and
            // Top 30; a count of 2 gives Left 728.
            Log.DTccp("AdjustWindowPosition");
            if (isInit && !isMainCastingWindow)
            {
                int phonwWindowCount = (int)App.CurrentCastingPhoneWindows[castingPort];
                Left = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale() - this.Width - BASIC_PADDING * ScreenHelper.GetWidthScale() * ScreenHelper.GetCurrentScale() - phonwWindowCount * 356;
            }
            else
            {
                Left = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale() - this.Width - BASIC_PADDING * ScreenHelper.GetWidthScale() * ScreenHelper.GetCurrentScale();
            }
            Top = BASIC_PADDING * ScreenHelper.GetWidthScale() * ScreenHelper.GetCurrentScale();
        }

        private void AllowPhoneWindowDragDrop(bool empty)
        {
            Log.D("AllowPhoneWindowDragDrop {0}", empty);
            // The flag changes only when it differs. True re-enables drops after a 50 ms delay,
            // and false disables them at once.
            if (this.RootView.AllowDrop != empty)
            {
                if (empty) //投屏视图上文件消失后，延迟一小会再去置位AllowDrop
                {
                    Task.Factory.StartNew(() =>
                    {
                        // The 50 ms delay runs off the UI thread, and AllowDrop is set back on the
                        // UI thread through the captured context, so the call must come from the
                        // UI thread.
                        Thread.Sleep(50);
                    }).ContinueWith((t) =>
                    {
                        this.RootView.AllowDrop = true;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    this.RootView.AllowDrop = empty;
                }
            }
        }

        private void HandlePhoneWindowCountChanged(int count)
        {
            // The count argument is not read; the check uses App.CurrentCastingPhoneWindows
            // directly.
            Reparent.IsEnabled = HandleMainPhoneWindowCanReparent();
        }

        private bool IsInDragView()
        {
            Point relativeLocation = Mouse.GetPosition(this.DragView);
            // A hovered toolbar button takes priority over the drag strip, so clicking a button
            // never starts a move.
            if (this.Reparent.IsMouseOver || this.OpenAp.IsMouseOver || this.WindowTop.IsMouseOver
                || this.WindowMax.IsMouseOver || this.WindowMini.IsMouseOver || this.WindowClose.IsMouseOver || this.WindowRetore.IsMouseOver
                || this.PopShow.IsMouseOver)
            {
                Log.D("toolbar buttons hovered");
                return false;
            }

            // The bounds are inclusive on all four sides.
            if (relativeLocation.X >= 0 && relativeLocation.X <= this.DragView.ActualWidth
                && relativeLocation.Y >= 0 && relativeLocation.Y <= this.DragView.ActualHeight)
            {
                return true;
            }

            return false;
        }

        private void SyncTopMostState(bool topMost, bool needSyncLocalState = true)
        {
            Log.DTccp("SyncTopMostState");
            // Runs on the UI thread. With needSyncLocalState false only the window changes, and
            // the view model's stored choice is left alone.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (needSyncLocalState)
                {
                    _viewModel.SetTopMost(topMost);
                }
                this.Topmost = topMost;
                // The Pop follows the window's topmost value so it stays above the window.
                this.Pop.Topmost = this.Topmost;
                if (!topMost)
                {
                    WindowTop.SetValue(Control.TemplateProperty, Application.Current.Resources["WindowTopNormalControlTemplate"]);
                }
                else
                {
                    WindowTop.SetValue(Control.TemplateProperty, Application.Current.Resources["WindowTopSelectedControlTemplate"]);
                    //当全屏子窗口置顶主窗口取消或恢复置顶时,相应取消置顶或恢复置顶
                    if (fullScreenToolbar != null)
                    {
                        // Turning Topmost off and on again lifts the bar windows back above the
                        // window that has just become topmost.
                        fullScreenToolbar.Topmost = false;
                        fullScreenToolbar.Topmost = true;
                    }
                    if (fullScreenBottombar != null)
                    {
                        fullScreenBottombar.Topmost = false;
                        fullScreenBottombar.Topmost = true;
                    }
                }
            }));
        }

        private bool HandleMainPhoneWindowCanReparent()
        {
            if (!isMainCastingWindow) return false;
            // Reparent is unavailable once the window limit is reached or in landscape. When
            // allowed, the main window's corners are saved so a secondary window can open beside
            // it.
            if (App.CurrentCastingPhoneWindows.Count >= PhoneWindowConstant.PHONE_WINDOW_MAX_COUNT)
            {
                return false;
            }
            //横屏不支持抓换预览流
            if (IsLandScape())
            {
                return false;
            }
            //更新主窗口位置
            if (canReparent)
            {
                try
                {
                    if (ToolBar.IsVisible) //解决当ToolBar不可见时窗口位置获取不准确问题
                    {
                        App.MainWindowTopLeftPoint = ToolBar.PointToScreen(new Point(0, 0));
                        //计算右侧点
                        double rightTopPointX = App.MainWindowTopLeftPoint.X + Width;
                        App.MainWindowTopRightPoint = new Point(rightTopPointX, App.MainWindowTopLeftPoint.Y);
                    }
                }
                catch (Exception e)
                {
                    Log.D("MainWindowPoint Error{0}", e);
                }
            }
            // When all checks pass, the result is the last canReparent value from the
            // running-content callback.
            return canReparent;
        }

        private void Window_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
        private void modifyWindowPhoneNotificationState(string triggerEvent, bool loadedOrVisible)
        {
            // Only the main window writes the shared flag; triggerEvent is only logged.
            if (!isMainCastingWindow) return;
            Log.D("triggerEvent: {0} loadedOrVisible: {1}", triggerEvent, loadedOrVisible);
            PhoneWindowUtils.Instance.PhoneWindowIsLoadedAndVisible = loadedOrVisible;
        }

        private void RunBat(string batPath)
        {
            // Runs a batch file with its own folder as the working directory and a hidden window,
            // and blocks the calling thread until it exits.
            Process p = new Process();
            FileInfo dir = new FileInfo(batPath);
            p.StartInfo.WorkingDirectory = dir.Directory.FullName;
            p.StartInfo.FileName = batPath;
            p.StartInfo.CreateNoWindow = false;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
        }

        /// <summary>
        /// 缓存开启初始化设备锁，开关热点状态至本地状态管理
        /// </summary>
        public static void CacheStatusInit()
        {
            // Copies App's lock and AP flags into the socket layer's local state. The method is
            // static and reads no window fields.
            SocketOperations.Instance.SetSceenState(App.isDisPlayLock);
            SocketOperations.Instance.SetOpenApResult(App.isOpenAp);
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes the Pop directly without setting isRecoverPop, so it does not reopen by
            // itself.
            Pop.IsOpen = false;
        }

        private void window_LocationChanged(object sender, EventArgs e)
        {
            // Same re-placement as in the size and mouse handlers, run on every window move.
            double h = this.Pop.HorizontalOffset;
            this.Pop.HorizontalOffset = h + 0.001;
            this.Pop.HorizontalOffset = h;

            h = this.NavBottomPop.HorizontalOffset;
            this.NavBottomPop.HorizontalOffset = h + 0.001;
            this.NavBottomPop.HorizontalOffset = h;
        }

        private void Hylink_click(object sender, RoutedEventArgs e)
        {
            var url = "http://www.baidu.com";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Each & is escaped with ^ because cmd would otherwise treat it as a command
                // separator.
                url = url.Replace("&", "^&");
                // CreateNoWindow keeps a console window from appearing.
                Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
            }
        }

        private void OpenPop()
        {
            // Each open recomputes the size and button visibility first, then publishes the pop
            // width in App.PopWidth.
            InitPopSize();
            Pop.Height = POPHIGTH;
            Pop.Width = POPWIDTH;
            App.PopWidth = Pop.Width;
            this.Pop.IsOpen = true;
        }

        private void HidePop()
        {
            this.Pop.IsOpen = false;
        }

        public void StartKeyHookListen()
        {
            // New delegates are stored so StopKeyHookListen can remove exactly these.
            myKeyDownEventHandeler = new KeyEventHelper.KeyDownEventHandler(hook_KeyDown);
            myKeyUpEventHandeler = new KeyEventHelper.KeyUpEventHandler(hook_KeyUp);
            KeyEventHelper.Instance.KeyDownEvent += myKeyDownEventHandeler;
            KeyEventHelper.Instance.KeyUpEvent += myKeyUpEventHandeler;
            // Start begins the global keyboard hook; only the main window calls it.
            KeyEventHelper.Instance.Start();
        }

        public void StopKeyHookListen()
        {
            // Runs only when both handlers are set, and Stop ends the hook.
            if (myKeyDownEventHandeler != null && myKeyUpEventHandeler != null)
            {
                KeyEventHelper.Instance.KeyDownEvent -= myKeyDownEventHandeler;
                KeyEventHelper.Instance.KeyUpEvent -= myKeyUpEventHandeler;
                myKeyDownEventHandeler = null;
                myKeyUpEventHandeler = null;
                KeyEventHelper.Instance.Stop();
            }
        }

        public void StartKeyUpListen()
        {
            myKeyUpEventHandeler = new KeyEventHelper.KeyUpEventHandler(hook_KeyUp);
            KeyEventHelper.Instance.KeyUpEvent += myKeyUpEventHandeler;
        }

        public void StopKeyUpListen()
        {
            KeyEventHelper.Instance.KeyUpEvent -= myKeyUpEventHandeler;
            myKeyUpEventHandeler = null;
        }

        private void hook_KeyDown(string KeyData)
        {
            // While shortcuts are being edited, keys are not matched.
            if (App.isShortcutSeting)
            {
                return;
            }
            // Esc, Backspace and Enter never take part in key combinations.
            if (KeyData.Equals("Esc") || KeyData.Equals("Backspace") || KeyData.Equals("Enter"))
            {
                return;
            }
            var keys = string.Empty;
            // A key that is already held is skipped, so auto-repeat does not fire the shortcut
            // again.
            if (!keyList.Any(t => t.keydata == KeyData))
            {
                ShortcutKeyLists.CMyKey keyTemp = new ShortcutKeyLists.CMyKey();
                keyTemp.keydata = KeyData;
                keyTemp.Precedence = 0;
                if (KeyData.Equals("Ctrl"))
                {
                    keyTemp.Precedence = 3;
                }
                else if (KeyData.Equals("Shift"))
                {
                    keyTemp.Precedence = 2;
                }
                else if (KeyData.Equals("Alt"))
                {
                    keyTemp.Precedence = 1;
                }

                // After each add the list is re-sorted by precedence. The sort is stable, so keys
                // of equal precedence keep the order they were pressed in.
                keyList.Add(keyTemp);
                //按键优先级排序
                keyList = keyList.OrderByDescending(t => t.Precedence).ToList();
                //有多个非控制键按键时,移除前面的非控制键按键 情况异常时
                if (keyList.Count > 1 && keyList[keyList.Count - 2].Precedence == 0)
                {
                    // If the second-to-last entry is a plain key, the last one is too, so two
                    // plain keys are held, and the entry for the key just pressed is dropped.
                    // Example: holding Ctrl and A and then pressing B leaves Ctrl+A.
                    var removeKey = keyList.FirstOrDefault(t => t.keydata == KeyData);
                    keyList.Remove(removeKey);
                }
                foreach (var k in keyList)
                {
                    keys += k.keydata;
                    keys += "+";
                }
                // The trailing "+" is removed; keyList is never empty here because a key was just
                // added.
                keys = keys.Remove(keys.LastIndexOf("+"), 1);
                // Example: Ctrl, then Shift, then S gives 'Ctrl+Shift+S', which is compared with
                // each stored shortcut.
                foreach (var k in ShortcutKeyLists.Instance.GetShortcutKeyLists())
                {

                    if (keys.Equals(k.shortcutKey) && isWindowActivated)
                    {
                        // typeId 14 also sends the app-switch key event before the shortcut type
                        // itself.
                        if (k.typeId == 14)
                        {
                            TccpLibHelper.Instance.SendAppSwitchKeyEvent(videoPtr);
                        }
                        TccpLibHelper.Instance.SendShortcutType((uint)k.typeId, (uint)castingPort);
                    }
                }
            }
        }

        private void hook_KeyUp(string KeyData)
        {
            if (App.isShortcutSeting)
            {
                return;
            }
            if (KeyData.Equals("Esc") || KeyData.Equals("Backspace") || KeyData.Equals("Enter"))
            {
                // Esc on key-up acts as the phone Home key, but only while this window is active.
                if (KeyData.Equals("Esc") && isWindowActivated)
                {
                    TccpLibHelper.Instance.SendHomeKeyEvent(videoPtr);
                }
                return;
            }

            //移除已松开的控制键按键
            ShortcutKeyLists.CMyKey removeKey = keyList.FirstOrDefault(t => t.keydata == KeyData);
            keyList.Remove(removeKey);
        }

        private void ShowHintmask()
        {
            // The mask rule applies only to the main window, when the phone has the shortcut-key
            // ability and the mask has not been closed. Otherwise the video host is just hidden
            // while a screen hint is showing.
            if (isMainCastingWindow && isShowHintmask && LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability))
            {
                // The hint mask is shown, and the video hidden, until the user has agreed once;
                // agreement is stored in the registry.
                bool show = "True".Equals(RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_HINTMASK_AGREEMENT, "False"));
                Log.D("Hintmask show {0}", show);
                if (!show)
                {
                    if (Hintmask.Visibility != Visibility.Visible)
                    {
                        Hintmask.Visibility = Visibility.Visible;
                    }
                    if (FormHost.Visibility != Visibility.Hidden)
                    {
                        FormHost.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // After agreement the host follows the screen-hint state, as in the outer else
                    // branch.
                    Visibility temp = App.isShowingScreenHint ? Visibility.Hidden : Visibility.Visible;
                    if (temp != FormHost.Visibility)
                    {
                        FormHost.Visibility = temp;
                    }
                }
            }
            else
            {
                Visibility temp = App.isShowingScreenHint ? Visibility.Hidden : Visibility.Visible;
                if (temp != FormHost.Visibility)
                {
                    FormHost.Visibility = temp;
                }
            }
        }

        private void StartNavBottomPop()
        {
            InitPopSize();
            // The bottom pop is square, POPWIDTH on each side. For secondary windows InitPopSize
            // changes only POPWIDTH.
            NavBottomPop.Width = POPWIDTH;
            NavBottomPop.Height = POPWIDTH;
            this.NavBottomPop.IsOpen = true;
        }

        private void InitPopSize()
        {
            // Pop sizes are in device pixels: a base in DIPs times the DPI and width scales. The
            // height depends on which buttons the nav-bar state and the shortcut ability show.
            POPWIDTH = 52 * ScreenHelper.GetCurrentScale() * ScreenHelper.GetWidthScale();
            // Example: at scale 1.5 and width scale 1, POPWIDTH is 78, and the height is 345, 501,
            // 78 or 232.5 for the four button sets below.
            if (_showNavBottom)
            {
                if (isMainCastingWindow)
                {
                    bool ability = LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability);
                    if (!ability)
                    {
                        ShowShortcutKeyWindow.Visibility = System.Windows.Visibility.Collapsed;
                        PopScreenshot.Visibility = System.Windows.Visibility.Collapsed;
                        PopLine.Visibility = System.Windows.Visibility.Visible;
                        PopPhoneRecent.Visibility = System.Windows.Visibility.Visible;
                        PopPhoneHome.Visibility = System.Windows.Visibility.Visible;
                        PopPhoneBack.Visibility = System.Windows.Visibility.Visible;
                        Filler1.Visibility = System.Windows.Visibility.Visible;
                        Filler2.Visibility = System.Windows.Visibility.Visible;
                        Reparent.Visibility = System.Windows.Visibility.Visible;
                        POPHIGTH = 230 * ScreenHelper.GetCurrentScale() * ScreenHelper.GetWidthScale();
                    }
                    else
                    {
                        ShowShortcutKeyWindow.Visibility = System.Windows.Visibility.Visible;
                        PopScreenshot.Visibility = System.Windows.Visibility.Visible;
                        PopLine.Visibility = System.Windows.Visibility.Visible;
                        PopPhoneRecent.Visibility = System.Windows.Visibility.Visible;
                        PopPhoneHome.Visibility = System.Windows.Visibility.Visible;
                        PopPhoneBack.Visibility = System.Windows.Visibility.Visible;
                        Filler1.Visibility = System.Windows.Visibility.Visible;
                        Filler2.Visibility = System.Windows.Visibility.Visible;
                        Reparent.Visibility = System.Windows.Visibility.Visible;
                        POPHIGTH = 334 * ScreenHelper.GetCurrentScale() * ScreenHelper.GetWidthScale();
                    }
                }
            }
            else
            {
                if (isMainCastingWindow)
                {
                    bool ability = LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability);
                    if (!ability)
                    {
                        ShowShortcutKeyWindow.Visibility = System.Windows.Visibility.Collapsed;
                        PopScreenshot.Visibility = System.Windows.Visibility.Collapsed;
                        PopLine.Visibility = System.Windows.Visibility.Collapsed;
                        PopPhoneRecent.Visibility = System.Windows.Visibility.Collapsed;
                        PopPhoneHome.Visibility = System.Windows.Visibility.Collapsed;
                        PopPhoneBack.Visibility = System.Windows.Visibility.Collapsed;
                        Filler1.Visibility = System.Windows.Visibility.Collapsed;
                        Filler2.Visibility = System.Windows.Visibility.Collapsed;
                        Reparent.Visibility = System.Windows.Visibility.Visible;
                        // With the nav bar hidden and no shortcut ability, only the Reparent
                        // button stays, so the pop is one square cell.
                        POPHIGTH = 52 * ScreenHelper.GetCurrentScale() * ScreenHelper.GetWidthScale();
                    }
                    else
                    {
                        ShowShortcutKeyWindow.Visibility = System.Windows.Visibility.Visible;
                        PopScreenshot.Visibility = System.Windows.Visibility.Visible;
                        Filler1.Visibility = System.Windows.Visibility.Visible;
                        Filler2.Visibility = System.Windows.Visibility.Visible;
                        Reparent.Visibility = System.Windows.Visibility.Visible;
                        PopLine.Visibility = System.Windows.Visibility.Collapsed;
                        PopPhoneRecent.Visibility = System.Windows.Visibility.Collapsed;
                        PopPhoneHome.Visibility = System.Windows.Visibility.Collapsed;
                        PopPhoneBack.Visibility = System.Windows.Visibility.Collapsed;
                        POPHIGTH = 155 * ScreenHelper.GetCurrentScale() * ScreenHelper.GetWidthScale();
                    }
                }
            }
        }

        private void OnSceneChangeCallback(int dwId, int scene)
        {
            Log.DTccp("OnSceneChangeCallback dwId:{0} scene:{1}", dwId, scene);
            // 1=视频 2=游戏 3=ppt 4=静态白屏 5=纯色
            //播放视频则全屏且隐藏黑条
            isVideoScene = scene == 1;
            // The scene is stored for every window and dwId is not checked; only the main window
            // acts on it.
            if (!isMainCastingWindow)
            {
                return;
            }

            if (isVideoScene && IsLandScape())
            {
                if (Pop.IsOpen)
                {
                    HidePop();
                    isFullScreenBottombarShow = true;
                }
                // Going full screen for video hides the Pop and marks the bottom bar to take its
                // place.
                SystemCommands.MaximizeWindow(this);
            }
        }

        private bool IsVideoScene() { return isVideoScene; }

        /// <summary>
        /// async void, so ShowWindow does not wait for it. Picks a light or dark intro clip from
        /// the application folder, builds the popup once, and then plays the clip and fades it out.
        /// </summary>
        private async void ShowVideoHintmask(double width, double height, double toolBarHeight)
        {
            var borderBrush = System.Windows.Media.Brushes.White;
            var videopath = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Velvirex.mp4"));
            if (DeviceUtil.IsWindowsDarkMode())
            {
                borderBrush = System.Windows.Media.Brushes.Black;
                videopath = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelvirexDk.mp4"));
                if (App.brandName == "Velteren")
                {
                    videopath = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelterenDk.mp4"));
                }
            }
            else
            {
                if (App.brandName == "Velteren")
                {
                    videopath = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Velteren.mp4"));
                }
            }
            // Example: a window height of 1000 with a 42 toolbar gives a top margin of 500 - 42 -
            // 42.5 = 415.5 for the 85-high clip.
            if (HintPopup == null)
            {
                // Step 1: 创建 MediaElement
                mediaElement = new MediaElement
                {
                    Width = 150,
                    Height = 85,
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    LoadedBehavior = MediaState.Manual,
                    UnloadedBehavior = MediaState.Stop,
                    Source = videopath,
                    Opacity = 1
                };

                // The clip is centred inside the area below the toolbar.
                double marginTop = height / 2 - toolBarHeight - mediaElement.Height / 2;
                // Step 2: 创建容器用于容纳 MediaElement 居中
                popupContainer = new Border
                {
                    Width = width,
                    Height = height - toolBarHeight,
                    Background = borderBrush,
                    CornerRadius = new CornerRadius(0, 0, 8, 8),
                    Opacity = 1,
                    Child = new Grid
                    {
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        /*控制视频居中时的margin*/
                        Margin = new Thickness(0, marginTop, 0, 0),
                        Children = { mediaElement }
                    }
                };

                // Step 3: 创建 Popup
                HintPopup = new PopupEx
                {
                    AllowsTransparency = true,
                    PlacementTarget = this,
                    Placement = PlacementMode.Custom, // 使用自定义位置
                    CustomPopupPlacementCallback = PlacePopupBelowWindow,
                    StaysOpen = false,
                    IsOpen = true,
                    Topmost = true,
                    Child = popupContainer
                };

                // 窗口移动或大小变化时刷新 Popup 位置
                LocationChanged += (s, ev) =>
                {
                    if (HintPopup.IsOpen)
                    {
                        HintPopup.HorizontalOffset += 0;
                    }
                };
                SizeChanged += (s, ev) =>
                {
                    if (HintPopup.IsOpen)
                    {
                        HintPopup.HorizontalOffset += 0;
                    }
                };
            }
            await PlayVideoThenFade();
        }

        private async Task PlayVideoThenFade()
        {
            // The clip restarts from its beginning each time. The awaits resume on the UI thread,
            // so the controls can be touched after them, and the whole sequence takes about 1.9 s.
            mediaElement.Position = TimeSpan.Zero;
            mediaElement.Play();

            // The clip plays for 1.5 s, fades over 400 ms, and then the popup closes. Opacity is
            // reset so the next show starts fully visible.
            await Task.Delay(1500);

            // 开始淡出动画
            var fadeOutAnimation = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = TimeSpan.FromMilliseconds(400),
                EasingFunction = new System.Windows.Media.Animation.QuadraticEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseInOut }
            };

            // 将动画应用到容器的 Opacity 属性
            popupContainer.BeginAnimation(OpacityProperty, fadeOutAnimation);

            // 等待动画结束
            await Task.Delay(400);

            // 停止视频播放
            mediaElement.Stop();
            HintPopup.IsOpen = false;

            // 恢复透明度以便后续使用
            popupContainer.Opacity = 1;
        }

        /// <summary>
        /// Placement callback for HintPopup. Only the point at the end is returned: the popup's
        /// top-left at the window's left edge, one toolbar height (divided by the DPI scale) down.
        /// That matches popupContainer's height of the window height minus the toolbar. Example: a
        /// toolbar of 63 at scale 1.5 gives 42.
        /// </summary>
        public CustomPopupPlacement[] PlacePopupBelowWindow(Size popupSize, Size targetSize, Point offset)
        {
            // 获取 DPI 缩放比例
            PresentationSource source = PresentationSource.FromVisual(this);
            double dpiX = 96.0; // 默认 DPI（100% 缩放）
            double dpiY = 96.0;

            if (source != null)
            {
                dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11; // 横向 DPI
                dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22; // 纵向 DPI
            }

            double scaleX = dpiX / 96.0; // 横向 DPI 缩放比（如 1.5 = 150%）
            double scaleY = dpiY / 96.0; // 纵向 DPI 缩放比

            // 水平方向：居中于窗口的逻辑偏移量
            double xOffsetMain = (targetSize.Width - popupSize.Width) / 2;

            // 垂直方向：位于窗口下方的逻辑偏移量
            double yOffsetMain = targetSize.Height;

            // 工作区边界
            var screenWidth = SystemParameters.WorkArea.Width;
            var screenHeight = SystemParameters.WorkArea.Height;

            // 窗口当前屏幕坐标
            Point absoluteScreenTopLeft = this.PointToScreen(new Point(0, 0));

            // Popup 超出屏幕边界时的修正值
            if (screenWidth < absoluteScreenTopLeft.X / scaleX + xOffsetMain + popupSize.Width)
            {
                xOffsetMain -= absoluteScreenTopLeft.X / scaleX + xOffsetMain + popupSize.Width - screenWidth;
            }
            if (screenHeight < absoluteScreenTopLeft.Y / scaleY + yOffsetMain + popupSize.Height)
            {
                yOffsetMain -= absoluteScreenTopLeft.Y / scaleY + yOffsetMain + popupSize.Height - screenHeight;
            }
            Log.D("ScreenHelper.GetCurrentScale() " + ScreenHelper.GetCurrentScale().ToString());
            Log.D("ToolBar.Height " + ToolBar.Height.ToString());

            // 必须用ToolBar的高度，确保Popup显示在ToolBar下面
            var p1 = new CustomPopupPlacement(new Point(0, ToolBar.Height / ScreenHelper.GetCurrentScale()), PopupPrimaryAxis.None);
            return new CustomPopupPlacement[] { p1 };
        }
    }
}
