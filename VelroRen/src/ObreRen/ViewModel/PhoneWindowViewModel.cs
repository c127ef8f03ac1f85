/*
 * View model for a phone mirroring window that turns clicks on named controls into MVVM Light
 * messages. ClickCommand dispatches on control type. HandleButton maps each button Name to a
 * KEY_CODE paired with this window's port and sends it with the "key_event" token. The WindowTop
 * button instead flips the local top-most flag and sends the port with "window_top". The OpenAp
 * toggle stores its state in App.isOpenAp, sends the open or close request over the local socket
 * and announces an immediate state. It then runs batch files on a background thread, which posts
 * the final state back through the UI dispatcher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic; // 提供 KeyValuePair<>
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ObreRen.Constant.UI;
using GalaSoft.MvvmLight.Command;
using ObreRen.Utils;
using VelroRen;
using System.Diagnostics;

//这里只针对控件响应事件
namespace ObreRen.ViewModel
{
    public class PhoneWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Changed only through SetTopMost, which the WindowTop button toggles.
        /// </summary>
        private bool isTopMost = false;

        /// <summary>
        /// Carried in every message HandleButton sends, so listeners learn which window the click
        /// came from.
        /// </summary>
        public int port { get; set; }
        public IntPtr videoPtr { get; set; }

        public PhoneWindowViewModel()
        {
        }

        /// <summary>
        /// 设置置顶
        /// </summary>
        public void SetTopMost(bool isTop)
        {
            Log.D("LALALALALALLALALALLALAL  {0} ------- {1}", isTopMost, isTop);
            isTopMost = isTop;
        }

        public bool GetTopMost()
        {
            return isTopMost;
        }

        /// <summary>
        /// A new RelayCommand is created on every read of this property. Null and controls other
        /// than Button or ToggleButton fall through with no action.
        /// </summary>
        public ICommand ClickCommand =>
            new RelayCommand<object>(obj =>
            {
                //控件处理
                if (obj is Button button)
                {
                    HandleButton(button);
                }
                else if (obj is ToggleButton toggleButton)
                {
                    HandleToggleButton(toggleButton);
                }
            }, false);

        /// <summary>
        /// Names not listed in the switch are ignored. Only WindowClose and Reparent go through
        /// EventResponseController.CanExecute, so a click within 1000 ms of the last allowed
        /// throttled action is dropped without sending.
        /// </summary>
        private void HandleButton(Button button)
        {
            switch (button.Name)
            {
                case "WindowTop":
                    // The flag is flipped before sending, so it already holds the new state when
                    // the message goes out.
                    SetTopMost(!isTopMost);
                    Messenger.Default.Send(port, "window_top");
                    break;
                case "WindowMini":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> KeyCodeMini =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.MINI, port);
                    Messenger.Default.Send(KeyCodeMini, "key_event");
                    break;
                case "WindowMax":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> KeyCodeMax =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.MAX, port);
                    Messenger.Default.Send(KeyCodeMax, "key_event");
                    break;
                case "WindowRetore":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> KeyCodeRestore =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.RESTORE, port);
                    Messenger.Default.Send(KeyCodeRestore, "key_event");
                    break;
                case "WindowClose":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> keyCode =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.CLOSE, port);
                    if (EventResponseController.Instance.CanExecute())
                    {
                        Messenger.Default.Send(keyCode, "key_event");
                    }

                    break;
                case "Reparent":
                    Log.DTccp("reparent button clicked");
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> reparentCode =
                     new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.REPARENT, port);
                    if (EventResponseController.Instance.CanExecute())
                    {
                        Messenger.Default.Send(reparentCode, "key_event");
                    }

                    break;
                case "PopPhoneRecent":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> PhoneSwitch =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.APP_SWITCH, port);
                    Messenger.Default.Send(PhoneSwitch, "key_event");
                    break;
                case "PopPhoneHome":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> PhoneHome =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.HOME, port);
                    Messenger.Default.Send(PhoneHome, "key_event");
                    break;
                case "PopPhoneBack":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> PhoneBack =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.BACK, port);
                    Messenger.Default.Send(PhoneBack, "key_event");
                    break;
                case "ShowShortcutKeyWindow":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> ShowShortcutKeyWindow =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.SHORTCUTKEY, port);
                    Messenger.Default.Send(ShowShortcutKeyWindow, "key_event");
                    break;
                // Sends the same BACK code as PopPhoneBack, so the two buttons act alike.
                case "NavBottomPopPhoneBack":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> PhoneBack1 =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.BACK, port);
                    Messenger.Default.Send(PhoneBack1, "key_event");
                    break;
                case "PopShow":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> KeyCode =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.POPSHOW, port);
                    Messenger.Default.Send(KeyCode, "key_event");
                    break;
                case "PopScreenshot":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> POPSCREENSHOT =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.POPSCREENSHORT, port);
                    Messenger.Default.Send(POPSCREENSHOT, "key_event");
                    break;
                case "IKnow":
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> CLOSEHINTMASK =
                        new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.CLOSEHINTMASK, port);
                    Messenger.Default.Send(CLOSEHINTMASK, "key_event");
                    break;
            }
        }

        private void HandleToggleButton(ToggleButton toggleButton)
        {
            if (toggleButton.Name == "OpenAp")
            {
                // IsChecked is a nullable bool, so the branches below compare with true and false
                // explicitly, and a null state matches neither.
                var flag = toggleButton.IsChecked;
                App.isOpenAp = (bool)toggleButton.IsChecked;
                if (flag == true)
                {
                    //热点打开
                    Log.D("打开热点");
                    VelroRen.Module.IPC.LocalSocketClientHelper.Instance.SendApOpenOrClose(true); //请求分享屏幕
                    // APNOENABLED is sent at once with value 1 in place of the port. The
                    // background thread later sends APENABLED with 1 after its batch steps finish.
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> ApNoenabled =
                            new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.APNOENABLED, 1);
                    Messenger.Default.Send(ApNoenabled, "key_event");
                    // Running on a background thread keeps the blocking batch runs and the
                    // 5-second wait off the UI thread, and IsBackground lets the process exit
                    // without waiting for it.
                    Thread thread = new Thread(SetGWForBat);
                    thread.IsBackground = true;
                    thread.Start();
                }
                else if (flag == false)
                {
                    Log.D("关闭热点");
                    VelroRen.Module.IPC.LocalSocketClientHelper.Instance.SendApOpenOrClose(false); //请求分享屏幕
                    // Closing sends APENABLED with 0 right away, then APENABLED with -1 after the
                    // address renewal finishes on the background thread.
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> Apenabled =
                                new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.APENABLED, 0);
                    Messenger.Default.Send(Apenabled, "key_event");
                    Thread thread = new Thread(SetresetIPexe10);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// 热点打开
        /// </summary>
        private void SetGWForBat()
        {
            // SetGW.bat is written and run, passing the remote address as the executable's
            // argument, only if App.P2P_REMOTE_IP parses as an IP address; otherwise that step is
            // skipped. setroute.bat runs in both cases. Each RunBat blocks until its batch exits,
            // and then the thread waits 5 seconds.
            try
            {
                string remoteIp = Convert.ToString(App.P2P_REMOTE_IP);
                if (IPAddress.TryParse(remoteIp, out _))
                {
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "SetGW.bat",
                           "@echo \n setGW8.exe    "  + remoteIp);
                    RunBat(AppDomain.CurrentDomain.BaseDirectory + "SetGW.bat");
                }
                RunBat(AppDomain.CurrentDomain.BaseDirectory + "setroute.bat");
                Thread.Sleep(5000);
                // The send is marshalled to the UI thread because Messenger recipients may touch
                // controls; Invoke blocks this worker until the send completes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> ApEnbledInvoke =
                                    new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.APENABLED, 1);
                    Messenger.Default.Send(ApEnbledInvoke, "key_event");
                });
            }
            catch (System.Exception e)
            {
                // Any failure, such as a batch that cannot start, is logged, and the final
                // APENABLED message is then never sent.
                Log.E("启动SetGWForBat进程异常: {0}", e);
            }
        }

        /// <summary>
        /// 热点关闭
        //(ipconfig/renew命令是没有参数的，用于重新获取动态ip地址。)
        /// </summary>
        private void SetresetIPexe10()
        {
            Log.D("SetresetIPexe10");
            // Overwrites SetReSetIP.bat on every call, runs it to completion, waits 5 seconds,
            // then reports APENABLED with -1 on the UI thread.
            try
            {
                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "SetReSetIP.bat",
                            "@echo \n ipconfig /renew");
                RunBat(AppDomain.CurrentDomain.BaseDirectory + "SetReSetIP.bat");
                Thread.Sleep(5000);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    KeyValuePair<PhoneWindowConstant.KEY_CODE, int> PhoneWindowConstant005 =
                            new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(PhoneWindowConstant.KEY_CODE.APENABLED, -1);
                    Messenger.Default.Send(PhoneWindowConstant005, "key_event");
                });
            }
            catch (System.Exception e)
            {
                Log.E("启动SetresetIPexe10进程异常: {0}", e);
            }
        }

        private void RunBat(string batPath)
        {
            // Runs a batch file with its own folder as the working directory and blocks the caller
            // until it exits. In the code shown it is called only from the background threads
            // started by HandleToggleButton. The exit code is not read.
            Process ps = new Process();
            FileInfo fi = new FileInfo(batPath);
            ps.StartInfo.WorkingDirectory = fi.Directory.FullName;
            ps.StartInfo.FileName = batPath;
            ps.StartInfo.CreateNoWindow = false;
            ps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            ps.Start();
            ps.WaitForExit();
        }
    }
}
