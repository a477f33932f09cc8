namespace Melvimex.Configuration.UserConfiguration
{
    /// <summary>
    /// Serializes user configuration in a background thread without locking.
    /// </summary>
    internal interface IUserConfigurationFileWriterQueue
    {
        /// <summary>
        /// Starts a background task that serializes the user configuration files.
        /// </summary>
        void Write(UserConfiguration userConfiguration);
    }
}
