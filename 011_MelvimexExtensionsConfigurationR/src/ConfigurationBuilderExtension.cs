using Microsoft.Extensions.Configuration;
using System;

namespace Melvimex.Extensions.Configuration.Remote
{
    /// <summary>
    /// Extension methods for registering <see cref="RemoteConfigurationProvider"/> with <see cref="IConfigurationBuilder"/>.
    /// </summary>
    public static class ConfigurationBuilderExtension
    {
        /// <summary>
        /// Adds an <see cref="IConfigurationProvider"/> that reads configuration values from a remote, with options.
        /// </summary>
        /// <param name="builder">The <see cref="IConfigurationBuilder"/> to add to.</param>
        /// <param name="options">Configures the <see cref="RemoteConfigurationOptions"/>.</param>
        /// <returns>The <see cref="IConfigurationBuilder" />.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="options" /> is <c>null</c>.</exception>
        public static IConfigurationBuilder AddRemoteConfiguration(this IConfigurationBuilder builder, Action<RemoteConfigurationOptions> options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // The callback runs once, here, against a fresh options object; later changes to the
            // options made outside it are not seen by the source.
            var remoteConfigurationOptions = new RemoteConfigurationOptions();
            options(remoteConfigurationOptions);

            // The builder argument is not null-checked; only the options callback is validated.
            return builder.Add(new RemoteConfigurationSource(remoteConfigurationOptions));
        }
    }
}
