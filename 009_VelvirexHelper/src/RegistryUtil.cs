using Microsoft.Win32;

namespace Velvirex.Helper
{
    /// <summary>Values of the current user's registry (HKCU), as the PC manager keeps them.</summary>
    public static class RegistryUtil
    {
        public static object Read(string key, string name, object defaultValue)
        {
            using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(key))
            {
                return subKey?.GetValue(name, defaultValue) ?? defaultValue;
            }
        }
    }
}
