/*
 * Owns the touch panel's NFC device and reacts when a phone taps it. GetInstance opens the device
 * with NfcTPEve as its callback. For one panel model it writes the PC details through NFCShenPu
 * and starts a registration thread; for other models it releases the device. NfcTPStart runs a
 * watchdog that restarts that thread whenever it stops, so GetInstance must have created the
 * thread first. A tap starts or refreshes the Wi-Fi Direct group, then either turns Bluetooth on
 * or raises PhoneConnectRequest; channel changes reach the tag through UpDateChannel or
 * NfcMsgGoChannelInject.
 */
using System;
using Velvirex.Helper;
using System.Runtime.InteropServices;
using SipoTpNfc_dll;
using System.Threading;
using System.Threading.Tasks;
using Velvirex.Helper.Socket.Models;
using Velvirex.Helper.TCCP.Models;
using Velvirex.ConnectCore.P2PConnect;
using Velvirex.ConnectCore.NFBD;
using Windows.Devices.Radios;
using Velvirex.Dictionary.Constant;
using CommonLib;

namespace Velvirex.ConnectCore.NFC
{
    /// <summary>
    /// NFC aep touch panel class.
    /// </summary>
    public class NFCTPHelper : IDisposable
    {
        #region field

        /// <summary>
        /// Raised by NfcTPEve with state 1 when a tap arrives, the PC is not busy and Bluetooth is
        /// on.
        /// </summary>
        public delegate void PhoneConnectRequestEvent(int state);
        public event PhoneConnectRequestEvent PhoneConnectRequest;

        private static NFCTPHelper _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// Double-checked lock: the outer check skips locking once the instance exists, and the
        /// inner one keeps two threads that both saw null from each creating an instance.
        /// </summary>
        public static NFCTPHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new NFCTPHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private const int nfcReadCnt = 10;
        private Thread thNFCHandler;
        private Thread thread_NfcReg;
        private int nfcTPState;
        /// <summary>
        /// Checked once per 500 ms pass of the watchdog loop; NfcTPStop clears it to end the loop.
        /// </summary>
        private bool thNFCHandlerRunFlag = true;
        private int[] tpData;
        private int tpDataIndex;
        /// <summary>
        /// Created in GetInstance and handed to NFCShenPu; null when construction failed or the
        /// model is not supported.
        /// </summary>
        private SipoTpNfc_Reg SpTpNfc = null;
        private int iTpVer;
        private int iTpModel;

        /// <summary>
        /// Set only for the supported model; while it is null, UpDateChannel returns early and
        /// NfcMsgGoChannelInject only updates nFCBean.
        /// </summary>
        private INFCOperate nFCOperate = null;
        private NFCBean nFCBean = null;

        /// <summary>
        /// Static, so UpDateChannel calls from any thread are serialized.
        /// </summary>
        private static readonly object spTpNfcLock = new object();
        private bool threadState = true;

        #endregion field

        /// <summary>
        /// A default constructor.
        /// </summary>
        public NFCTPHelper()
        {
            tpData = new int[32];
            tpDataIndex = 0;
        }

        #region method

        /// <summary>
        /// NFC aep touch panel initialization.
        /// </summary>
        public void GetInstance()
        {
            try
            {
                Log.D("");
                // NfcTPEve is handed to the device object as its tap callback. If construction
                // throws, SpTpNfc stays null and iTpModel keeps 0, so the else branch below runs.
                SpTpNfc = new SipoTpNfc_Reg(NfcTPEve);
                SpTpNfc?.SipoTpNfc_GetVer(ref iTpVer, ref iTpModel);
            }
            catch (Exception ex)
            {
                Log.D("SpTpNfc error! {0}", ex);
            }

            // NFCBean is built only once. If that fails it stays null: the initial tag write is
            // skipped, but the registration thread still starts.
            if (nFCBean == null)
            {
                try
                {
                    nFCBean = new NFCBean();
                }
                catch (Exception)
                {
                    Log.D("NFCBean init error!");
                    nFCBean = null;
                }
            }

            Log.D("iTpModel {0}", iTpModel);
            if (iTpModel == 0x1361)
            {
                RegistryUtil.CreateOrUpdate(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_NFC, "Support");
                // thread_NfcReg is still null on the first call, so NFCShenPu keeps a null thread
                // field.
                nFCOperate = new NFCShenPu(ref SpTpNfc, ref thread_NfcReg);

                if (nFCOperate != null && nFCBean != null)
                {
                    Log.D("NfcMsgInject pcUUID:{0} btMac:{1} p2PMac:{2} goSSID:{3} goPWD:{4} goChannel:{5}",
                   nFCBean.pcUUID, nFCBean.btMac, nFCBean.p2PMac, nFCBean.goSSID, nFCBean.goPWD, nFCBean.goChannel);

                    nFCOperate.WritePCBaseInf(nFCBean.pcUUID, nFCBean.btMac, nFCBean.p2PMac, nFCBean.goSSID, nFCBean.goPWD, nFCBean.goChannel);
                }
                // NfcTPSolove dereferences this thread, so it must exist before NfcTPStart runs.
                thread_NfcReg = new System.Threading.Thread(Reg_Nfc);
                thread_NfcReg.Start();
            }
            else
            {
                if (SpTpNfc != null)
                {
                    // Unsupported model: the device is unregistered and dropped, and nFCOperate
                    // stays null.
                    SpTpNfc.SipoTpNfc_UnReg();
                }

                SpTpNfc = null;
            }
        }
        public void Reg_Nfc()
        {
            SpTpNfc?.SipoTpNfc_Start();
        }

