/*
 * Wraps one TccpLib instance behind a lazily created, lock-guarded singleton, so the UI layer
 * reaches preview, connection, file-transfer, clipboard, hotspot and shortcut functions through a
 * single object. Nearly every public method passes its arguments straight to the matching Proxy
 * call. The exceptions convert types (the port to ushort, the file id to string), add logging,
 * look up the Bluetooth address in OpenAP, or check an ability reported by the socket helper
 * before sending a shortcut. TccpLibDelegateHelper obtains the same wrapper through
 * TccpLibInstance.
 */
using System;
using System.Windows.Media.Media3D;
using OneLeap_Cast.Model;
using ObreRen.CsharpInterop;
using ObreRen.Service;
using ObreRen.Utils;
using VelroRen.Module.IPC;
using VelroRen.Code;
using BluetoothUtil = Velvirex.Helper.BluetoothUtil;
using static VelroRen.Module.PreviewEngine;
using System.Windows;
using System.Runtime.CompilerServices;

namespace VelroRen.Module
{
    /**
     * TccpLib帮助类，说明此类连接MainUI模块和TCCP，与TCCP通信内容通过此类中转
     */
    class TccpLibHelper
    {
        private static TccpLibHelper _instance = null;

        private static readonly object obj = new object();

        public static TccpLibHelper Instance
        {
            get
            {
                // The lock is taken only while _instance is still null; the second check inside
                // the lock prevents a duplicate instance when two threads race.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TccpLibHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The single wrapper that every method in this class forwards to; TccpLibInstance hands
        /// the same object to other helpers.
        /// </summary>
        private ObreRen.CsharpInterop.TccpLib _tccpLib;

        private TccpLibHelper()
        {
            _tccpLib = new ObreRen.CsharpInterop.TccpLib();
        }

        /// <summary>
        /// Returns the shared wrapper itself, not a new one, so callers act on the same instance as
        /// this class.
        /// </summary>
        public ObreRen.CsharpInterop.TccpLib TccpLibInstance()
        {
            return _tccpLib;
        }

        #region Preview
        /// <summary>
        /// 建立Preview,方法返回IntPtr类型，就是窗口句柄
        /// </summary>
        /// <param name="streamNetAddr"></param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        /// <param name="nFrequency"></param>
        /// <param name="nChannels"></param>
        /// <param name="nBitsPerSample"></param>
        /// <param name="pParent"></param>
        /// <returns></returns>
        public IntPtr SetupPreview(string streamNetAddr, int nWidth, int nHeight, int nFrequency, int nChannels, int nBitsPerSample, IntPtr pParent)
        {
            return _tccpLib.SetupPreviewProxy(streamNetAddr, nWidth, nHeight, nFrequency, nChannels, nBitsPerSample, pParent);
        }

        public void SendPreviewMessage(IntPtr lpHandle, uint dwMsg, IntPtr lpParam)
        {
            _tccpLib.SendPreviewMessageProxy(lpHandle, dwMsg, lpParam);
        }


        public void ReparentPreviewContent(IntPtr lpHandle, uint mode, uint toPort)
        {
            _tccpLib.ReparentPreviewContentProxy(lpHandle, mode, toPort);
        }

        /// <summary>
        /// 设置预览帧率
        /// </summary>
        /// <param name="lpHandle"></param>
        /// <param name="fps"></param>
        public void SetPreviewFps(IntPtr lpHandle, uint fps)
        {
            _tccpLib.SetPreviewFpsProxy(lpHandle, fps);
        }

        public void SendPreviewUIBCMessage(IntPtr lpHandle, uint dwMsg, IntPtr lpParam)
        {
            _tccpLib.SendPreviewUIBCMessageProxy(lpHandle, dwMsg, lpParam);
        }

        public void SendHomeKeyEvent(IntPtr lpHandle)
        {
            _tccpLib.SendHomeKeyEventProxy(lpHandle);
        }

        public void SendBackKeyEvent(IntPtr lpHandle)
        {
            _tccpLib.SendBackKeyEventProxy(lpHandle);
        }

        public void SendAppSwitchKeyEvent(IntPtr lpHandle)
        {
            _tccpLib.SendAppSwitchKeyEventProxy(lpHandle);
        }

        /// <summary>
        /// The four RotateScreenRotation methods choose the angle by which method is called, not by
        /// argument, and act on a preview handle.
        /// </summary>
        public void RotateScreenRotation0Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation0Proxy(lpHandle);
        }

        public void RotateScreenRotation90Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation90Proxy(lpHandle);
        }

