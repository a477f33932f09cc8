/*
 * Keeps the options given to AddRemoteConfiguration; each Build hands this source and a new
 * RemoteConfigurationStore to a new provider, which reads the options through Options.
 */
using Microsoft.Extensions.Configuration;

namespace Melvimex.Extensions.Configuration.Remote
{
    internal class RemoteConfigurationSource : IConfigurationSource
    {
        public RemoteConfigurationSource(RemoteConfigurationOptions options)
        {
            Options = options;
        }

        public RemoteConfigurationOptions Options { get; set; }

        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {            
            return new RemoteConfigurationProvider(this, new RemoteConfigurationStore());
        }
    }
}
