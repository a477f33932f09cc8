/*
 * Carries the registry options into the configuration pipeline. Build hands this source to a new
 * provider whose store reads through the concrete registry service.
 */
using Microsoft.Extensions.Configuration;

namespace Melvimex.Extensions.Configuration.Registry
{
    internal class RegistryConfigurationSource : IConfigurationSource
    {
        public RegistryConfigurationSource(RegistryConfigurationOptions options)
        {
            Options = options;
        }

        public RegistryConfigurationOptions Options { get; set; }

        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new RegistryConfigurationProvider(this, new RegistryConfigurationStore(new RegistryConfigurationService()));
        }
    }
}
