using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.Extensions.Configuration.Remote
{
    /// <summary>
    /// Extension methods for registering <see cref="RemoteConfigurationHostedService"/> on <see cref="IServiceCollection" />.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the <see cref="RemoteConfigurationHostedService" /> to the <paramref name="services" />.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection" />.</param>
        /// <returns>The <see cref="IServiceCollection" />.</returns>
        public static IServiceCollection AddRemoteConfiguration(this IServiceCollection services)
        {
            // Registers the hosted service that performs the delayed fetch; without it the remote
            // provider never loads, so both extension methods must be called.
            services.AddHostedService<RemoteConfigurationHostedService>();
            return services;
        }
    }
}
