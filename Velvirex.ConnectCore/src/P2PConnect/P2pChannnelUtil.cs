using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Windows.Security.Credentials;
using Windows.Storage;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;

namespace Velvirex.ConnectCore.P2PConnect
{
    class P2pChannnelUtil
    {
        [DllImport("nfbdWireless.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnNfbdWirelessInit();
        [DllImport("nfbdWireless.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte fnNfbdQueryGoChannel();

        [DllImport("nfbdWireless.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte fnNfbdConfigGoChannel(byte band, byte[] chanlist, byte arrayLen);

        // Returns int: 0 means success, <>0 means fail
        private static int intelPieAccessActive = -1;

        private const string TAG = "IntelAPI";
        public static int NfbdWirelessInit()
        {
            intelPieAccessActive = fnNfbdWirelessInit();
            return intelPieAccessActive;
        }

        public static byte NfbdQueryGoChannel()
        {
            if (intelPieAccessActive != 0)
            {
                return 0;
            }

            // A result of 0 also means the channel is unknown, and the caller passes it on as-is.
            byte channelRes = fnNfbdQueryGoChannel();
            Log.DTag(TAG, "NfbdQueryGoChannel channelRes={0}", channelRes);

            // Adjust GO channel (WFD may set channel 15/16 for channel 165, which is not supported by SIPO)
            return AdjustChannel(channelRes);
        }

        public static byte NfbdConfigGoChannel(byte band, byte[] chanlist, byte arrayLen)
        {
            if (intelPieAccessActive != 0)
            {
                return 0;
            }

            byte channelRes = fnNfbdConfigGoChannel(band, chanlist, arrayLen);
            Log.DTag(TAG, "NfbdConfigGoChannel channelRes={0}", channelRes);
            return channelRes;
        }
        public static byte AdjustChannel(byte origin)
        {
            // WFD may set channel 15/16 for channel 165
            // But 165 is not supported in SIPO, and 15/16 not exist on mobile devices
            // Return 0 if above case happens, which will trigger NFBD to decide next prefered channel.
            if ((origin >= 1 && origin <= 14) || (origin >= 36 && origin <= 165))
            {
                return origin;
            }
            else
            {
                return 0;   // Send 0 to let NFBD decide next prefered channel.
            }
        }
        /*
         * Call native interface to let STA to be prefered channel for GO
         */
        public static void WifiSetGoPreferedChannel()
        {
            // STA channel
            IEnumerable<int> APChannel = NativeWifi.GetCurrentNetworkChannel();

            if (intelPieAccessActive != 0) { return; }

            // Without NFBD Wi-Fi DLL, do nothing

            if (APChannel.Count() > 0)
            {
                // Only the first channel is used, and it is cut to a byte; values over 255 wrap.
                byte channel = (byte)APChannel.ElementAt<int>(0);
                Log.DTag(TAG, "STA channel is: {0}", channel);

                // A 5 GHz STA pins the group owner to that same channel, so the adapter does not
                // need to switch channels.
                if (channel >= 36 && channel <= 165)
                { // GO Wi-Fi 5GHz
                    Console.WriteLine("STA channel is: 5G");
                    //Configure channelList array of allowed channels for prefered channel selection in LSB order.
                    byte[] channelList = { channel };
                    NfbdConfigGoChannel(1, channelList, 1);
                }
                else if (channel >= 1 && channel <= 14)
                {
                    // GO Wi-Fi 2.4GHz
                    Console.WriteLine("STA channel is: 2.4G");
                    // Configure channelList array of allowed channels for prefered channel selection in LSB order.
                    byte[] channelList = { 36, 40, 44, 48, 149, 153, 157, 161 };
                    NfbdConfigGoChannel(1, channelList, (byte)channelList.Length);
                }
                else
                { // Invalid current channel
                    Console.WriteLine("STA channel is: Invalid");
                    // An empty list with length 0 leaves the choice to the native library.
                    NfbdConfigGoChannel(1, null, 0);
                }
            }
            else
            {  // Default GO channel selection
                // Configure channelList array of allowed channels for prefered channel selection in LSB order.
                byte[] channelList = { 36, 40, 44, 48, 149, 153, 157, 161 };
                NfbdConfigGoChannel(1, channelList, (byte)channelList.Length);
            }
        }

        public P2pChannnelUtil()
        {
        }
    }
}
