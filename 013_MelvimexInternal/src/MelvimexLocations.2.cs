/*
 * Holds the remote JSON locations and builds per-account folder paths under the user's plugin
 * directory. The cache path prefers a configured cache location, with environment variables
 * expanded, when that folder already exists. Otherwise it falls back to a cache folder inside the
 * account folder. The attachments folder sits one level below whichever cache path was chosen.
 */
using System;
using System.IO;
using Melvimex;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Core.Config;

namespace Melvimex.Internal
{
    public static class MelvimexLocations
    {
        private const string MelvimexUserCache = "cache";
        private const string MelvimexAttachmentsCacheFolder = "files";

        internal const string MelvimexKillLocation = "https://downloads.vendor.example/officeplugin/kill_v2.json";
        internal const string MelvimexProductionInfo = "https://downloads.vendor.example/officeplugin/test.json";
        public const string MelvimexConfigInfo = "https://downloads.vendor.example/officeplugin/config.json";

        /// <summary>
        /// A null account id is only logged; the path is still built, and Path.Combine throws
        /// ArgumentNullException for a null part. Example: an existing configured
        /// "%LOCALAPPDATA%\X" gives that folder plus a fixed subfolder plus the account id, while a
        /// missing folder falls back to accounts\&lt;id&gt;\cache under the plugin path.
        /// </summary>
        public static string GetMelvimexUserCachePath(string accountId)
        {
            if (accountId == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Account id is null", ELogLevel.Verbose);
            }

            var cacheLocation = SystemConfigurationFacade.CurrentValue.AccountCacheLocation;

            if (!string.IsNullOrWhiteSpace(cacheLocation))
            {
                cacheLocation = Environment.ExpandEnvironmentVariables(cacheLocation);

                if (Directory.Exists(cacheLocation))
                {
                    return Path.Combine(cacheLocation, "zivvercache", accountId);
                }
            }

            return Path.Combine(GetMelvimexUserAccountPath(accountId), MelvimexUserCache);
        }

        public static string GetMelvimexAttachmentsCacheFolder(string accountId)
        {
            if (accountId == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Account id is null", ELogLevel.Verbose);
            }

            return Path.Combine(GetMelvimexUserCachePath(accountId), MelvimexAttachmentsCacheFolder);
        }

        public static string GetMelvimexUserAccountPath(string accountId)
        {
            if (accountId == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Account id is null", ELogLevel.Verbose);
            }

            return Path.Combine(Path.Combine(PathProvider.UserPluginPath, "accounts"), accountId);
        }
    }
}
