/*
 * Runs the caller's delegate on a fresh ConfigurationOptions, then adds its seven values as
 * strings under the SystemConfiguration section through an in-memory configuration source on the
 * builder. A null delegate throws before anything is added.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace Melvimex.Extensions.Configuration
{
    public static class ConfigurationBuilderExtension
    {
        /// <summary>
        /// Adds the host and assembly facts from <paramref name="options"/> to the SystemConfiguration section.
        /// </summary>
        public static IConfigurationBuilder AddConfiguration(this IConfigurationBuilder builder, Action<ConfigurationOptions> options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var configurationOptions = new ConfigurationOptions();
            // The delegate fills the options. Properties it leaves unset go in as null, or as
            // "False" for Is64BitOperatingSystem.
            options(configurationOptions);

            // Keys use ':' as the section separator, so a reader finds the host name at
            // SystemConfiguration:AddinHostName. Returning the builder lets calls be chained.
            return builder.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["SystemConfiguration:AddinHostBitness"] = configurationOptions.AddinHostBitness,
                ["SystemConfiguration:AddinHostName"] = configurationOptions.AddinHostName,
                ["SystemConfiguration:AddinHostVersion"] = configurationOptions.AddinHostVersion,
                ["SystemConfiguration:AssemblySemanticVersion"] = configurationOptions.AssemblySemanticVersion,
                ["SystemConfiguration:AssemblyInformationalVersion"] = configurationOptions.AssemblyInformationalVersion,
                ["SystemConfiguration:OSVersion"] = configurationOptions.OSVersion,
                ["SystemConfiguration:Is64BitOperatingSystem"] = configurationOptions.Is64BitOperatingSystem.ToString(),
            });
        }
    }
}
