using Microsoft.Win32;

namespace Melvimex.Common.Manager
{
    /// <summary>
    /// Reads from the Windows registry what the dialogs need to know about the machine.
    /// </summary>
    public static class RegistryManager
    {
        // The Edge WebView2 runtime registers its version ("pv") under this EdgeUpdate client key.
        private const string WebView2ClientKey = @"Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

        /// <summary>
        /// True when the WebView2 runtime is installed, for the machine (32- or 64-bit view) or for the
        /// current user; an empty or "0.0.0.0" version counts as not installed.
        /// </summary>
        public static bool IsEdgeEngineSupported()
        {
            return HasWebView2Version(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\" + WebView2ClientKey)
                || HasWebView2Version(Registry.LocalMachine, @"SOFTWARE\" + WebView2ClientKey)
                || HasWebView2Version(Registry.CurrentUser, @"Software\" + WebView2ClientKey);
        }

        private static bool HasWebView2Version(RegistryKey root, string path)
        {
            using (var key = root.OpenSubKey(path))
            {
                var version = key?.GetValue("pv") as string;
                return !string.IsNullOrEmpty(version) && version != "0.0.0.0";
            }
        }
    }
}
