using System;
using System.Windows;
using ObreRen.Utils;
using VelroRen.I18nResources;

namespace VelroRen.Utils
{
    /// <summary>
    /// The strings of the cast window, looked up by name in StringResource.xaml. Only English
    /// strings are supplied, so every system language gets them.
    /// </summary>
    public class LanguageManager
    {
        private ResourceDictionary strings;

        public void InitSystemLanguage(string languageCode)
        {
            strings = new ResourceDictionary
            {
                Source = new Uri("/OneLeap_Cast;component/src/VelroRen/I18nResources/StringResource.xaml", UriKind.Relative)
            };
            Log.D("LanguageManager InitSystemLanguage {0}", languageCode);
        }

        /// <summary>
        /// The string of that name; the name itself when it has none.
        /// </summary>
        public string GetLangString(string key)
        {
            object value = strings?[new ComponentResourceKey(typeof(I18nResource), key)];
            return value as string ?? key;
        }
    }
}
