/*
 * Defines the earbud-and-case status vocabulary: bit masks for testing fields packed into status
 * bytes, and enums for each separate state. The mask enums hold single-bit values to AND against a
 * byte. The state enums use -1 as NONE, a value no single-bit test produces.
 */
namespace Velvirex.Dictionary.Constant
{
    public class TwsConstant
    {
        /// <summary>
        /// These share their first three bits with BOX_EARBUDS_STATE_MASK; for example, a byte of
        /// 0x05 has BOX_STATE and LEFT_EAR_STATE set and LEFT_BOX_STATE clear.
        /// </summary>
        public enum BATTERY_INFO_MASK
        {
            BOX_STATE = 0X01,
            LEFT_BOX_STATE = 0X02,
            LEFT_EAR_STATE = 0X04,
        }

        /// <summary>
        /// -1 matches the NONE value used by the state enums.
        /// </summary>
        public static readonly int BATTERY_DEFAULT = -1;

        public enum BLE_AUDIO_SUPPORT
        {
            SUPPORT = 0X01,
            NOT_SUPPORT = 0X00
        }

        /// <summary>
        /// Adds the right-side bits 0x08 and 0x10 to the battery mask bits, so all five states fit
        /// in the low five bits, and 0x1F means every one is set.
        /// </summary>
        public enum BOX_EARBUDS_STATE_MASK
        {
            BOX_STATE = 0X01,
            LEFT_BOX_STATE = 0X02,
            LEFT_EAR_STATE = 0X04,
            RIGHT_BOX_STATE = 0X08,
            RIGHT_EAR_STATE = 0X10,
        }

        public enum BROADCAST_PAIRING_STATE_MASK
        {
            POP_WINDOW_STATE = 0X01,
            PAIR_STATE = 0X02,
            CONNECTION_STATE = 0X04,
        }

        public enum BOX_STATE
        {
            NONE = -1,
            OPEN = 0x1,
            CLOSE = 0x0,
        }

        public enum COLOR
        {
            NONE = -1,
            WHITE = 0X01,
            BLACK = 0X02,
            RED = 0X03,
            YELLOW = 0X04,
            BLUE = 0X05,
            GREEN = 0X06,
            ORANGE = 0X07,
            CYAN = 0X08,
            PURPLE = 0X09,
            GRAY = 0X0A,
            PINK = 0X0B,
            BROWN = 0X0C,
        }

        public enum CONNECTION_STATE
        {
            NONE = -1,
            CONNECT = 0X01,
            NOT_CONNECT = 0X00
        }

        public enum EARBUD_BOX_STATE
        {
            NONE = -1,
            IN_BOX = 1,
            OUT_BOX = 0
        }

        public enum EARBUD_EAR_STATE
        {
            NONE = -1,
            IN_EAR = 1,
            OUT_EAR = 0,
        }

        public enum ENCRYPT_FLAG
        {
            NO_ENCRPYT = 0X00,
            CRC_1 = 0X01,
            MD5 = 0X19,
            SHA_1 = 0X1A,
        }

        /// <summary>
        /// This is a sixteen-bit mask: the seven named features take bits 0x0001 to 0x0040, and
        /// RESERVE (0xFF80) covers every bit above them, so RESERVE | 0x007F is 0xFFFF.
        /// </summary>
        public enum FEATURE_MASK
        {
            /// <summary>
            /// 广播配对状态
            /// </summary>
            BROADCAST_PAIRING_STATE = 0x0001,
            /// <summary>
            /// 耳机+仓状态
            /// </summary>
            BOX_EARBUDS_STATUS = 0x0002,
            /// <summary>
            /// 电量状态
            /// </summary>
            BATTERY_INFO = 0X04,
            /// <summary>
            /// 颜色ID
            /// </summary>
            COLOR_ID = 0X08,
            /// <summary>
            /// 支持BLE AUDIO
            /// </summary>
            BLE_AUDIO_SUPPORT = 0X10,
            /// <summary>
            /// 对方耳机BT MAC地址
            /// </summary>
            OTHER_EARBUD_BT_MAC_ADDRESS = 0X20,
            /// <summary>
            /// 固件版本
            /// </summary>
            FIRMWARE_VERSION = 0X40,
            /// <summary>
            /// 保留
            /// </summary>
            RESERVE = 0XFF80,

        }

        /// <summary>
        /// This is the reverse of the other state enums: 0x01 means NO_PAIRED and 0x00 means
        /// PAIRED, so a set bit must not be read as paired.
        /// </summary>
        public enum PAIR_STATE
        {
            NONE = -1,
            NO_PAIRED = 0X01,
            PAIRED = 0X00
        }

        public enum POP_WINDOW_STATE
        {
            NONE = -1,
            SHOW = 0X01,
            DISMISS = 0X00
        }
    }
}
