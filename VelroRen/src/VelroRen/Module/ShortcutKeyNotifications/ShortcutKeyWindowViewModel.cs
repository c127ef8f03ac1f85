/*
 * Backs a shortcut-key settings window. Nine string properties, one per shortcut type id (1 to 8
 * and 14), read and write the key text kept in the shared ShortcutKeyLists singleton, and each is
 * paired with a visibility property for a clash icon. A setter first runs IsLegallyKeyString,
 * which accepts only modifier-plus-key combinations or an empty string, and which also clears the
 * key from the type that already holds it. The setter then updates the list entry and persists it
 * through WriteConfigFile, whose result decides the clash icon. ReviseDefault and
 * ReviseClashDefault map a numeric type id onto these members, and BackDefaultSetting uses them to
 * re-apply every entry's key after CreateDefault on a background task.
 * TrimmedTextBlockVisibilityConverter separately shows or hides an element based on a TextBlock's
 * exact text.
 */
using CommonLib;
using CommonLib.Model;
using CommonLib.NativeCommond;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using SharpVectors.Converters;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static CommonLib.CEFBrowserExporter;


namespace VelroRen.Module.ShortcutKeyNotifications
{
    /// <summary>
    /// The view model keeps no copy of the keys. Every ShortcutKeyTypeN accessor looks up its entry
    /// in ShortcutKeyLists.Instance on each call, so a change made elsewhere to that list appears
    /// the next time a binding reads the property.
    /// </summary>
    public class ShortcutKeyWindowViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts Collapsed. The constructor sets it to Visible, without notification, when the
        /// stored key is reported as a clash. Later setters use Hidden rather than Collapsed, which
        /// keeps the icon's layout space.
        /// </summary>
        private Visibility clashSVGVisibility1 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility1
        {
            get { return clashSVGVisibility1; }
            set
            {
                clashSVGVisibility1 = value;
                RaisePropertyChanged(() => ClashSVGVisibility1);
            }
        }

