using Microsoft.Win32;

namespace Velvirex.Helper
{
    /// <summary>Values of the current user's registry (HKCU), as the PC manager keeps them.</summary>
    public static class RegistryUtil
    {
        public static string Read(string key, string name, string defaultValue)
        {
            using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(key))
            {
                return subKey?.GetValue(name, defaultValue)?.ToString() ?? defaultValue;
            }
        }

        /// <summary>A value of the machine's registry (HKLM), as text: where the installer put the programs.</summary>
        public static string ReadByLocalMachine(string key, string name, string defaultValue)
        {
            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return subKey?.GetValue(name, defaultValue)?.ToString() ?? defaultValue;
            }
        }

        /// <summary>Writes the value, creating the key when it is not there yet.</summary>
        public static void CreateOrUpdate(string key, string name, object value)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(key))
            {
                subKey.SetValue(name, value);
            }
        }
    }
}
