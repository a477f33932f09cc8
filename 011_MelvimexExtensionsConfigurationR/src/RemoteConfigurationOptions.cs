namespace Melvimex.Extensions.Configuration.Remote
{
    /// <summary>
    /// Configure options for the <see cref="RemoteConfigurationProvider"/>.
    /// </summary>
    public class RemoteConfigurationOptions
    {
        /// <summary>
        /// Gets or sets the bitness of the addin host.
        /// </summary>
        public string AddinHostBitness { get; set; }
        /// <summary>
        /// Gets or sets the name of the addin host.
        /// </summary>
        public string AddinHostName { get; set; }
        /// <summary>
        /// Gets or sets the version of the addin host.
        /// </summary>
        public string AddinHostVersion { get; set; }
        /// <summary>
        /// Gets or sets the assembly semantic version.
        /// </summary>
        public string AssemblySemanticVersion { get; set; }
        /// <summary>
        /// Gets or sets the assembly informational version.
        /// </summary>
        public string AssemblyInformationalVersion { get; set; }
        /// <summary>
        /// Gets or sets the operating system version.
        /// </summary>
        public string OSVersion { get; set; }
        /// <summary>
        /// Gets or sets whether the operating system is 64 bit.
        /// </summary>
        public bool Is64BitOperatingSystem { get; set; }
        /// <summary>
        /// Gets or sets the path of the remote configuration.
        /// </summary>
        public string RemoteConfigurationPath { get; set; }
    }
}
