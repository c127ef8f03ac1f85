/*
 * Builds an NDEF image of PC and Wi-Fi Direct details and writes it to the touch panel's NFC tag
 * through a SipoTpNfc_Reg object received from NFCTPHelper. WritePCBaseInf assembles a 255-byte
 * buffer that starts with four fixed bytes. It writes the buffer at offset 0 between
 * SipoTp_Suspend and SipoTp_Resume and records where the channel field sits. WriteP2PChannel later
 * rewrites the '|' separator and the three channel bytes at that spot. It restarts the
 * registration thread when that thread has stopped or the device is not open. Once they reach the
 * device, both methods return 1 whatever the device reports.
 */
using System;
using System.Linq;
using System.Text;
using SipoTpNfc_dll;

namespace Velvirex.ConnectCore.NFC
{
    public class NFCShenPu : INFCOperate
    {
        #region field

        /// <summary>
        /// Record type; its 17 ASCII bytes occupy image bytes 9–25 and put the payload start at 26.
        /// </summary>
        private const string WELINK_MIME_STR = "app/welinkservice";

        int i2c_ADDR_Head = 0;
        int i2c_ADDR_pcUUID = 9;
        int i2c_ADDR_btMac = 46;
        int i2c_ADDR_p2PMac = 64;
        int i2c_ADDR_goSsid = 82;
        int i2c_ADDR_goPwd = 115;
        /// <summary>
        /// With the channel field at 147, the password slot is 115–145 (31 bytes), the separator
        /// sits at 146 and the channel at 147–152.
        /// </summary>
        int i2c_ADDR_goChannel = 147;

        int index = 0;
        /// <summary>
        /// Set by WritePCBaseInf to 4 + 5 + 17 + 147 = 173; WriteP2PChannel writes from one byte
        /// before it, 172.
        /// </summary>
        int i2c_index_goChannel = 0;

        #endregion field

        /// <summary>
        /// Device handle received from NFCTPHelper, so both objects drive the same device.
        /// </summary>
        private SipoTpNfc_Reg SpTpNfc = null;

        private System.Threading.Thread thread_NfcReg;


        /// <summary>
        /// ref only affects this call: the fields store the values current at construction. A
        /// thread created later in this class does not replace NFCTPHelper's thread_NfcReg, and a
        /// thread that is null here stays null until this class starts its own.
        /// </summary>
        public NFCShenPu(ref SipoTpNfc_Reg SpTpNfc, ref System.Threading.Thread thread_NfcReg)
        {
            this.SpTpNfc = SpTpNfc;
            this.thread_NfcReg = thread_NfcReg;
        }

        #region method

        public int readPCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Patches the channel without rebuilding the record. It writes 4 bytes: '|', then up to
        /// three ASCII digits padded with zeros, starting at i2c_index_goChannel - 1, so the
        /// separator is rewritten along with the digits. Example: channel 36 gives 7C-33-36-00,
        /// written at 172–175.
        /// </summary>
        public int WriteP2PChannel(int channel)
        {
            int result = 0;
            byte[] channelByte = Enumerable.Repeat((byte)0, 4).ToArray();
            string channelStr = channel.ToString();
            byte[] p2pChannel = System.Text.Encoding.ASCII.GetBytes(channelStr);

            // A channel longer than three characters returns 0 before the device is touched.
            if (channelStr.Length > 3)
            {
                Helper.Log.D("Error channel:{0}", channelStr);
                return result;
            }
            channelByte[0] = 0x7c;//|
            for (int i = 0; i < channelStr.Length; i++)
            {
                channelByte[i + 1] = p2pChannel[i];
            }
            Helper.Log.D("WriteP2PChannel:{0}", BitConverter.ToString(channelByte));
            // The write happens with the panel suspended and resumes right after; if SpTpNfc is
            // null the sequence is skipped and result0 is null.
            SpTpNfc?.SipoTp_Suspend();
            var result0 = SpTpNfc?.SipoTpNfc_WrBuff(channelByte, i2c_index_goChannel - 1, 4);

            SpTpNfc?.SipoTp_Resume();
            Helper.Log.D("result{0}", result0);

            // A null stored thread makes the first test false, so only the isOpen check can
            // trigger a restart in that case.
            if (thread_NfcReg?.ThreadState == System.Threading.ThreadState.Stopped || SpTpNfc.isOpen() == false)
            {
                Helper.Log.D("thread WriteP2PChannel");
                thread_NfcReg = new System.Threading.Thread(Reg_Nfc);
                thread_NfcReg?.Start();
            }

            // 1 is returned whatever result0 holds; the device result is only logged.
            return 1;
        }

