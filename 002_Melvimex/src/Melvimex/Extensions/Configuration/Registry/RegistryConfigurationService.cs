/*
 * Reads, writes and deletes Windows registry values under a hive chosen by an abbreviation such as
 * "HKLM". GetRegistryKeyRoot turns that text into one of the predefined Registry keys, and every
 * public method opens or creates its subkey path relative to that root. Values are handed back as
 * strings, so callers never see the registry's own value types.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Melvimex.Extensions.Configuration.Registry
{
    internal class RegistryConfigurationService : IRegistryService
    {
        /// <summary>
        /// Opens the subkey for writing first; when it does not exist, CreateSubKey builds the
        /// whole path and the value is written there, otherwise the existing value of that name is
        /// overwritten.
        /// </summary>
        public void CreateRegistryKey(string root, string regKeyPath, string valueName, string value, RegistryValueKind valueKind = RegistryValueKind.String)
        {
            using (var registryRoot = GetRegistryKeyRoot(root))
            {
                using (var key = registryRoot.OpenSubKey(regKeyPath, true))
                {
                    if (key == null)
                    {
                        using (var newKey = registryRoot.CreateSubKey(regKeyPath))
                        {
                            newKey.SetValue(valueName, value, valueKind);
                            // Returning here keeps the later SetValue from running on the null
                            // key.
                            return;
                        }
                    }

                    key.SetValue(valueName, value, valueKind);
                }
            }
        }

        /// <summary>
        /// Gives back an empty dictionary rather than null when the key is missing, so callers can
        /// enumerate the result without checking.
        /// </summary>
        public IDictionary<string, string> GetRegistryKeyValues(string root, string regKeyPath)
        {
            using (var regKey = GetRegistryKey(root, regKeyPath))
            {
                {
                    IDictionary<string, string> dict = new Dictionary<string, string>();

                    if (regKey == null)
                        return dict;

                    foreach (var valueName in regKey.GetValueNames())
                    {
                        object value = regKey.GetValue(valueName);
                        RegistryValueKind registryValueKind = regKey.GetValueKind(valueName);
                        // Values with no data or of kind None are skipped and never appear in the
                        // result.
                        if (value == null || registryValueKind == RegistryValueKind.None)
                        {
                            continue;
                        }

                        value = value.ToString();
                        // Each value is stored as its ToString text, so a DWORD holding 1 becomes
                        // "1".
                        dict.Add(valueName, value.ToString());
                    }

                    return dict;
                }
            }
        }

        public void DeleteRegistryKey(string root, string regKeyPath)
        {
            using (var registry = GetRegistryKeyRoot(root))
            {
                // DeleteSubKeyTree removes the key together with all its subkeys and values, and
                // throws when the path does not exist.
                registry.DeleteSubKeyTree(regKeyPath);
            }
        }

        private RegistryKey GetRegistryKey(string root, string regKeyPath)
        {
            using (var registryKeyRoot = GetRegistryKeyRoot(root))
            {
                // OpenSubKey opens read-only and returns null for a missing path, which
                // GetRegistryKeyValues turns into an empty dictionary.
                return registryKeyRoot.OpenSubKey(regKeyPath);
            }
        }

        private RegistryKey GetRegistryKeyRoot(string root)
        {
            // Upper-casing makes the match case-insensitive, so "hklm" also selects LocalMachine.
            switch (root.ToUpper())
            {
                case "HKCR":
                    return Microsoft.Win32.Registry.ClassesRoot;

                case "HKCC":
                    return Microsoft.Win32.Registry.CurrentConfig;

                case "HKLM":
                    return Microsoft.Win32.Registry.LocalMachine;

                case "HKPD":
                    return Microsoft.Win32.Registry.PerformanceData;

                case "HKU":
                    return Microsoft.Win32.Registry.Users;

                // Any unrecognized text, including an empty string, falls through to the
                // current-user hive.
                case "HKCU":
                default:
                    return Microsoft.Win32.Registry.CurrentUser;
            }
        }
    }
}
