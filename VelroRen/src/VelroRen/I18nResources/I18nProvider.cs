/*
 * Exposes WPF ComponentResourceKey values, each pairing the I18nResource type with a string id, so
 * markup and code can look up localized text through one shared set of keys instead of repeating
 * raw strings. The keys are created once in the static initializer and never change. A resource
 * dictionary entry resolves only when its key uses the same type and the same id.
 */
namespace VelroRen.I18nResources
{
    public static class I18nProvider
    {
        /// <summary>
        /// Two ComponentResourceKey instances are equal when their type and id match, so a key
        /// built elsewhere with these same values finds the same resource.
        /// </summary>
        public static readonly System.Windows.ComponentResourceKey ScreenLockedHint = new System.Windows.ComponentResourceKey(typeof(I18nResource), "ScreenLockedHint");

        public static readonly System.Windows.ComponentResourceKey ScreenSecurityHintDesc = new System.Windows.ComponentResourceKey(typeof(I18nResource), "ScreenSecurityHintDesc");

        public static readonly System.Windows.ComponentResourceKey ScreenSecurityHintTitle = new System.Windows.ComponentResourceKey(typeof(I18nResource), "ScreenSecurityHintTitle");

        public static readonly System.Windows.ComponentResourceKey Cancel = new System.Windows.ComponentResourceKey(typeof(I18nResource), "Cancel");
        public static readonly System.Windows.ComponentResourceKey FileProgressText = new System.Windows.ComponentResourceKey(typeof(I18nResource), "FileProgressText");
        public static readonly System.Windows.ComponentResourceKey CopiedToClipboard = new System.Windows.ComponentResourceKey(typeof(I18nResource), "CopiedToClipboard");

        public static readonly System.Windows.ComponentResourceKey CopySuccessText = new System.Windows.ComponentResourceKey(typeof(I18nResource), "CopySuccessText");
        public static readonly System.Windows.ComponentResourceKey AirCopy = new System.Windows.ComponentResourceKey(typeof(I18nResource), "AirCopy");

        public static readonly System.Windows.ComponentResourceKey Airtransfer = new System.Windows.ComponentResourceKey(typeof(I18nResource), "Airtransfer");

        public static readonly System.Windows.ComponentResourceKey TransferMessage1 =new System.Windows.ComponentResourceKey(typeof(I18nResource), "TransferMessage1");
        public static readonly System.Windows.ComponentResourceKey TransferMessage2 = new System.Windows.ComponentResourceKey(typeof(I18nResource), "TransferMessage2");
        public static readonly System.Windows.ComponentResourceKey CopyMessage = new System.Windows.ComponentResourceKey(typeof(I18nResource), "CopyMessage"); 
        /// <summary>
        /// The id here, txt_transfer, differs from the field name, so any dictionary entry must be
        /// keyed by the id string.
        /// </summary>
        public static readonly System.Windows.ComponentResourceKey TxtTransfer = new System.Windows.ComponentResourceKey(typeof(I18nResource), "txt_transfer");
        public static readonly System.Windows.ComponentResourceKey FileProgressText2 = new System.Windows.ComponentResourceKey(typeof(I18nResource), "FileProgressText2");
    }
}
