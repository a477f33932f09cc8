namespace Melvimex.Common.Utils
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Extensions.Logging;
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

        /// <summary>
        /// Outlook's own choice "Close original message window when replying or forwarding": the
        /// CloseOrig value under Outlook\Preferences of the user's Office keys, 1 meaning close. The
        /// value of the newest Office version found wins; when it is missing or unreadable, false.
        /// </summary>
        public static bool NeedToCloseOrgininalEmailUponReplyForward(ILogger logger)
        {
            try
            {
                using (RegistryKey officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office"))
                {
                    if (officeKey == null)
                    {
                        return false;
                    }

                    IEnumerable<string> versions = officeKey.GetSubKeyNames()
                        .Where(name => Version.TryParse(name, out _))
                        .OrderByDescending(name => Version.Parse(name));
                    foreach (string version in versions)
                    {
                        using (RegistryKey preferences = officeKey.OpenSubKey(version + @"\Outlook\Preferences"))
                        {
                            object value = preferences?.GetValue("CloseOrig");
                            if (value != null)
                            {
                                return Convert.ToInt32(value) == 1;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.LogWarning(ex, "Could not read whether Outlook closes the original mail upon reply or forward");
            }

            return false;
        }
    }
}
