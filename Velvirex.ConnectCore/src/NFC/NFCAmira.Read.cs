using Velvirex.Helper;

namespace Velvirex.ConnectCore.NFC {
    public partial class NFCAmira {
        /// <summary>
        /// The Amira control offers no read of the tag's EEPROM, so nothing is read: returns 0 (the
        /// failure value of this interface's methods), as NFCHanTianXing does.
        /// </summary>
        public int readPCBaseInf(string pcUUID, string btMac, string p2PMac, string goSSID, string goPWD, int goChannel) {
            Log.D("NFCAmira readPCBaseInf not supported by the reader");
            return 0;
        }
    }
}
