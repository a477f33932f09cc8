namespace Melvimex.Extensions.Configuration.Xml
{
    /// <summary>
    /// Configuration for the Xml configuration.
    /// </summary>
    public class XmlConfigurationOptions
    {
        /// <summary>
        /// The path to the Xml file containing the configuration.
        /// </summary>
        public string XmlConfigurationPath { get; set; }

        /// <summary>
        /// Automatically creates the xml file and save it when it does not exist.
        /// </summary>
        public bool? CreateIfNotExists { get; set; }
    }
}
