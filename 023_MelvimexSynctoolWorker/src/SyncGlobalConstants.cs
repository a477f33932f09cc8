/*
 * Gathers the worker's fixed file and folder names and builds full paths from them under the
 * current user's roaming application-data folder. That folder holds a product folder with an
 * internal subfolder for the settings, client-session and events files, and a logs subfolder for
 * the log file. The path and version members are properties, so they are recomputed on each read
 * rather than cached.
 */
using System;
using System.IO;
using System.Reflection;

namespace Melvimex.Synctool.Worker
{
    public static class SyncGlobalConstants
    {
        public static readonly string AppSettingsFile = "AppSettings.xml";
        public static readonly TimeSpan CheckVersionTimer = TimeSpan.FromMinutes(15);
        public static readonly string InternalFolder = "Internal";
        public static readonly string LogsFile = "melvimex_synctool_app.log";
        public static readonly string LogsFolder = "Logs";
        public static readonly string RecentProfilesRegKey = "Software\\Melvimex\\Synctool\\Recent\\";
        public static readonly string SnowPlowClientSessionFile = "ClientSession.xml";
        public static readonly string SnowPlowEventsDbFile = "SnowPlowEvents.db";
        public static readonly string SyncToolFolder = "SyncTool";
        public static readonly string UserFolder = "Melvimex";

        public static Uri ActiveVersionLocation =>
            new Uri("https://downloads.vendor.example/synctool/active.json");

        public static string ApplicationSettingsPath =>
            Path.Combine(SyncToolInternalFolderPath, AppSettingsFile);

        public static string ProductVersion =>
            Assembly.GetExecutingAssembly()
                .GetName().Version.ToString(3);

        public static string
            SnowPlowClientSessionPath => Path.Combine(SyncToolInternalFolderPath, SnowPlowClientSessionFile);

        public static string SnowPlowEventsDbPath => Path.Combine(SyncToolInternalFolderPath, SnowPlowEventsDbFile);

        /// <summary>
        /// Yields for example
        /// C:\Users\&lt;user&gt;\AppData\Roaming\&lt;UserFolder&gt;\&lt;SyncToolFolder&gt; on
        /// Windows.
        /// </summary>
        public static string SyncToolAppDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), UserFolder,
                SyncToolFolder);

        public static string SyncToolInternalFolderPath => Path.Combine(SyncToolAppDataPath, InternalFolder);
        public static string SyncToolLogFilePath => Path.Combine(SyncToolLogFolderPath, LogsFile);
        public static string SyncToolLogFolderPath => Path.Combine(SyncToolAppDataPath, LogsFolder);

        public static string UserAgentString => "Melvimex-SyncTool-" + ProductVersion;
    }
}
