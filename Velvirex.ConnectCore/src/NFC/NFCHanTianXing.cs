/*
 * Builds a 255-byte NDEF image that carries PC and Wi-Fi Direct group details, and writes it into
 * an NFC EEPROM through the native functions of HTXNFCOperate.dll. WritePCBaseInf lays out one
 * MIME record. Its 153-byte payload is an 8-byte header followed by ASCII fields at fixed offsets,
 * separated by '|'. The method writes the image at offset 0 and stores in i2c_index_goChannel
 * where the channel digits landed. WriteP2PChannel later overwrites only those three bytes, so it
 * must run after WritePCBaseInf; before that the index is 0 and its bytes go to the start of the
 * EEPROM.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using System.Management;
using System.Security.Cryptography;


namespace Velvirex.ConnectCore.NFC
{
    /// <summary>
    /// NFC mac address get class.
    /// </summary>
    public class NFCHanTianXing : INFCOperate
    {
        #region field

        /// <summary>
        /// Record type string; its 17 ASCII characters set the type length byte and place the
        /// payload 17 bytes after the type, at image byte 26.
        /// </summary>
        private const string WELINK_MIME_STR = "app/welinkservice";

        /// <summary>
        /// I2C address of nfc.
        /// </summary>
        int i2c_ADDR_Head = 0;
        /// <summary>
        /// Payload offsets where each field starts; the byte just before each one receives a '|'
        /// separator. With these values the slots are UUID 9–44 (36 bytes), Bluetooth MAC 46–62,
        /// P2P MAC 64–80, SSID 82–113, password 115–146 and channel 148–152.
        /// </summary>
        int i2c_ADDR_pcUUID = 9;
        int i2c_ADDR_btMac = 46;
        int i2c_ADDR_p2PMac = 64;
        int i2c_ADDR_goSsid = 82;
        int i2c_ADDR_goPwd = 115;
        int i2c_ADDR_goChannel = 148;

        /// <summary>
        /// Position of the NDEF TLV in the image, set to 4 by WritePCBaseInf; bytes 0–3 stay zero
        /// in this class.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Absolute EEPROM offset of the first channel digit, computed by WritePCBaseInf (4 + 5 +
        /// 17 + 148 = 174) and read by WriteP2PChannel.
        /// </summary>
        int i2c_index_goChannel = 0;

        [DllImport("HTXNFCOperate.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern int ReadNfcEepromBlock(uint BlockIndex, IntPtr Offset0, IntPtr Offset1, IntPtr Offset2, IntPtr Offset3);

        /// <summary>
        /// Writes Size bytes from DataBuffer starting at EEPROM offset Offset; the pointer must
        /// stay valid for the whole call, which is why callers pin the array first.
        /// </summary>
        [DllImport("HTXNFCOperate.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern int WriteNfcEepromOffset(uint Offset, IntPtr DataBuffer, uint Size);

        #endregion field

        /// <summary>
        /// A default constructor.
        /// </summary>
        public NFCHanTianXing()
        {
        }

        public NFCHanTianXing(byte[] NFCRecordHeader)
        {
        }

        #region method

        public int readPCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel)
        {
            int result = 0;
            return result;
        }


        /// <summary>
        /// Patches the channel without rebuilding the record: the channel becomes decimal ASCII
        /// padded to three bytes with zeros, and each byte is written separately. Example: channel
        /// 6 gives 36-00-00 and channel 149 gives 31-34-39; the zero padding clears digits left by
        /// a longer earlier value.
        /// </summary>
        public int WriteP2PChannel(int channel)
        {
            int result = 0;
            byte[] channelByte = Enumerable.Repeat((byte)0, 3).ToArray();
            string channelStr = channel.ToString();
            byte[] p2pChannel = System.Text.Encoding.ASCII.GetBytes(channelStr);

            // More than three characters cannot fit the slot, so the call returns 0 and writes
            // nothing; 1000 and -100 are rejected here, while -12 passes as three characters.
            if (channelStr.Length > 3)
            {
                Helper.Log.D("Error channel:{0}", channelStr);
                return result;
            }

            for (int i = 0; i < channelStr.Length; i++)
            {
                channelByte[i] = p2pChannel[i];
            }
            Helper.Log.D("WriteP2PChannel:{0}", BitConverter.ToString(channelByte));

            // Pinning stops the garbage collector from moving the array while its raw address is
            // in native hands; finally frees the handle even if a write throws.
            GCHandle pinned = GCHandle.Alloc(channelByte, GCHandleType.Pinned);
            try
            {
                // Only the result of the third single-byte write is returned; the first two
                // results are overwritten.
                result = WriteNfcEepromOffset((UInt32)i2c_index_goChannel, ArrToPtr(channelByte), 1);
                result = WriteNfcEepromOffset((UInt32)i2c_index_goChannel + 1, ArrToPtr(channelByte) + 1, 1);
                result = WriteNfcEepromOffset((UInt32)i2c_index_goChannel + 2, ArrToPtr(channelByte) + 2, 1);
            }
            finally
            {
                pinned.Free();
            }

            return result;
        }


        /// <summary>
        /// Builds the whole tag image in memory and writes it from offset 0. With index 4 the
        /// layout is: byte 4 is the NDEF TLV tag 0x03, byte 5 the TLV length 17 + 153 + 3 = 173,
        /// bytes 6–8 the record header, 9–25 the MIME type, 26–178 the payload, 179 the terminator
        /// and 180 zero.
        /// </summary>
        public int WritePCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel)
        {
            byte[] pcBaseInfByte = new byte[255];
            // Payload buffer; zero bytes remain wherever a field is shorter than its slot.
            byte[] pcBaseInfTypeByte = Enumerable.Repeat((byte)0, 153).ToArray();

            int pcAccessoryProtocolLen = 0; //26->(64 37 30 0 0);  20210927->(104 202 36 1 0 0 0 0 0 0)
            // The length bytes below are single bytes, so fixedLen + variableLen + 3 must stay
            // below 256; here it is 173.
            int fixedLen = WELINK_MIME_STR.Length;
            int variableLen = pcBaseInfTypeByte.Length;

            string channel =  goChannel.ToString();
            // index is reset on every call, so repeated calls give the same layout. The flag byte
            // 0xD2 written below sets MB, ME and SR with TNF 2: a single short record typed by a
            // MIME string.
            index = 4;

            //NDEF Message Start
            //NDEF Header Start
            //Header
            pcBaseInfByte[index] = 0x03;
            //NDEF record Length
            pcBaseInfByte[index + 1] = (byte)(fixedLen + variableLen + pcAccessoryProtocolLen + 3);
            //NDEF Header Flags
            pcBaseInfByte[index + 2] = 0xD2;
            //NDEF Header Type Length
            pcBaseInfByte[index + 3] = (byte)fixedLen;
            //NDEF Header Payload Length
            pcBaseInfByte[index + 4] = (byte)(variableLen + pcAccessoryProtocolLen);
            //NDEF Header Type
            byte[] mimeTypeStr = System.Text.Encoding.ASCII.GetBytes(WELINK_MIME_STR);
            //NDEF Header End

            byte[] pcAccessoryProtocolStr = System.Text.Encoding.ASCII.GetBytes("N9F9B9D9");

            //NDEF Payload Start

            var pcUUIDByte = System.Text.Encoding.ASCII.GetBytes(pcUUID);
            // Fields are encoded as ASCII, so each character takes exactly one byte of its slot
            // and non-ASCII characters become '?'.
            var btMacByte = System.Text.Encoding.ASCII.GetBytes(btMac);
            var p2PMacByte = System.Text.Encoding.ASCII.GetBytes(p2PMac);

            var goSSIDByte = System.Text.Encoding.ASCII.GetBytes(goSSID);
            var goPWDByte = System.Text.Encoding.ASCII.GetBytes(goPWD);
            var channelByte = System.Text.Encoding.ASCII.GetBytes(channel);

            // type byte
            for (int i = 0; i < pcBaseInfTypeByte.Length; i++)
            {
                // Each foreach copies a field and moves i past it, so the checks after it see the
                // next free position. If a field is shorter than its slot, the outer loop keeps
                // stepping i until it reaches the separator offset. Example: a 36-character UUID
                // leaves i at 45 and the '|' is written in the same pass; a 30-character one
                // leaves i at 39 and the separator is placed six iterations later.
                if (i == i2c_ADDR_Head)
                {
                    foreach (var items in pcAccessoryProtocolStr)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }

                if (i == i2c_ADDR_pcUUID - 1)
                {
                    pcBaseInfTypeByte[i] = 0x7c;//|
                }

                if (i == i2c_ADDR_pcUUID)
                {
                    foreach (var items in pcUUIDByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        // A field longer than its slot spills into the next one. i then passes the
                        // separator offset, so that '|' is not written, and if i also passes the
                        // next field's start, that field is skipped. Writing beyond payload byte
                        // 152 throws IndexOutOfRangeException.
                        i++;
                    }
                }

                if (i == i2c_ADDR_btMac - 1)
                {
                    pcBaseInfTypeByte[i] = 0x7c;//|
                }
                if (i == i2c_ADDR_btMac)
                {
                    foreach (var items in btMacByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }

                if (i == i2c_ADDR_p2PMac - 1)
                {
                    pcBaseInfTypeByte[i] = 0x7c;//|
                }
                if (i == i2c_ADDR_p2PMac)
                {
                    foreach (var items in p2PMacByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }

                if (i == i2c_ADDR_goSsid - 1)
                {
                    pcBaseInfTypeByte[i] = 0x7c;//|
                }
                if (i == i2c_ADDR_goSsid)
                {
                    foreach (var items in goSSIDByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }
                if (i == i2c_ADDR_goPwd - 1)
                {
                    pcBaseInfTypeByte[i] = 0x7c;//|
                }
                if (i == i2c_ADDR_goPwd)
                {
                    foreach (var items in goPWDByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }

                if (i == i2c_ADDR_goChannel - 1)
                {
                    pcBaseInfTypeByte[i] = 0x7c;//|
                }
                // Channel digits start at payload byte 148, the positions WriteP2PChannel later
                // rewrites.
                if (i == i2c_ADDR_goChannel)
                {
                    foreach (var items in channelByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }

            }

            // The type bytes follow the three record header bytes at image bytes 9–25, and the
            // payload follows them at 26–178.
            for (int i = 0; i < fixedLen; i++)
            {
                pcBaseInfByte[index + 5 + i] = mimeTypeStr[i];
            }

            for (int i = 0; i < variableLen; i++)
            {
                pcBaseInfByte[index + 5 + fixedLen + i] = pcBaseInfTypeByte[i];
            }
            // Absolute offset of the channel digits, 4 + 5 + 17 + 148 = 174, kept so
            // WriteP2PChannel can patch them later.
            i2c_index_goChannel = index + 5 + fixedLen + i2c_ADDR_goChannel;
            // 0xFE is the NDEF Terminator TLV, closing the tag content at image byte 179.
            pcBaseInfByte[index + 5 + fixedLen + variableLen] = 254;//当前结束地址
            pcBaseInfByte[index + 5 + fixedLen + variableLen + 1] = 0;//下一个结束地址
            Helper.Log.D("WritePCBaseInf:{0}", BitConverter.ToString(pcBaseInfByte));
            GCHandle pinned = GCHandle.Alloc(pcBaseInfByte, GCHandleType.Pinned);
            try
            {
                // The full 255-byte image is written twice in a row, and only the second call's
                // result is returned.
                WriteNfcEepromOffset(0, ArrToPtr(pcBaseInfByte), 255);
                return WriteNfcEepromOffset(0, ArrToPtr(pcBaseInfByte), 255);
            }
            finally
            {
                pinned.Free();
            }
        }

        /// <summary>
        /// Returns the address of element 0 without pinning anything, so the caller must already
        /// hold a pinned GCHandle on the array, as both writers do.
        /// </summary>
        private IntPtr ArrToPtr(byte[] array)
        {
            return Marshal.UnsafeAddrOfPinnedArrayElement(array, 0);
        }

        #endregion method
    }
}
