namespace Melvimex.Common.Utils
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Win32;
    #endregion

    /// <summary>
    /// Registry helpers shared by the parts.
    /// </summary>
    public static class RegistryUtils
    {
        /// <summary>
        /// Opens (creating where missing) each key of a backslash-separated chain below regKey and
        /// returns the last one. Every key opened is added to toBeDisposed for the caller to release.
        /// </summary>
        public static RegistryKey OpenOrCreateKeyChain(RegistryKey regKey, string keyChain, List<IDisposable> toBeDisposed)
        {
            string firstPath = keyChain.Split('\\').First();
            RegistryKey newKey = regKey.CreateSubKey(firstPath);
            toBeDisposed.Add(newKey);
            if (keyChain.Length > (firstPath.Length + 1))
            {
                return OpenOrCreateKeyChain(newKey, keyChain.Substring(firstPath.Length + 1), toBeDisposed);
            }

            return newKey;
        }
    }
}
