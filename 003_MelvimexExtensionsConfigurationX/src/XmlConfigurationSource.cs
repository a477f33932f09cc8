/*
 * Wraps the options from AddXmlConfiguration; when the configuration builder calls Build, it hands
 * this source and a new file store to the provider.
 */
using Microsoft.Extensions.Configuration;

namespace Melvimex.Extensions.Configuration.Xml
{
    internal class XmlConfigurationSource : IConfigurationSource
    {
        public XmlConfigurationSource(XmlConfigurationOptions options)
        {
            Options = options;
        }

        public XmlConfigurationOptions Options { get; set; }

        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new XmlConfigurationProvider(this, new XmlConfigurationStore());
        }
    }
}
