using Microsoft.Extensions.Configuration;
using System;

namespace Melvimex.Extensions.Configuration.Registry
{
    /// <summary>
    /// Registry-based extensions for <see cref="IConfigurationBuilder"/>.
    /// </summary>
    public static class ConfigurationBuilderExtension
    {
        /// <summary>
        /// Adds a configuration source that uses the Windows registry to read application configuration from.
        /// </summary>
        /// <param name="builder">The <see cref="IConfigurationBuilder"/> for the add-in.</param>
        /// <param name="options">The <see cref="RegistryConfigurationOptions"/> to configure the registry source with.</param>
        /// <remarks>
        /// Avoid calling <see cref="AddRegistryConfiguration"/> more than once on the same <see cref="IConfigurationBuilder"/>.
        /// It is aggregative and if the same sections and keys are used, they are overwritten.
        /// </remarks>
        /// <returns>The <see cref="IConfigurationBuilder"/> for the add-in.</returns>
        public static IConfigurationBuilder AddRegistryConfiguration(this IConfigurationBuilder builder, Action<RegistryConfigurationOptions> options)
        {
            // A null callback fails here rather than later during Build or Load, where the cause
            // would be harder to trace.
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // The options are built once here and handed to the source; a source built later sees
            // whatever the callback set, so RegistryKeyPath and CurrentUserAddinPath must be
            // assigned inside it or Load will throw.
            var configurationOptions = new RegistryConfigurationOptions();
            options(configurationOptions);

            // Builder.Add keeps insertion order, so sources added after this one override registry
            // values with the same keys.
            return builder.Add(new RegistryConfigurationSource(configurationOptions));
        }
    }
}
