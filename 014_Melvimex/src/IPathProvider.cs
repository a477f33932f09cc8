namespace Melvimex
{
    /// <summary>
    /// Interface for the file system storage locations isolated from the local app data folder
    /// </summary>
    public interface IPathProvider
    {
        /// <summary>
        /// Gets the absolute path to which the plugin logs.
        /// </summary>
        string LogFilePath { get; }

        /// <summary>
        /// Gets the absolute path to which the plugin saves troubleshooter logs.
        /// </summary>
        string TroubleshooterLogFilePath { get; }

        /// <summary>
        /// Gets the absolute path to which the plugin saves user specific app data.
        /// </summary>
        string UserDataPath { get; }

        /// <summary>
        /// Gets the absolute path of the local user application data used by current plugin
        /// </summary>
        string UserConfigurationFile { get; }

        /// <summary>
        /// Gets the absolute path to which the plugin saves the snow plow client session data.
        /// </summary>
        string SnowPlowClientSessionPath { get; }

        /// <summary>
        /// Gets the absolute path to which the plugin saves WebView2 cache data for the sign WebView.
        /// </summary>
        string SignWebViewCachePath { get; }

        /// <summary>
        /// Gets the absolute path to which the plugin saves WebView2 cache data.
        /// </summary>
        string WebViewCachePath { get; }
    }
}