        public void RotateScreenRotation180Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation180Proxy(lpHandle);
        }

        public void RotateScreenRotation270Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation270Proxy(lpHandle);
        }

        public void UpdateSziePreview(IntPtr lpHandle)
        {
            _tccpLib.UpdateSziePreviewProxy(lpHandle);
        }

        public void RefreshPreview(IntPtr lpHandle)
        {
            _tccpLib.RefreshPreviewProxy(lpHandle);
        }

        public void ClosePreview(IntPtr lpHandle)
        {
            _tccpLib.ClosePreviewProxy(lpHandle);
        }

        public void SetMouseMode(IntPtr lpHandle, uint mouseMode)
        {
            _tccpLib.SetMouseModeProxy(lpHandle, mouseMode);
        }

        #endregion

        /// <summary>
        /// 连接到设备
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public void Connect(string ip, int port)
        {
            // The port is cast to ushort without a range check, so values above 65535 wrap around:
            // 70000 becomes 4464.
            _tccpLib.ConnectProxy(ip, (ushort)port);
        }

        public void DisConnect()
        {
            _tccpLib.DisConnectProxy();
        }

        public void TearDown()
        {
            _tccpLib.TearDownProxy();
        }

        public void OpenMsgNotify(uint dwId, uint dwMode)
        {
            _tccpLib.OpenMsgNotifyProxy(dwId, dwMode);
        }

        /// <summary>
        /// 旋转被投屏方屏幕
        /// </summary>
        /// <param name="wId"></param>
        /// <param name="nDir"></param>
        public void RotateScreen(ushort wId, int nDir)
        {
            // Unlike the handle-based rotation methods above, this one identifies the target by a
            // ushort id and takes a direction value.
            _tccpLib.RotateScreenProxy(wId, nDir);
        }

        /// <summary>
        /// 停止指定端口的投屏
        /// </summary>
        /// <param name="dwPort"></param>
        public void NotifyStreamClosed(uint dwPort)
        {
            _tccpLib.NotifyStreamClosedProxy(dwPort);
        }

        /// <summary>
        /// 设置指定端口的视频/音频帧率(原有帧率不变，音频固定为声卡出音频率44.1k，和原来一样)
        /// </summary>
        /// <param name="port"></param>
        public void SetFps(uint port, uint fps)
        {
            _tccpLib.SetFpsProxy(port, fps);
        }

        /// <summary>
        /// 设置日志路径文件名(Tccp.log路径格式: path/VelvirexWirelessCast/Tccp.log)
        /// </summary>
        /// <param name="lpLogPath"></param>
        public void SetLogPath(string lpLogPath)
        {
            _tccpLib.SetLogPathProxy(lpLogPath);
        }

        /// <summary>
        /// 副屏幕RE-SPAWN replace to original TV
        /// </summary>
        public void ReparentContent(uint mode, uint fromPort, uint toPort)
        {
            // Mode and both ports are forwarded unchanged. ReparentPreviewContent above takes a
            // preview handle instead of a source port.
            _tccpLib.ReparentContentProxy(mode, fromPort, toPort);
        }

        #region Message

        //外部应用请求手机ADB账号存储空间大小，请使用QueryApInfo相关回调
        public void RequestStorageSize()
        {
            _tccpLib.RequestStorageSizeProxy();
        }

        #endregion

        #region Send File
        //向手机中下载文件
        public void DownloadFile(string uri, string name, string format, int type, string packageName, string savePath, string id)
        {
            // Logs uri, name, savePath and id, but not format, type or packageName, before
            // forwarding.
            Log.DTccp("DownloadFile uri:{0}, name:{1}, savePath:{2} id:{3}", uri, name, savePath, id);
            _tccpLib.DownloadFileProxy(uri, name, format, type, packageName, savePath, id);
        }

        public void CancelFileTransfer()
        {
            // The log line is written unconditionally, before the cancel is forwarded.
            Log.D("取消当前文件传输");
            _tccpLib.CancelFileTransferProxy();
        }

        //设置文件传输参数
        public void SetFileTransferConfig(string keepFilePath, int isCheck, int algorithmType, int delay)
        {
            // isCheck is an int rather than a bool and is passed through unchanged.
            _tccpLib.SetFileTransferConfigProxy(keepFilePath, isCheck, algorithmType, delay);
        }

        //发送文件
        public void SendFile(string path, uint videoPort, uint type, UInt64 id)
        {
            Log.DTccp("SendFile path:{0}", path);
            // The UInt64 id is forwarded as its decimal string, so 42 becomes "42", matching the
            // string ids that DownloadFile and ReceiveFile take.
            _tccpLib.SendFileProxy(path, videoPort, type, id.ToString());
        }

        //接收文件
        public void ReceiveFile(int isReceive, int transportMode, string path, string keepPath, string packageName, string id)
        {
            _tccpLib.ReceiveFileProxy(isReceive, transportMode, path, keepPath, packageName, id);
        }
        #endregion

        //传输发送剪贴板同步信息
        public void SetClipboardContent(string content)
        {
            _tccpLib.SetClipboardContentProxy(content);
        }

        /// <summary>
        /// async void: the caller gets control back at the first await and can neither wait for
        /// completion nor observe exceptions thrown after it.
        /// </summary>
        public async void OpenAP()
        {
            //获取本机蓝牙MAC地址
            var bluetoothAdapter = await Windows.Devices.Bluetooth.BluetoothAdapter.GetDefaultAsync();
            byte[] bluetoothAddress = BluetoothUtil.GetBluetoothAddressInByte(12123231ul);//为了安全不输出MAC，拿不到时使用默认值
            // The fallback bytes are computed first and replaced only when a default adapter is
            // returned, so OpenAPProxy receives an identifier either way.
            if (bluetoothAdapter is not null)
            {
                bluetoothAddress = BluetoothUtil.GetBluetoothAddressInByte(bluetoothAdapter.BluetoothAddress);
            }

            // BitConverter.ToString writes each byte as two uppercase hex digits joined by
            // hyphens; for example, bytes 0x0A and 0xFF give "0A-FF".
            var bluetoothMac = BitConverter.ToString(bluetoothAddress);
            Log.D("打开热点，唯一标识: {0}", bluetoothMac);
            _tccpLib.OpenAPProxy(bluetoothMac);
        }

        public void CloseAP()
        {
            _tccpLib.CloseAPProxy();
        }

        public void OpenMainScreen()
        {
            _tccpLib.OpenMainScreenProxy();
        }

        //获取账户存储空间容量相关信息
        public void QueryApInfo()
        {
            _tccpLib.QueryApInfoProxy();
        }

        public void Test()
        {
            _tccpLib.Test();
        }

        /// <summary>
        /// fileInfoJson is passed on as a string; it is not parsed or validated here.
        /// </summary>
        public void ConfirmFileTask(string fileInfoJson, int responseCode)
        {
            _tccpLib.ConfirmFileTaskProxy(fileInfoJson, responseCode);
        }


        /// <summary>
        /// 发送投屏定位截屏指令, 子端即手机投屏端发送相应快捷指令, 无论子端是否打开快捷键都允许发送
        /// </summary>
        /// <param name="type">0: 截屏; 1:屏幕录制; 2:进度条拖拽; 3:上一个视频; 4:下一个视频;</param>
        /// <param name="videoPort"></param>
        public void SendShortcutType(uint type, uint videoPort)
        {
            // The shortcut is sent only when the socket helper reports App.ShortcutKeyability.
            // Otherwise the call returns silently, without logging.
            if (LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability))
            {
                Log.D("SendShortcutType  typeId:{0} castingPort:{1}", type, videoPort);
                _tccpLib.SendShortcutTypeProxy(type, videoPort);
            }
        }

        //向底层发送分享数据
        public void SendBackupMsg(string msg)
        {
            _tccpLib.SendBackupMsgProxy(msg);
        }
    }
}
