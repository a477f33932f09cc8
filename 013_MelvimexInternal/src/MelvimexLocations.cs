/*
 * Builds the per-account folder paths used for local storage and holds the addresses of the remote
 * JSON documents. An account folder is "accounts" plus the account id under the plugin's user
 * path. The cache goes under that folder plus "cache", unless a configured cache location exists,
 * in which case it goes there. The attachments folder is "files" under whichever cache path was
 * chosen. A null account id is only logged; each method continues with it.
 */
using System;
using System.IO;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Config;

namespace Melvimex.Internal
{
    /// <summary>
    /// This class contains all the URLs we call for various services.
    /// </summary>
    public static class MelvimexLocations
    {
        private const string MelvimexUserCache = "cache";
        private const string MelvimexAttachmentsCacheFolder = "files";

        internal const string MelvimexKillLocation = "https://downloads.vendor.example/officeplugin/kill_v2.json";
        internal const string MelvimexProductionInfo = "https://downloads.vendor.example/officeplugin/test.json";
        public const string MelvimexConfigInfo = "https://downloads.vendor.example/officeplugin/config.json";

        /// <summary>
        /// Returns the cache folder of the given account.
        /// </summary>
        public static string GetMelvimexUserCachePath(string accountId)
        {
            if (accountId == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Account id is null", Common.Types.ELogLevel.Verbose);
            }

            // Environment variables in the configured location are expanded first. If the expanded
            // folder does not exist, the default path below is used instead of creating it.
            var accountCache = SystemConfigurationFacade.CurrentValue.AccountCacheLocation;
            if (!string.IsNullOrWhiteSpace(accountCache))
            {
                accountCache = Environment.ExpandEnvironmentVariables(accountCache);
                if (Directory.Exists(accountCache))
                {
                    // Example: an existing configured location gives <location>\<fixed
                    // subfolder>\<accountId>. Otherwise the result is
                    // <UserPluginPath>\accounts\<accountId>\cache.
                    return Path.Combine(accountCache, "zivvercache", accountId);
                }
            }

            return Path.Combine(GetMelvimexUserAccountPath(accountId), MelvimexUserCache);
        }

        public static string GetMelvimexAttachmentsCacheFolder(string accountId)
        {
            if (accountId == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Account id is null", Common.Types.ELogLevel.Verbose);
            }

            // Follows whichever cache root GetMelvimexUserCachePath picked, so attachments move
            // along with a configured cache location.
            return Path.Combine(GetMelvimexUserCachePath(accountId), MelvimexAttachmentsCacheFolder);
        }

        public static string GetMelvimexUserAccountPath(string accountId)
        {
            if (accountId == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Account id is null", Common.Types.ELogLevel.Verbose);
            }

            return Path.Combine(Path.Combine(PathProvider.UserPluginPath, "accounts"), accountId);
        }
    }
}
