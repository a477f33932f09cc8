using Microsoft.Extensions.Configuration;
using System;

namespace Melvimex.Extensions.Configuration.Xml
{
    /// <summary>
    /// Extension methods for the ConfigurationBuilder.
    /// </summary>
    public static class ConfigurationBuilderExtension
    {
        /// <summary>
        /// Adds Xml configuration to the configuration builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="options">Options for the configuration.</param>
        /// <returns></returns>
        public static IConfigurationBuilder AddXmlConfiguration(this IConfigurationBuilder builder, Action<XmlConfigurationOptions> options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            // The options delegate runs once, right away, on a fresh instance; the source keeps
            // that instance, so later changes to it by the caller are still seen by the provider.
            XmlConfigurationOptions settings = new XmlConfigurationOptions();
            options(settings);
            return builder.Add(new XmlConfigurationSource(settings));
        }
    }
}
