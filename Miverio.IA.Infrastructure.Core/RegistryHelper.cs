using Microsoft.Win32;

namespace Miverio.IA.Infrastructure.Core
{
    public static class RegistryHelper
    {
        /// <summary>
        /// The installer's uninstall entry, which holds DisplayVersion, ProductType and DataLocation.
        /// </summary>
        public const string BrainMap_Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\BrainMap";

        /// <summary>
        /// The value as text, or an empty string when the key or the value is missing.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string subKey, string name)
        {
            using (var key = root.OpenSubKey(subKey))
            {
                return key?.GetValue(name)?.ToString() ?? string.Empty;
            }
        }
    }
}