        /// <summary>
        /// If P2P is not running it is started. If it is running and the password equals the
        /// literal, the current GO channel is queried and pushed to the tag on a background task.
        /// Any other password calls NFCP2PStart again.
        /// </summary>
        public void StartPTwoPByNFC()
        {
            if (!NFBDHelper.Instance.IsWiFiPtwoPStarted())
            {
                NFBDHelper.Instance.NFCP2PStart();
            }
            else
            {
                if (WifiP2PConstant.AP_PWD.Equals("112233Aa"))
                {
                    Task.Run(() =>
                    {
                        Instance.UpDateChannel(P2pChannnelUtil.NfbdQueryGoChannel());
                    });
                }
                else
                {
                    NFBDHelper.Instance.NFCP2PStart();
                }
            }

        }

        private static int state = 0;
        /// <summary>
        /// Holds spTpNfcLock across the bean update and the device write, so two channel updates
        /// cannot interleave their writes.
        /// </summary>
        public void UpDateChannel(int goChannel)
        {
            lock (spTpNfcLock)
            {
                Log.D("UpDateChannel");
                if (nFCOperate == null)
                {
                    return;
                }
                if (nFCBean == null)
                {
                    nFCBean = new NFCBean();
                }
                Log.D("NfcMsgGoChannelInject nFCBeanChannel:{0} goChannel:{1}", nFCBean.goChannel, goChannel);
                nFCBean.goChannel = goChannel;

                if (nFCOperate != null)
                {
                    nFCOperate.WriteP2PChannel(goChannel);
                }
                Log.D("UpDateChannel end");
            }

        }
        /// <summary>
        /// Same update as UpDateChannel but without the lock or the early return, so with no writer
        /// it still records the channel in nFCBean.
        /// </summary>
        public void NfcMsgGoChannelInject(int goChannel)
        {

            if (nFCBean == null)
            {
                nFCBean = new NFCBean();
            }
            Log.D("NfcMsgGoChannelInject nFCBeanChannel:{0} goChannel:{1}", nFCBean.goChannel, goChannel);
            nFCBean.goChannel = goChannel;
            if (nFCOperate != null)
            {
                nFCOperate.WriteP2PChannel(goChannel);
            }
        }

        /// <summary>
        /// async void device callback: a tap is ignored while the PC is busy; otherwise P2P is
        /// started first, and the Bluetooth state then decides the outcome.
        /// </summary>
        public async void NfcTPEve()
        {
            Log.D("[nfc] find phone");
            if (SupplyProperties.Instance.pcConnectStatus.isPCBusy)
            {
                Log.D("PC busy");

                return;
            }

            StartPTwoPByNFC();
            if (await EnvironmentHelper.Instance.GetBluetoothState() == RadioState.Off)
            {
                Log.D("BluetoothState is off open Bluetooth");
                EnvironmentHelper.Instance.OpenBluetooth();
            }
            else
            {
                // Invoke is called without a null check, so a subscriber must be attached before
                // taps arrive.
                PhoneConnectRequest.Invoke(1);
            }
        }

        [DllImport("HanTickNfc.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern int GetNFCFactoryID();

        [DllImport("HanTickNfc.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern int GetPhoneState();




        /// <summary>
        /// Watchdog: every 500 ms it restarts the registration thread if that thread has stopped. A
        /// stop request takes effect at the next flag check, up to about 500 ms later.
        /// </summary>
        public void NfcTPSolove()
        {
            while (thNFCHandlerRunFlag)
            {
                if (thread_NfcReg.ThreadState == ThreadState.Stopped)
                {
                    Log.D("thread_NfcReg ThreadState {0}", thread_NfcReg.ThreadState.ToString());
                    try
                    {
                        thread_NfcReg = new System.Threading.Thread(Reg_Nfc);
                        thread_NfcReg.Start();
                        Log.D("thread_NfcReg ThreadState {0}", thread_NfcReg.ThreadState.ToString());
                    }
                    catch (Exception ex)
                    {
                        Log.D("NfcTPSolove new Thread Error :{0}", ex.ToString());
                    }
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// NFC aep touch panel start.
        /// </summary>
        public void NfcTPStart()
        {
            thNFCHandlerRunFlag = true;
            // Each call starts another loop thread, and all such threads share
            // thNFCHandlerRunFlag.
            thNFCHandler = new Thread(NfcTPSolove);
            thNFCHandler.Start();
        }

        /// <summary>
        /// NFC aep touch panel stop.
        /// </summary>
        public void NfcTPStop()
        {
            thNFCHandlerRunFlag = false;
        }

        public void Dispose()
        {
            if (SpTpNfc != null)
            {
                // The device is unregistered before the flag is cleared, so the watchdog keeps
                // running until its next flag check.
                SpTpNfc.SipoTpNfc_UnReg();
            }
            NfcTPStop();
        }
        #endregion method
    }
}
