namespace VelroRen.Util
{
    public class ShortcutUtil
    {
        /// <summary>
        /// Shortcut actions; the value is the typeId saved in ShortcutKey.config and sent to the
        /// phone (ShortcutKeyType1..8 and ShortcutKeyType14 of the settings window).
        /// </summary>
        public enum ShortcutKeyItem
        {
            MEDIA_KEYID = 1,
            CAST_ALLSCREEN_KEYID = 2,
            UP_KEYID = 3,
            CM_KEYID = 4,
            MG_KEYID = 5,
            SS_KEYID = 6,
            QS_KEYID = 7,
            NA_KEYID = 8,
            MP_KEYID = 14,
        }
    }
}
