/*
 * Collects fixed values for Bluetooth LE advertising and GATT serving: 16-bit identifiers,
 * advertising-data type bytes, device-type bytes, a 5G-support flag, and the parameter sets used
 * when creating local characteristics. Every member is static, so callers read the values without
 * creating an instance.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Velvirex.Dictionary.Constant
{
    public class BLEConstant
    {
        /// <summary>
        /// Values 0 and 1 let a flag byte be cast straight to this enum; any other byte casts to an
        /// unnamed value.
        /// </summary>
        public enum MELDARIA_BLE_FLAG_5G_SUPPORTED
        {
            /// <summary>
            /// 不支持5G
            /// </summary>
            NOT_SUPPORTED = 0,
            /// <summary>
            /// 支持5G
            /// </summary>
            SUPPORTED = 1
        }

        public static readonly ushort COMPANY_ID_CALRILIX = 0x942;
        public static readonly ushort SERVICE_UUID_CALRILIX = 0xFD35;
        /// <summary>
        /// The same value as SERVICE_UUID_CALRILIX with the low byte first, the order in which BLE
        /// sends 16-bit UUIDs.
        /// </summary>
        public static readonly byte[] SERVICE_UUID_CALRILIX_BYTES = { 0x35, 0xFD };

        public static readonly ushort COMPANY_ID_APPLE = 0x004C;

        public static readonly byte MELDARIA_AD_TYPE_00 = 0X00;
        public static readonly byte MELDARIA_AD_TYPE_07 = 0X07;
        public static readonly byte MELDARIA_AD_TYPE_10 = 0X10;
        public static readonly byte MELDARIA_AD_TYPE_11 = 0X11;

        /// <summary>
        /// MELDARIA_DEVICE_TYPE_PHONE and MELDARIA_DEVICE_TYPE_PHONE2 hold the same byte, so a
        /// check against either matches the same devices; PHONE1 to PHONE4 together cover 0x0A,
        /// 0x0D, 0x0E and 0x0F.
        /// </summary>
        public static readonly byte MELDARIA_DEVICE_TYPE_PHONE = 0X0D;
        public static readonly byte MELDARIA_DEVICE_TYPE_PHONE1 = 0X0A;
        public static readonly byte MELDARIA_DEVICE_TYPE_PHONE2 = 0X0D;
        public static readonly byte MELDARIA_DEVICE_TYPE_PHONE3 = 0X0E;
        public static readonly byte MELDARIA_DEVICE_TYPE_PHONE4 = 0X0F;
        public static readonly byte MELDARIA_DEVICE_TYPE_TWS = 0X02;

        public static readonly byte MELDARIA_BLE_FLAG = 0X01;

        /// <summary>
        /// These are standard Bluetooth advertising-data type codes; for example, 0xFF marks
        /// manufacturer-specific data and 0x16 marks service data with a 16-bit UUID.
        /// </summary>
        public static readonly byte BLE_AD_TYPE_03 = 0x03;//AD type
        public static readonly byte BLE_AD_TYPE_09 = 0x09;//AD type
        public static readonly byte BLE_AD_TYPE_16 = 0x16;//AD type
        public static readonly byte BLE_AD_TYPE_FF = 0xFF;//AD type


        /// <summary>
        /// These are short 16-bit forms, and the WinRT GATT APIs take a Guid, so they must be
        /// expanded before use.
        /// </summary>
        public static readonly ushort MELDARIA_CHAR_UUID_0002 = 0x0002;
        public static readonly ushort MELDARIA_CHAR_UUID_0003 = 0x0003;


        /// <summary>
        /// static readonly fixes only the reference. The object's properties stay writable, and
        /// this one instance is shared by every caller, so a change to it affects each
        /// characteristic created from it afterwards. Plain write protection means writes need
        /// neither encryption nor authentication.
        /// </summary>
        public static readonly GattLocalCharacteristicParameters MELDARIA_CHAR_DESCRIPTION_0002 = new()
        {
            CharacteristicProperties = GattCharacteristicProperties.Read | GattCharacteristicProperties.Write | GattCharacteristicProperties.WriteWithoutResponse | GattCharacteristicProperties.Notify,
            WriteProtectionLevel = GattProtectionLevel.Plain,
            UserDescription = "meldaria_char_desc_0002",
        };

        public static readonly GattLocalCharacteristicParameters MELDARIA_CHAR_DESCRIPTION_0003 = new()
        {
            CharacteristicProperties = GattCharacteristicProperties.Read | GattCharacteristicProperties.Write | GattCharacteristicProperties.WriteWithoutResponse | GattCharacteristicProperties.Notify,
            WriteProtectionLevel = GattProtectionLevel.Plain,
            UserDescription = "meldaria_char_desc_0003",
        };

        /// <summary>
        /// This set has the same properties as the 0002 and 0003 sets and differs only in
        /// UserDescription.
        /// </summary>
        public static readonly GattLocalCharacteristicParameters MELDARIA_CHAR_DESCRIPTION_TMP = new()
        {
            CharacteristicProperties = GattCharacteristicProperties.Read | GattCharacteristicProperties.Write | GattCharacteristicProperties.WriteWithoutResponse | GattCharacteristicProperties.Notify,
            WriteProtectionLevel = GattProtectionLevel.Plain,
            UserDescription = "meldaria_char_desc_temp",
        };
    }
}