        /// <summary>
        /// Thread body: runs SipoTpNfc_Start, and the thread ends when that call returns, which is
        /// what the Stopped checks look for.
        /// </summary>
        public void Reg_Nfc()
        {
            SpTpNfc?.SipoTpNfc_Start();
        }
        /// <summary>
        /// Builds the image: bytes 0–3 hold the four values below, byte 4 is the NDEF TLV tag 0x03
        /// and byte 5 its length 173. Bytes 6–8 are the record header (flags 0xD2, type length 17,
        /// payload length 153), 9–25 the type, 26–178 the payload, 179 the 0xFE terminator and 180
        /// zero.
        /// </summary>
        public int WritePCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel)
        {
            byte[] pcBaseInfByte = new byte[255];
            byte[] pcBaseInfTypeByte = Enumerable.Repeat((byte)0, 153).ToArray();

            int pcAccessoryProtocolLen = 0; //26->(64 37 30 0 0);  20210927->(104 202 36 1 0 0 0 0 0 0)
            int fixedLen = WELINK_MIME_STR.Length;
            int variableLen = pcBaseInfTypeByte.Length;

            string channel = goChannel.ToString();

            // Reset on each call, so repeated calls do not shift the layout.
            index = 4;

            //NDEF Message Start
            //NDEF Header Start

            //link = 0x01, record = 0x40, tag control = 0x80, reserve = 0xE1
            pcBaseInfByte[0] = 0xE1;
            pcBaseInfByte[1] = 0x40;
            pcBaseInfByte[2] = 0x80;
            pcBaseInfByte[3] = 0x01;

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
            // ASCII encoding gives one byte per character, and non-ASCII characters become '?'.
            var btMacByte = System.Text.Encoding.ASCII.GetBytes(btMac);
            var p2PMacByte = System.Text.Encoding.ASCII.GetBytes(p2PMac);

            var goSSIDByte = System.Text.Encoding.ASCII.GetBytes(goSSID);
            var goPWDByte = System.Text.Encoding.ASCII.GetBytes(goPWD);
            var channelByte = System.Text.Encoding.ASCII.GetBytes(channel);

            // type byte
            for (int i = 0; i < pcBaseInfTypeByte.Length; i++)
            {
                // Each foreach moves i past its field, and a shorter field leaves the outer loop
                // stepping until the separator offset. Example: a 17-character Bluetooth MAC fills
                // 46–62, i ends at 63, and the '|' before the P2P MAC is written in the same pass.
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
                        // A field longer than its slot runs into the next one. The skipped-over
                        // separator is not written, a next field whose start i has passed is
                        // dropped, and writing beyond byte 152 throws IndexOutOfRangeException.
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
                // The digits start at 147; the byte before it is where WriteP2PChannel begins its
                // 4-byte patch.
                if (i == i2c_ADDR_goChannel)
                {
                    foreach (var items in channelByte)
                    {
                        pcBaseInfTypeByte[i] = items;
                        i++;
                    }
                }

            }

            //pc data
            for (int i = 0; i < fixedLen; i++)
            {
                pcBaseInfByte[index + 5 + i] = mimeTypeStr[i];
            }

            for (int i = 0; i < variableLen; i++)
            {
                pcBaseInfByte[index + 5 + fixedLen + i] = pcBaseInfTypeByte[i];
            }
            // 4 + 5 + 17 + 147 = 173.
            i2c_index_goChannel = index + 5 + fixedLen + i2c_ADDR_goChannel;
            // 0xFE is the NDEF Terminator TLV, ending the tag content at byte 179.
            pcBaseInfByte[index + 5 + fixedLen + variableLen] = 254;//当前结束地址
            pcBaseInfByte[index + 5 + fixedLen + variableLen + 1] = 0;//下一个结束地址
            Helper.Log.D("WritePCBaseInf:{0}", BitConverter.ToString(pcBaseInfByte));

            // The whole image is written at offset 0 while the panel is suspended.
            SpTpNfc?.SipoTp_Suspend();
            var result0 = SpTpNfc?.SipoTpNfc_WrBuff(pcBaseInfByte, 0, 255);
            SpTpNfc?.SipoTp_Resume();
            Helper.Log.D("result{0}", result0);

            return 1;
        }
        #endregion method
    }
}
