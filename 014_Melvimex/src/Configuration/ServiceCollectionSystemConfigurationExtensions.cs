using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.Configuration
{
    public static class ServiceCollectionSystemConfigurationExtensions
    {
        /// <summary>
        /// SystemConfiguration (IOptions/IOptionsMonitor) bound to the "SystemConfiguration" section,
        /// where the XML, registry and remote configuration providers put their values.
        /// </summary>
        public static IServiceCollection AddSystemConfiguration(this IServiceCollection services)
        {
            services.AddOptions<SystemConfiguration>().BindConfiguration("SystemConfiguration");
            return services;
        }
    }
}
