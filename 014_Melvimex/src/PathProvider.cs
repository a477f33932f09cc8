/*
 * Builds the add-in's file and folder locations from the roaming and local application-data
 * folders. Each path is recomputed from Environment.GetFolderPath on every access, and nothing is
 * created on disk here. Most paths sit under the roaming folder, so LogFilePath resolves to
 * ...\Melvimex\OfficePlugin\melvimex.officeplugin.log.
 */
using System;
using System.IO;

namespace Melvimex
{
    public class PathProvider : IPathProvider
    {
        public string LogFilePath => Path.Combine(UserPluginPath, "melvimex.officeplugin.log");

        public string TroubleshooterLogFilePath => Path.Combine(UserPluginPath, "melvimex.troubleshooter.log");

        public static string UserPluginPath => Path.Combine(UserMelvimexPath, "OfficePlugin");
        public static string UserMelvimexPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Melvimex");

        public static string LocalTempPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp");
        /// <summary>
        /// Equals LocalTempPath with one extra folder, giving ...\Temp\MelvimexOfficePlugin.
        /// </summary>
        public static string LocalTempPluginPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", "MelvimexOfficePlugin");

        public static string SystemConfigPath => Path.Combine(UserPluginPath, "melvimex.config.xml");

        public string UserDataPath => Path.Combine(UserPluginPath, "accounts");

        /// <summary>
        /// Unlike the other members, this is a bare file name with no directory.
        /// </summary>
        public string UserConfigurationFile => "melvimex.user.config.xml";

        public static string PersistentData => Path.Combine(UserPluginPath, "email_data");

        public static string SnowPlowEventsDbPath => Path.Combine(UserPluginPath, "SnowPlowEvents.db");

        public string SnowPlowClientSessionPath => Path.Combine(UserPluginPath, "ClientSession.xml");

        /// <summary>
        /// The embedded backslash makes this a nested folder, MelvimexSign\WebView, inside the
        /// plugin folder.
        /// </summary>
        public string SignWebViewCachePath => Path.Combine(UserPluginPath, "MelvimexSign\\WebView");

        public string WebViewCachePath => Path.Combine(UserPluginPath, "WebViewCache");
    }
}
