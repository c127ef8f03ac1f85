/*
 * Builds NFC tag images in memory and logs them as hex. WritePCBaseInf lays out a 255-byte buffer
 * holding an NDEF message TLV with one short MIME record of type app/welinkservice. The record's
 * 153-byte payload places a fixed head string and six ASCII fields at fixed offsets, each field
 * preceded by a 0x7C separator, and the method records where the channel field landed in the
 * buffer. WriteP2PChannel builds a 4-byte separator-plus-channel block on its own. Both methods
 * log their buffer and return 1 on success.
 */
using Amira_NFC_Ctrl;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Velvirex.Helper;

namespace Velvirex.ConnectCore.NFC {
    public partial class NFCAmira : INFCOperate {
        /// <summary>
        /// MIME type written into the record; its 17 ASCII characters give the type length byte
        /// stored at outbuf[7].
        /// </summary>
        private const string WELINK_MIME_STR = "app/welinkservice";
        /// <summary>
        /// Payload offsets, counted from 0 within the 153-byte payload, where each field starts;
        /// the byte just before each start gets the 0x7C separator. Slot sizes follow from the
        /// gaps: pcUUID 9..44 (36 bytes), btMac 46..62 (17), p2PMac 64..80 (17), goSsid 82..113
        /// (32), goPwd 115..145 (31), goChannel 147..152 (6).
        /// </summary>
        private int i2c_ADDR_pcUUID = 0x09;
        private int i2c_ADDR_btMac = 0x2E;
        private int i2c_ADDR_p2PMac = 0x40;
        private int i2c_ADDR_goSsid = 0x52;
        private int i2c_ADDR_goPwd = 0x73;
        private int i2c_ADDR_goChannel = 0x93;

        /// <summary>
        /// The head string starts the payload at offset 0 and fills 0..7, so the pcUUID separator
        /// lands at 8.
        /// </summary>
        private int i2c_ADDR_Head = 0x00;
        /// <summary>
        /// Start of the NDEF message TLV in outbuf; WritePCBaseInf sets it to 4 on every call, just
        /// after the 4 header bytes.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Absolute outbuf index of the first channel byte, set by WritePCBaseInf: 4 + 5 + 17 + 147
        /// = 173.
        /// </summary>
        private int i2c_index_goChannel = 0;

        /// <summary>
        /// 本机NFC操作类
        /// </summary>
        private NFC_Ctrl nfcOperate;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="nfcOperate"></param>
        public NFCAmira(ref NFC_Ctrl nfcOperate) {
            // The ref only affects the call itself; the field keeps the object reference the
            // caller's variable held at that moment.
            this.nfcOperate = nfcOperate;
        }


        /// <summary>
        /// Builds 0x7C followed by up to three ASCII characters of the channel, zero-padded to 4
        /// bytes; e.g. 149 gives 7C-31-34-39 and 6 gives 7C-36-00-00. A value whose text exceeds 3
        /// characters, such as 1000 or -100, is logged and 0 is returned.
        /// </summary>
        public int WriteP2PChannel(int channel) {
            int result = 0;
            byte[] indexBuf = Enumerable.Repeat((byte)0x00, 4).ToArray();
            string strChannel = channel.ToString();
            byte[] buf = Encoding.ASCII.GetBytes(strChannel);
            if (strChannel.Length > 3) {
                Log.D($"Error channel:{strChannel}");
                return result;
            }
            indexBuf[0] = (byte)0x7C;
            for (int i = 0; i < strChannel.Length; i++) {
                indexBuf[i + 1] = buf[i];
            }

            Log.D("WriteP2PChannel:{0}", BitConverter.ToString(indexBuf));
            return 1;
        }

        public void Reg_Nfc() {
        }

