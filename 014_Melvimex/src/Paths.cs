namespace Melvimex
{
    /// <summary>
    /// Every member is const, so its value is compiled into each assembly that reads it; after
    /// changing one, rebuild those callers. The values are bare file or folder names that are
    /// combined with a base directory. MelvimexSignWebViewCache is the only one that holds a
    /// subfolder, written with a Windows backslash.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// Melvimex User Folder
        /// </summary>
        public const string UserFolder = "Melvimex";

        /// <summary>
        /// Melvimex Temp Folder
        /// </summary>
        public const string LocalTempMelvimexFolder = "MelvimexOfficePlugin";

        /// <summary>
        /// Melvimex OfficePlugin Folder
        /// </summary>
        public const string UserPluginSubFolder = "OfficePlugin";

        /// <summary>
        /// Gets the name of the log file the plugin logs to.
        /// </summary>
        public const string LogFile = "melvimex.officeplugin.log";

        /// <summary>
        /// Gets the name of the file the plugin logs errors to if the default error log file is unavailable.
        /// </summary>
        public const string LegacyLogFile = "melvimex.error.log";

        /// <summary>
        /// Gets the name of the log file the plugin saves troubleshooter logs to.
        /// </summary>
        public const string TroubleshooterLogFile = "melvimex.troubleshooter.log";

        /// <summary>
        /// Gets the name of the file to which the troubleshooter writes all available log files.
        /// </summary>
        public const string TroubleshooterZipFile = "melvimex.officeplugin.troubleshooter.zip";

        /// <summary>
        /// Gets the name of the config file that is used for GPO distribution.
        /// </summary>
        public const string SystemConfig = "melvimex.config.xml";

        /// <summary>
        /// Gets the name of the directory to which the plugin caches account information .
        /// </summary>
        public const string UserDataFolder = "accounts";

        /// <summary>
        /// Gets the name of the directory to which the plugin caches offline trusted device information.
        /// </summary>
        public const string PersistentDataFolder = "email_data";

        /// <summary>
        /// Gets the name for the database file containing the events before being sent to the backend, used in Snowplow offline storage.
        /// </summary>
        public const string SnowPlowEventsDbLocation = "SnowPlowEvents.db";

        /// <summary>
        /// Gets the name for the file containing the active session details, used in Snowplow offline storage
        /// </summary>
        public const string SnowPlowClientSessionLocation = "ClientSession.xml";

        /// <summary>
        /// Gets the name of the directory to which the plugin caches plugin icons.
        /// </summary>
        public const string AssetsImageCacheFolder = "assets";

        /// <summary>
        /// File name of the user configuration. It is kept separate from SystemConfig, the config
        /// file used for GPO distribution.
        /// </summary>
        public const string UserConfig = "melvimex.user.config.xml";

        /// <summary>
        /// Gets the name of the directory to which the plugin caches WebView2 cache data for Melvimex sign WebView2.
        /// </summary>
        public const string MelvimexSignWebViewCache = "MelvimexSign\\WebView";

        /// <summary>
        /// Gets the name of the directory to which the plugin caches WebView2 cache data.
        /// </summary>
        public const string WebViewCache = "WebViewCache";

        /// <summary>
        /// Adxloader logs file
        /// </summary>
        public const string AdxLoaderLogFile = "adxloader.log";

        /// <summary>
        /// Adxregistrator logs file
        /// </summary>
        public const string AdxRegistratorLogFile = "adxregistrator.log";

        /// <summary>
        /// Add-in Express logs file
        /// </summary>
        public const string AdxPackageLogFile = "add-in-express-package-log.txt";

        /// <summary>
        /// Melvimex emergency errors logs
        /// </summary>
        public const string MelvimexEmergencyLogFile = "melvimex.emergency.errors.log";

    }
}
