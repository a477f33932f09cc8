namespace Melvimex.Extensions.Configuration.Registry
{
    /// <summary>
    /// Provides options for configuring the registry configuration source.
    /// </summary>
    public class RegistryConfigurationOptions
    {
        /// <summary>
        /// Gets or sets the key path used to read the registry.
        /// </summary>
        public string RegistryKeyPath { get; set; }

        /// <summary>
        /// Gets or sets the key path for the current user using application used to store things like the Installation ID.
        /// </summary>
        public string CurrentUserAddinPath { get; set; }
    }
}