        public string ShortcutKeyType1
        {
            get
            {
                // The list's element type is a class, since the setter assigns a field through the
                // Find result. If no entry has typeId 1, Find returns null and this getter throws
                // NullReferenceException.
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 1).shortcutKey;
            }
            set
            {
                // Validation runs before anything is stored. For a legal key, the first entry that
                // already holds the same key is cleared (set to an empty string and persisted)
                // before type 1 takes it.
                if (IsLegallyKeyString(value))
                {
                    // The in-memory entry changes before the write is attempted, so it keeps the
                    // new key even when WriteConfigFile returns false.
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 1).shortcutKey = value;
                    // The id is passed as text and must match the typeId used in Find. True hides
                    // the clash icon; false makes it visible.
                    if (ShortcutKeyLists.Instance.WriteConfigFile("1", value))
                    {
                        ClashSVGVisibility1 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility1 = Visibility.Visible;
                    }
                }
                // Raised whether or not the key was accepted, so a binding re-reads the getter and
                // gets the stored key. A rejected string leaves the entry unchanged.
                RaisePropertyChanged(() => ShortcutKeyType1);
            }
        }
        private Visibility clashSVGVisibility2 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility2
        {
            get { return clashSVGVisibility2; }
            set
            {
                clashSVGVisibility2 = value;
                RaisePropertyChanged(() => ClashSVGVisibility2);
            }
        }

        public string ShortcutKeyType2
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 2).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 2).shortcutKey = value;
                    // Same steps as type 1. The literal "2" here and the 2 in both Find calls must
                    // stay in step, or the file and the in-memory list will hold different keys
                    // for this type.
                    if (ShortcutKeyLists.Instance.WriteConfigFile("2", value))
                    {
                        ClashSVGVisibility2 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility2 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType2);
            }
        }

        private Visibility clashSVGVisibility3 = Visibility.Collapsed;

        public Visibility ClashSVGVisibility3
        {
            get { return clashSVGVisibility3; }
            set
            {
                clashSVGVisibility3 = value;
                RaisePropertyChanged(() => ClashSVGVisibility3);
            }
        }

        public string ShortcutKeyType3
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 3).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 3).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("3", value))
                    {
                        ClashSVGVisibility3 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility3 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType3);
            }
        }

        private Visibility clashSVGVisibility4 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility4
        {
            get { return clashSVGVisibility4; }
            set
            {
                clashSVGVisibility4 = value;
                RaisePropertyChanged(() => ClashSVGVisibility4);
            }
        }

        public string ShortcutKeyType4
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 4).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 4).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("4", value))
                    {
                        ClashSVGVisibility4 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility4 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType4);
            }
        }

        private Visibility clashSVGVisibility5 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility5
        {
            get { return clashSVGVisibility5; }
            set
            {
                clashSVGVisibility5 = value;
                RaisePropertyChanged(() => ClashSVGVisibility5);
            }
        }

        public string ShortcutKeyType5
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 5).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 5).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("5", value))
                    {
                        ClashSVGVisibility5 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility5 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType5);
            }
        }

        private Visibility clashSVGVisibility6 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility6
        {
            get { return clashSVGVisibility6; }
            set
            {
                clashSVGVisibility6 = value;
                RaisePropertyChanged(() => ClashSVGVisibility6);
            }
        }

        public string ShortcutKeyType6
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 6).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 6).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("6", value))
                    {
                        ClashSVGVisibility6 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility6 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType6);
            }
        }

        private Visibility clashSVGVisibility7 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility7
        {
            get { return clashSVGVisibility7; }
            set
            {
                clashSVGVisibility7 = value;
                RaisePropertyChanged(() => ClashSVGVisibility7);
            }
        }

        public string ShortcutKeyType7
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 7).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 7).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("7", value))
                    {
                        ClashSVGVisibility7 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility7 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType7);
            }
        }

        private Visibility clashSVGVisibility8 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility8
        {
            get { return clashSVGVisibility8; }
            set
            {
                clashSVGVisibility8 = value;
                RaisePropertyChanged(() => ClashSVGVisibility8);
            }
        }

        public string ShortcutKeyType8
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 8).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 8).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("8", value))
                    {
                        ClashSVGVisibility8 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility8 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType8);
            }
        }

        /// <summary>
        /// Ids jump from 8 to 14. ReviseDefault and ReviseClashDefault ignore any id they do not
        /// list, so a list entry with an id from 9 to 13 is neither shown nor updated by this
        /// class.
        /// </summary>
        private Visibility clashSVGVisibility14 = Visibility.Collapsed;
        public Visibility ClashSVGVisibility14
        {
            get { return clashSVGVisibility14; }
            set
            {
                clashSVGVisibility14 = value;
                RaisePropertyChanged(() => ClashSVGVisibility14);
            }
        }

        public string ShortcutKeyType14
        {
            get
            {
                return ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 14).shortcutKey;
            }
            set
            {
                if (IsLegallyKeyString(value))
                {
                    ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.typeId == 14).shortcutKey = value;
                    if (ShortcutKeyLists.Instance.WriteConfigFile("14", value))
                    {
                        ClashSVGVisibility14 = Visibility.Hidden;
                    }
                    else
                    {
                        ClashSVGVisibility14 = Visibility.Visible;
                    }
                }
                RaisePropertyChanged(() => ShortcutKeyType14);
            }
        }

        /// <summary>
        /// Fetched from the language manager on every get and never raised as changed, so a binding
        /// keeps the text from the language that was active when it last read the property.
        /// </summary>
        public string TipText
        {
            get { return App.CurrentApp.LanguageManager.GetLangString("ShortcutsText21"); }
        }

        public ShortcutKeyWindowViewModel()
        {
            RegisterEvents();
            foreach (var item in ShortcutKeyLists.Instance.GetShortcutKeyLists())
            {
                if (ShortcutKeyLists.Instance.isClashKey(item.shortcutKey))
                {
                    // ReviseClashDefault writes backing fields directly and raises no change
                    // notification. That is enough here because no binding can have read these
                    // properties before construction ends.
                    ReviseClashDefault(item.typeId, Visibility.Visible);
                }
            }
        }

        /// <summary>
        /// Resolves an instance from the service locator on each read. Whether that instance is
        /// this object depends on how the type is registered, which this property does not check.
        /// </summary>
        public ShortcutKeyWindowViewModel shortcutKeyVM
        {
            get { return ServiceLocator.Current.GetInstance<ShortcutKeyWindowViewModel>(); }
        }
        /// <summary>
        /// Runs only when the garbage collector finalizes the object, at no fixed time. It just
        /// calls UnRegisterEvents, which has an empty body, as does RegisterEvents.
        /// </summary>
        ~ShortcutKeyWindowViewModel()
        {
            UnRegisterEvents();
        }

        private void RegisterEvents()
        {

        }

        private void UnRegisterEvents()
        {

        }

        /// <summary>
        /// Accepts a '+'-joined string of at least two parts that leaves exactly one part after one
        /// is discounted for each of Ctrl, Shift and Alt present, or else the empty string.
        /// "Ctrl+Shift+A" has 3 parts, minus 2, leaving 1, so it is legal. "Ctrl+Shift" leaves 0
        /// and is rejected. "ctrl+A" fails because matching is case-sensitive, so no modifier is
        /// found and 2 parts remain. Each modifier is subtracted at most once.
        /// </summary>
        public bool IsLegallyKeyString(string strKey)
        {
            // A null strKey throws here, outside the try block, so callers must pass a string.
            string[] keyParts = strKey.Split(new char[] { '+' });
            bool isLegally = false;
            int count = keyParts.Length;
            // A single part, such as "A" or the one empty part that "" splits into, skips the
            // modifier checks and stays illegal at this point.
            if (count > 1)
            {
                if (Array.IndexOf(keyParts, "Ctrl") >= 0)
                {
                    count--;
                }
                if (Array.IndexOf(keyParts, "Shift") >= 0)
                {
                    count--;
                }
                if (Array.IndexOf(keyParts, "Alt") >= 0)
                {
                    count--;
                }
                if (count == 1)
                {
                    isLegally = true;
                }
            }
            // Only a legal non-empty key reaches this step, because "" is accepted only further
            // down. This stops the nested clearing call from recursing: that call validates ""
            // through its own setter and skips this block.
            if (isLegally)
            {
                try
                {
                    int typeId;
                    // Find returns the first entry whose key equals strKey. When none matches, it
                    // returns null and reading typeId throws. An entry with a null key also throws
                    // inside the predicate. In both cases, the empty catch treats the result as
                    // "nothing to clear".
                    int.TryParse(ShortcutKeyLists.Instance.GetShortcutKeyLists().Find(m => m.shortcutKey.Equals(strKey)).typeId.ToString(), out typeId);
                    // Clears the current owner through its property setter, so its empty key is
                    // persisted and its clash icon updated before the caller stores the key. When
                    // the owner is the caller's own type, the caller then writes the key straight
                    // back.
                    ReviseDefault(typeId, "");
                }
                catch (Exception)
                {

                }
            }

            // The empty string is accepted so a shortcut can be removed. The clearing call above
            // depends on this to pass its own setter's validation.
            if (strKey.Equals(""))
            {
                isLegally = true;
            }
            return isLegally;
        }

        /// <summary>
        /// An unparsable typeId leaves type at 0, which ReviseDefault ignores. A parsable one goes
        /// through the matching setter, so it is validated and persisted like user input.
        /// </summary>
        public void SaveConfigure(string typeId, string newShortcutKey)
        {
            int type;
            int.TryParse(typeId, out type);
            ReviseDefault(type, newShortcutKey);
        }

        public void BackDefaultSetting()
        {
            // The work runs on a thread-pool task and the method returns at once, so callers
            // cannot await it. The setters' property-changed events are raised from that task's
            // thread.
            Task.Factory.StartNew(() =>
            {
                ShortcutKeyLists.Instance.CreateDefault();
                foreach (var item in ShortcutKeyLists.Instance.GetShortcutKeyLists())
                {
                    // Each key is already in the list, so validation usually finds the same entry
                    // as its owner. It clears that entry to "" and persists it, then stores and
                    // persists the key again. For type 1 with a legal key K, this gives
                    // WriteConfigFile("1", "") and then WriteConfigFile("1", K). An illegal key is
                    // not written at all.
                    ReviseDefault(item.typeId, item.shortcutKey);
                }
            });
        }

        /// <summary>
        /// Sets only the backing field for the given id and raises no PropertyChanged. Ids that are
        /// not listed fall to default and change nothing.
        /// </summary>
        public void ReviseClashDefault(int type, Visibility value)
        {
            switch (type)
            {
                case 1:
                    clashSVGVisibility1 = value;
                    break;
                case 2:
                    clashSVGVisibility2 = value;
                    break;
                case 3:
                    clashSVGVisibility3 = value;
                    break;
                case 4:
                    clashSVGVisibility4 = value;
                    break;
                case 5:
                    clashSVGVisibility5 = value;
                    break;
                case 6:
                    clashSVGVisibility6 = value;
                    break;
                case 7:
                    clashSVGVisibility7 = value;
                    break;
                case 8:
                    clashSVGVisibility8 = value;
                    break;
                case 14:
                    clashSVGVisibility14 = value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Assigns through the public properties, not the fields. Each value therefore goes through
        /// validation, the list update, WriteConfigFile, the clash icon and change notification,
        /// and an illegal value is dropped.
        /// </summary>
        public void ReviseDefault(int type, string value)
        {
            switch (type)
            {
                case 1:
                    ShortcutKeyType1 = value;
                    break;
                case 2:
                    ShortcutKeyType2 = value;
                    break;
                case 3:
                    ShortcutKeyType3 = value;
                    break;
                case 4:
                    ShortcutKeyType4 = value;
                    break;
                case 5:
                    ShortcutKeyType5 = value;
                    break;
                case 6:
                    ShortcutKeyType6 = value;
                    break;
                case 7:
                    ShortcutKeyType7 = value;
                    break;
                case 8:
                    ShortcutKeyType8 = value;
                    break;
                case 14:
                    ShortcutKeyType14 = value;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Returns Visible only when the bound value is a TextBlock whose exact text is one of the
    /// labels listed below, which come in several languages. Every other case gives Collapsed.
    /// </summary>
    public class TrimmedTextBlockVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            try
            {
                // Any value that is not a TextBlock makes this cast throw InvalidCastException,
                // which the catch turns into Collapsed. The binding must pass the TextBlock
                // itself, not its text.
                TextBlock text = (TextBlock)value;
                // string.Equals compares ordinally and case-sensitively. A label that differs in
                // case, spacing or punctuation, such as a different apostrophe, does not match.
                if (text.Text.Equals("Многозадачный интерфейс"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Превратить в плавающее окно"))
                {
                    return Visibility.Visible;
                }
                if(text.Text.Equals("Отключение звука при зеркальном отображении"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Увеличение громкости зеркального отображения"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Уменьшение громкости зеркального отображения"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Multi-tasking Interface"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Turn into Floating Window"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Mirroring Volume Down"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Converter em janela flutuante"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Alternar em Janela Flutuante"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Transformer en fenêtre flottante"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Kayan Pencereye Dönüştür"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Silenciar durante o espelhamento"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Silenciar durante Espelhamento"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Couper le son pendant la mise en miroir"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Mise en miroir du volume +"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Mise en miroir du volume-"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Enregistrement d’écran"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Aumentar volume do espelhamento"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Diminuir volume do espelhamento"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Aumentar Volume de Espelhamento"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Diminuir Volume de Espelhamento"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("رفع مستوى صوت الانعكاس"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("خفض مستوى صوت الانعكاس"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Centre de notifications"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("Central de notificações"))
                {
                    return Visibility.Visible;
                }
                if (text.Text.Equals("كتم الصوت أثناء الانعكاس"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Reached for a non-TextBlock value or any exception while reading the text, so a
                // failure hides the element instead of breaking the binding.
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The converter is one-way; a binding that writes back through it gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
