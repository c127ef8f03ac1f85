/*
 * Dialog in which the user re-records shortcut combinations by holding keys while a text box has
 * focus. Key names arrive through the global KeyEventHelper events, which the window subscribes to
 * on construction and unsubscribes from in OnClosed. hook_KeyDown builds the held keys into an
 * ordered combination shown in the focused TextBox. Once every key is released, hook_KeyUp passes
 * that TextBox's Uid and text to the view model's SaveConfigure. Closing the window writes the
 * whole ShortcutKeyLists singleton back to its file, and scrolling keeps the section toggles in
 * step with the positions of line1 and line2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Velvirex.Helper;
using System.Windows.Interop;
using VelroRen.Util;
using VelroRen.WPFCtrl;

namespace VelroRen.Module.ShortcutKeyNotifications
{
    public partial class ShortcutKeyWindow : Window
    {
        /// <summary>
        /// The window opened through SHOW; OnClosed clears it only while it still refers to the
        /// closing window.
        /// </summary>
        private static ShortcutKeyWindow shortcutKeyWindow;
        /// <summary>
        /// Kept so stopListen can unsubscribe exactly the delegates that startListen added.
        /// </summary>
        KeyEventHelper.KeyDownEventHandler myKeyDownEventHandeler;
        KeyEventHelper.KeyUpEventHandler myKeyUpEventHandeler;
        private TextBox textBox;

        /// <summary>
        /// Closing the previous instance first keeps a single window open; that instance's OnClosed
        /// unsubscribes its handlers and saves the keys.
        /// </summary>
        public static void SHOW(Window w)
        {
            if (null != shortcutKeyWindow)
            {
                shortcutKeyWindow.Close();
                shortcutKeyWindow = null;
            }

          shortcutKeyWindow = new ShortcutKeyWindow();
          shortcutKeyWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          shortcutKeyWindow.Owner = w;
          shortcutKeyWindow.Show();
        }

        /// <summary>
        /// Returns the first ShortcutKeyWindow among the application's open windows, or null.
        /// </summary>
        private static ShortcutKeyWindow GetShortcutKeyWindow()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window is ShortcutKeyWindow)
                {
                    return window as ShortcutKeyWindow;
                }
            }
            return null;
        }

        /// <summary>
        /// Keys currently held, sorted modifiers first; entries leave only when their key is
        /// released or a press is dropped.
        /// </summary>
        List<ShortcutKeyLists.CMyKey> keyList = new List<ShortcutKeyLists.CMyKey>();
        public ShortcutKeyWindow()
        {
            this.InitializeComponent();
            if (App.isRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            ShortcutKeyWindowViewModel shortcutKeyWindowViewModel = new ShortcutKeyWindowViewModel();

            this.DataContext = shortcutKeyWindowViewModel;
            this.startListen();
            // Despite its name, this handler is attached to the bubbling KeyDown event and marks
            // every key-down reaching the window as handled.
            this.KeyDown += new System.Windows.Input.KeyEventHandler(TextBox_PreviewKeyDown);

            // Stays true until the window closes, by any means, and OnClosed resets it.
            App.isShortcutSeting = true;
            BasicOperation.IsChecked = true;

            scroll.ScrollChanged += new ScrollChangedEventHandler(MyScrollChanged);
        }

        ~ShortcutKeyWindow()
        {
        }

        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
           e.Handled = true;
        }

        private void hook_KeyDown(string KeyData)
        {
            Log.D("hook_KeyDown {0}", KeyData);
            // Esc, Backspace and Enter are never part of a combination, on press or on release.
            if (KeyData.Equals("Esc") || KeyData.Equals("Backspace") || KeyData.Equals("Enter"))
            {
                return;
            }

            // A key already in the list is ignored, so auto-repeat while holding a key adds
            // nothing.
            if (!keyList.Any(t => t.keydata == KeyData))
            {
                ShortcutKeyLists.CMyKey key = new ShortcutKeyLists.CMyKey();
                key.keydata = KeyData;
                key.Precedence = 0;
                if (KeyData.Equals("Ctrl"))
                {
                    key.Precedence = 3;
                }
                else if (KeyData.Equals("Shift"))
                {
                    key.Precedence = 2;
                }
                else if (KeyData.Equals("Alt"))
                {
                    key.Precedence = 1;
                }

                keyList.Add(key);
                // OrderByDescending is stable, so the order is Ctrl, Shift, Alt, and non-modifiers
                // keep their press order after them.
                keyList = keyList.OrderByDescending(t=>t.Precedence).ToList();
                //组合键中只保留一个非修饰键
                if (keyList.Count>1&& keyList[keyList.Count-2].Precedence == 0)
                {
                   // A second-to-last entry with Precedence 0 means two non-modifiers are held, so
                   // the new one is dropped. Example: holding Ctrl and A, then pressing B gives
                   // [Ctrl, A, B]; A is second-to-last, so B is removed and Ctrl+A remains.
                   ShortcutKeyLists.CMyKey item = keyList.FirstOrDefault(t => t.keydata == KeyData);
                   keyList.Remove(item);
                }

                textBox = Keyboard.FocusedElement as TextBox;
                // Without a focused TextBox, the key is still recorded but nothing is shown.
                if (textBox == null) return;

                string text = string.Empty; ;
                textBox.Text = text;

                foreach (ShortcutKeyLists.CMyKey keyItem in keyList)
                {
                    text += keyItem.keydata;
                    text += "+";
                }
                // keyList is never empty here, so a trailing '+' exists to remove; [Ctrl, Shift,
                // S] shows as "Ctrl+Shift+S".
                text = text.Remove(text.LastIndexOf("+"), 1);
                textBox.Text = text;
            }
        }

        private void hook_KeyUp(string KeyData)
        {
            Log.D("hook_KeyUp {0}", KeyData);
            if (KeyData.Equals("Esc") || KeyData.Equals("Backspace") || KeyData.Equals("Enter"))
            {
                return;
            }

            // A released key that is not in the list, such as one dropped on press, gives null,
            // and Remove then returns false without changing the list.
            ShortcutKeyLists.CMyKey item = keyList.FirstOrDefault(t => t.keydata == KeyData);
            keyList.Remove(item);

            textBox = Keyboard.FocusedElement as TextBox;
            // Saving waits until every held key is released, so the text box holds the finished
            // combination.
            if (textBox != null&&keyList.Count ==0)
            {
                ShortcutKeyWindowViewModel shortcutKeyWindowViewModel = this.DataContext as ShortcutKeyWindowViewModel;

                // After a 300 ms pause on a pool thread, the continuation runs on the
                // synchronization context current here, so hook_KeyUp must run where one exists,
                // such as the UI thread. The TextBox's Uid is the key saved under.
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(300);
                })
                .ContinueWith(t => {
                     shortcutKeyWindowViewModel.SaveConfigure(textBox.Uid, textBox.Text);
                 }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public void startListen()
        {
            Log.D("startListen");

            myKeyDownEventHandeler = new KeyEventHelper.KeyDownEventHandler(hook_KeyDown);
            myKeyUpEventHandeler = new KeyEventHelper.KeyUpEventHandler(hook_KeyUp);

            KeyEventHelper.Instance.KeyDownEvent += myKeyDownEventHandeler;
            KeyEventHelper.Instance.KeyUpEvent += myKeyUpEventHandeler;
        }

        public void stopListen()
        {
            // A repeated call finds both fields null and does nothing.
            if (myKeyDownEventHandeler != null && myKeyUpEventHandeler != null)
            {
                KeyEventHelper.Instance.KeyDownEvent -= myKeyDownEventHandeler;
                KeyEventHelper.Instance.KeyUpEvent -= myKeyUpEventHandeler;
                myKeyDownEventHandeler = null;
                myKeyUpEventHandeler = null;
            }
        }

        public void SaveConfigure()
        {
        }

        //恢复默认快捷键方法
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ShortcutKeyWindowViewModel).BackDefaultSetting();
        }
        //点击退出按钮
        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Unsubscribing stops global key events from reaching the closed window; SaveKey then
            // persists every entry of the shared list.
            stopListen();
            ShortcutKeyLists.Instance.SaveKey();
            App.isShortcutSeting = false;
            // Keeps a closing window from clearing a reference that SHOW has already pointed at a
            // newer window.
            if (shortcutKeyWindow == this)
            {
                shortcutKeyWindow = null;
            }
        }

        //窗体拖动
        private void LeftTop_MouseDown(object sender, MouseButtonEventArgs e)
        {
                DragMove();
        }

        private void BasicOperation_Click(object sender, RoutedEventArgs e)
        {
            scroll.PageUp();
        }

        //将元素滚动到ScrollViewer顶部
        public static void ScrollViewToVerticalTop(FrameworkElement element, ScrollViewer scrollViewer)
        {
            // Maps the point (0, current offset) from the element's coordinates into the viewer's,
            // which gives the element's top measured from the start of the content. Example: with
            // offset 100 and the element 50 px below the viewport top, Y is 150, and scrolling to
            // 150 puts the element at the top.
            var verticalOffset = scrollViewer.VerticalOffset;

            // 获取第一次出现位置的坐标
            var positionInViewport = new Point(0, verticalOffset);
            var toScrollView = element.TransformToVisual(scrollViewer);
            var relativePosition = toScrollView.Transform(positionInViewport);
            // 计算出元素距离ScrollViewer顶部需要滚动的距离
            var horizontalOffsetOfElement = relativePosition.Y;

            scrollViewer.ScrollToVerticalOffset(horizontalOffsetOfElement);
        }

        private void SystemScheduling_Click(object sender, RoutedEventArgs e)
        {
            // The resulting scroll raises ScrollChanged, and MyScrollChanged then checks the
            // matching toggle.
            ScrollViewToVerticalTop(line1, scroll);
        }

        private void ShortcutFunction_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewToVerticalTop(line2, scroll);
        }

        private void MyScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Each section start is computed as in ScrollViewToVerticalTop, as an offset into the
            // content.
            var verticalOffset = scroll.VerticalOffset;

            // 获取第一次出现位置的坐标
            var positionInViewport = new Point(0, verticalOffset);
            var toScrollView = line1.TransformToVisual(scroll);
            var relativePosition = toScrollView.Transform(positionInViewport);
            // 计算出元素距离ScrollViewer顶部需要滚动的距离
            var horizontalOffsetOfElement = relativePosition.Y;

            var toScrollView2 = line2.TransformToVisual(scroll);
            var relativePosition2 = toScrollView2.Transform(positionInViewport);
            var horizontalOffsetOfElement2 = relativePosition2.Y;

            // Chooses the section that holds the new offset: BasicOperation above line1,
            // SystemScheduling from line1 up to line2, and ShortcutFunction from line2 on. A
            // toggle is set only when it is not already checked.
            if (e.VerticalOffset < horizontalOffsetOfElement)
            {
                if (!BasicOperation.IsChecked.GetValueOrDefault())
                {
                    BasicOperation.IsChecked = true;
                }
            }
            else if (e.VerticalOffset >= horizontalOffsetOfElement && e.VerticalOffset < horizontalOffsetOfElement2)
            {
                if (!SystemScheduling.IsChecked.GetValueOrDefault())
                {
                    SystemScheduling.IsChecked = true;
                }
            }
            else
            {
                if (!ShortcutFunction.IsChecked.GetValueOrDefault())
                {
                    ShortcutFunction.IsChecked = true;
                }
            }
        }
    }
}