        public int WritePCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel) {
            // Only bytes 0..180 are filled below; the remaining bytes of the 255 stay zero.
            byte[] outbuf = new byte[255];
            byte[] payload = Enumerable.Repeat((byte)0x00, 153).ToArray();
            int typelength = WELINK_MIME_STR.Length;
            int payloadlength = payload.Length;
            string strChannel = goChannel.ToString();

            // Layout traced with the 17-byte type and 153-byte payload: 0..3 header bytes, 4 =
            // 0x03 NDEF message TLV, 5 = TLV length 173 (3 record header bytes + 17 + 153), 6 =
            // 0xd2 record header (MB, ME and SR set, TNF 2 = MIME media type), 7 = type length, 8
            // = payload length, 9..25 type, 26..178 payload, 179 = 0xFE terminator TLV.
            index = 4;
            outbuf[0] = (byte)0xe1;
            outbuf[1] = (byte)0x40;
            outbuf[2] = (byte)0x80;
            outbuf[3] = (byte)0x01;
            outbuf[index] = (byte)0x03;
            outbuf[index + 1] = (byte)(typelength + payloadlength + 3);
            outbuf[index + 2] = (byte)(0xd2);
            outbuf[index + 3] = (byte)(typelength);
            outbuf[index + 4] = (byte)payloadlength;

            // Encoding.ASCII turns any non-ASCII character into '?', so an SSID or password
            // containing such characters is stored altered, one byte per character.
            byte[] type = Encoding.ASCII.GetBytes(WELINK_MIME_STR);
            byte[] strHead = Encoding.ASCII.GetBytes("N9F9B9D9");
            byte[] strPCUUID = Encoding.ASCII.GetBytes(pcUUID);
            byte[] strBtMac = Encoding.ASCII.GetBytes(btMac);
            byte[] strP2PMac = Encoding.ASCII.GetBytes(p2PMac);
            byte[] strGoSSID = Encoding.ASCII.GetBytes(goSSID);
            byte[] strGoPWD = Encoding.ASCII.GetBytes(goPWD);
            byte[] strGoChannel = Encoding.ASCII.GetBytes(strChannel);
            // Walks the payload once: when i reaches a field start, the inner loop copies the
            // field and advances i past it, and the outer i++ then adds one more. With a
            // 36-character pcUUID the copy leaves i at 45, the btMac separator check fires at 45,
            // and the outer increment brings i to 46 for btMac. A shorter value leaves zeros up to
            // its separator, while a longer one runs into the next slot.
            for (int i = 0; i < payload.Length; i++) {
                if (i == i2c_ADDR_Head) {
                    foreach (var item in strHead) {
                        payload[i] = item;
                        i++;
                    }
                }

                if (i == (i2c_ADDR_pcUUID - 1)) {
                    payload[i] = 0x7C;
                }

                if (i == i2c_ADDR_pcUUID) {
                    foreach (var item in strPCUUID) {
                        payload[i] = item;
                        i++;
                    }
                }

                if (i == (i2c_ADDR_btMac - 1)) {
                    payload[i] = 0x7C;
                }

                if (i == i2c_ADDR_btMac) {
                    foreach (var item in strBtMac) {
                        payload[i] = item;
                        i++;
                    }
                }

                if (i == (i2c_ADDR_p2PMac - 1)) {
                    payload[i] = 0x7C;
                }

                if (i == i2c_ADDR_p2PMac) {
                    foreach (var item in strP2PMac) {
                        payload[i] = item;
                        i++;
                    }
                }

                if (i == (i2c_ADDR_goSsid - 1)) {
                    payload[i] = 0x7C;
                }

                if (i == i2c_ADDR_goSsid) {
                    foreach (var item in strGoSSID) {
                        payload[i] = item;
                        i++;
                    }
                }

                if (i == (i2c_ADDR_goPwd - 1)) {
                    payload[i] = 0x7C;
                }

                if (i == i2c_ADDR_goPwd) {
                    foreach (var item in strGoPWD) {
                        payload[i] = item;
                        i++;
                    }
                }

                if (i == (i2c_ADDR_goChannel - 1)) {
                    payload[i] = 0x7C;
                }

                // The channel slot ends the payload at 147..152; channel text longer than 6
                // characters, e.g. -100000, writes past index 152 and throws
                // IndexOutOfRangeException.
                if (i == i2c_ADDR_goChannel) {
                    foreach (var item in strGoChannel) {
                        payload[i] = item;
                        i++;
                    }
                }
            }

            for (int i = 0; i < typelength; i++) {
                outbuf[index + 5 + i] = type[i];
            }
            for (int i = 0; i < payloadlength; i++) {
                outbuf[index + 5 + typelength + i] = payload[i];
            }

            i2c_index_goChannel = index + 5 + typelength + i2c_ADDR_goChannel;
            outbuf[index + 5 + typelength + payloadlength] = (byte)0xFE;
            outbuf[index + 5 + typelength + payloadlength + 1] = (byte)0x00;
            Log.D("WritePCBaseInf:{0}", BitConverter.ToString(outbuf));
            return 1;
        }
    }
}
