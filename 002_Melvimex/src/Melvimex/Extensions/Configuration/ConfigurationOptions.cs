namespace Melvimex.Extensions.Configuration
{
    /// <summary>
    /// The fixed facts about the add-in host and assembly that <see cref="ConfigurationBuilderExtension.AddConfiguration"/>
    /// puts into the configuration.
    /// </summary>
    public class ConfigurationOptions
    {
        public string AddinHostBitness { get; set; }
        public string AddinHostName { get; set; }
        public string AddinHostVersion { get; set; }
        public string AssemblySemanticVersion { get; set; }
        public string AssemblyInformationalVersion { get; set; }
        public string OSVersion { get; set; }
        public bool Is64BitOperatingSystem { get; set; }
    }
}
