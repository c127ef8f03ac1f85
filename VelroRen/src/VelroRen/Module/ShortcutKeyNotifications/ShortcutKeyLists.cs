/*
 * Holds the application's shortcut-key assignments as one process-wide instance and keeps them in
 * step with an appSettings-style XML file in the application base directory. On first use of
 * Instance, the constructor builds a fixed default list and a list of clash combinations. It
 * writes the defaults to the file if the file does not exist yet, then opens the file through
 * ConfigurationManager. When that open succeeds, it replaces each default with the stored value.
 * Callers edit the entries returned by GetShortcutKeyLists in place, and SaveKey writes the whole
 * list back through the nested ShortcutKeyConfig, one appSettings entry per typeId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using VelroRen.Util;
using Velvirex.Helper;
using System.Configuration;
using System.Xml.Linq;
using System.IO;

namespace VelroRen.Module.ShortcutKeyNotifications
{
    public class ShortcutKeyLists
    {
        //快捷键手动状态
        public class ShortcutKey
        {
            /// <summary>
            /// Value cast from ShortcutUtil.ShortcutKeyItem; its decimal text is the appSettings
            /// key under which the combination is stored.
            /// </summary>
            public int typeId;
            /// <summary>
            /// Key names joined by '+', e.g. "Shift+Alt+S"; becomes an empty string after loading
            /// when the file has no entry for typeId.
            /// </summary>
            public string shortcutKey;
        }

        /// <summary>
        /// One key held during capture in ShortcutKeyWindow; Precedence orders modifiers ahead of
        /// other keys (Ctrl 3, Shift 2, Alt 1, anything else 0).
        /// </summary>
        public class CMyKey
        {
            public string keydata;
            public int Precedence;
        }

        /// <summary>
        /// Appends each name followed by '+', then removes the last '+': {"Alt","F9"} gives
        /// "Alt+F9+" and then "Alt+F9". An empty list leaves the string empty, so LastIndexOf
        /// returns -1 and Remove throws ArgumentOutOfRangeException.
        /// </summary>
        public string CreateKeyStringParam(List<string> shortcutKeyList)
        {
            string parmName = string.Empty;
            foreach (string keyName in shortcutKeyList)
            {
                parmName += keyName;
                parmName += "+";
            }
            parmName = parmName.Remove(parmName.LastIndexOf("+"), 1);
            return parmName;
        }

        //创建快捷键对
        private ShortcutKey CreateShortcutKey(int typeId, List<string> shortcutKeyList)
        {
            ShortcutKey item = new ShortcutKey
            {
                typeId = typeId,
                shortcutKey = CreateKeyStringParam(shortcutKeyList)
            };

            return item;
        }

        /// <summary>
        /// Live entries handed out by GetShortcutKeyLists; SaveKey persists whatever callers left
        /// in them.
        /// </summary>
        private List<ShortcutKey> shortcutKeyLists = new List<ShortcutKey>();
        /// <summary>
        /// Exact combination strings that WriteConfigFile reports as clashing.
        /// </summary>
        private List<string> ClashKeyList = new List<string>();
        private static ShortcutKeyLists _instance = null;
        private readonly static object obj = new object();

        private string shortcutKeyConfigSavePath = System.AppDomain.CurrentDomain.BaseDirectory + "ShortcutKey.config";
        //创建默认快捷键
        public void CreateDefault()
        {
            // Clearing first lets a repeated call reset to exactly these nine entries instead of
            // appending duplicates.
            shortcutKeyLists.Clear();

            int typeId = 0;
            typeId = (int)ShortcutUtil.ShortcutKeyItem.MEDIA_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Shift", "Alt", "S" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.CAST_ALLSCREEN_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Shift", "Alt", "G" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.UP_KEYID;
            // The arrow is wrapped in U+200E left-to-right marks, so any string compared against
            // this default needs the same characters.
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Shift", "Alt", "\u200E↑\u200E" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.CM_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "F9" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.MG_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "F11" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.SS_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "F10" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.QS_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "C" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.NA_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "N" }));

            typeId = (int)ShortcutUtil.ShortcutKeyItem.MP_KEYID;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "M" }));
        }

        //默认冲突快捷键列表
        public void CreateClashKeyDefault()
        {
            // Entries are compared with exact string equality, so they use the joined form:
            // modifiers first, '+' between names, no spaces.
            ClashKeyList.Clear();
            ClashKeyList.Add("Ctrl+X");
            ClashKeyList.Add("Ctrl+C");
            ClashKeyList.Add("Ctrl+V");
            ClashKeyList.Add("Ctrl+N");
            ClashKeyList.Add("Ctrl+W");
            ClashKeyList.Add("Ctrl+Z");
            ClashKeyList.Add("Ctrl+Y");
            ClashKeyList.Add("Ctrl+Shift+N");
            ClashKeyList.Add("Alt+F4");
        }

        public bool WriteConfigFile(string key, string value)
        {
            // The value is stored and saved before the clash test, so false only means the value
            // equals a ClashKeyList entry, not that the write failed; SetConfig's own result is
            // not used.
            shortcutKeyConfig.SetConfig(key, value);
            if(isClashKey(value))
            {
                return false;
            }
            return true;
        }

        //判断是否为冲突快捷键
        public bool isClashKey(string value)
        {
            // Ordinal, case- and order-sensitive match: "Ctrl+C" clashes, but "ctrl+c" and
            // "C+Ctrl" do not.
            foreach (string strval in ClashKeyList)
            {
                if (strval.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Assigned in InitShortcutKeyLists; WriteConfigFile and therefore SaveKey need it set.
        /// </summary>
        private ShortcutKeyConfig shortcutKeyConfig;
        //初始化快捷键提示
        private void InitShortcutKeyLists()
        {

            // The defaults must exist before CreateConfigFileFromList, which writes the file from
            // shortcutKeyLists.
            CreateDefault();
            CreateClashKeyDefault();

            //如果没有配置文件则创建配置文件
            if (!CheckConfigFileExists(shortcutKeyConfigSavePath))
            {
                CreateConfigFileFromList(shortcutKeyConfigSavePath);
            }

            shortcutKeyConfig = new ShortcutKeyConfig();
            // Init returns false when the file cannot be opened or is missing; the hard-coded
            // defaults are then kept.
            if (shortcutKeyConfig.Init(shortcutKeyConfigSavePath))
            {
                foreach (ShortcutKey shortcutkey in shortcutKeyLists)
                {
                    // A typeId with no entry in the file gets an empty string here rather than
                    // keeping its default.
                    shortcutkey.shortcutKey = shortcutKeyConfig.GetConfig(shortcutkey.typeId.ToString());
                }
            }
        }

        public ShortcutKeyLists()
        {
            InitShortcutKeyLists();
        }
        public void SaveKey()
        {
            foreach (ShortcutKey shortcutkey in shortcutKeyLists)
            {
                // One write per typeId, and each write saves the file again.
                WriteConfigFile(shortcutkey.typeId.ToString(), shortcutkey.shortcutKey);
            }
        }
        public List<ShortcutKey> GetShortcutKeyLists()
        {
            return shortcutKeyLists;
        }

        /// <summary>
        /// 快捷键管理类实例
        /// </summary>
        public static ShortcutKeyLists Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists.
                // The inner test stops two threads that both saw null from each constructing an
                // instance.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ShortcutKeyLists();
                        }
                    }
                }
                return _instance;
            }
        }

        //检查配置文件是否存在。
        public bool CheckConfigFileExists(string shortcutKeyConfigSavePath)
        {
            //检查文件是否存在
            return File.Exists(shortcutKeyConfigSavePath);
        }
        //通过List创建配置文件
        public void CreateConfigFileFromList(string fileName)
        {
            // Builds configuration/appSettings/add elements, the layout ConfigurationManager reads
            // as AppSettings, with typeId as key and the current combination as value.
            XElement appSettingsElement = new XElement("appSettings");
            foreach (ShortcutKey shortcutkey in shortcutKeyLists)
            {
                string combinedValue = string.Join("+", shortcutkey.shortcutKey);
                XElement addElement = new XElement("add",
                new XAttribute("key", shortcutkey.typeId),
                new XAttribute("value", combinedValue));

                appSettingsElement.Add(addElement);
            }

            // 创建XML文档
            XElement configurationElement = new XElement("configuration", appSettingsElement);
            XDocument document = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                configurationElement);

            // 保存XML文档
            document.Save(fileName);
        }

        /// <summary>
        /// Wraps a Configuration opened from an explicit path; Init must have succeeded before
        /// GetConfig is called.
        /// </summary>
        public class ShortcutKeyConfig
        {
            #region private

            private Configuration configObject;
            private object synObj = new object();
            #endregion

            /// <summary>
            /// 初始化快捷键配置
            /// </summary>
            /// <param name="configPath">快捷键配置文件路径</param>
            public bool Init(string configPath)
            {
                ExeConfigurationFileMap exeMap = new ExeConfigurationFileMap();

                try
                {
                    exeMap.ExeConfigFilename = configPath;
                    // Mapping ExeConfigFilename makes ConfigurationManager read this file instead
                    // of the executable's own .config.
                    configObject = ConfigurationManager.OpenMappedExeConfiguration(exeMap, ConfigurationUserLevel.None);
                }
                catch (Exception ex)
                {
                    Log.D("ShortcutKeyConfig Init Error {0}", ex);
                    return false;
                }

                // HasFile is false when the mapped path does not exist, so a missing file yields
                // false even though opening did not throw.
                if (configObject.HasFile)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 设置配置信息
            /// </summary>
            /// <param name="key">配置属性名</param>
            /// <param name="value">配置属性值</param>
            public bool SetConfig(string key, string value)
            {
                try
                {
                    // New keys go through Add and existing ones are updated in place.
                    if (!configObject.AppSettings.Settings.AllKeys.Contains(key))
                    {
                        configObject.AppSettings.Settings.Add(key, value);
                    }
                    else
                    {
                        configObject.AppSettings.Settings[key].Value = value;
                    }

                    lock (synObj)
                    {
                        // Modified mode writes the changed settings to the file; the lock orders
                        // saves against reads in GetConfig. Any exception while editing or saving
                        // is caught and reported as false.
                        configObject.Save(ConfigurationSaveMode.Modified);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// 得到配置信息
            /// </summary>
            /// <param name="key">配置属性名</param>
            /// <returns>string</returns>
            public string GetConfig(string key)
            {
                // An empty string is returned for any key not present in the file.
                string value = string.Empty;
                lock (synObj)
                {
                    if (configObject.AppSettings.Settings.AllKeys.Contains(key))
                    {
                        value = configObject.AppSettings.Settings[key].Value;
                    }
                }
                return value;
            }

        }
    }

}
