/*
 * Registers the rules applied to drafts with the service container.
 * IHighlyConfidentialDomainsRules resolves to HighlyConfidentialDomainsRules as one shared
 * instance.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Melvimex.Rules
{
    public static class ServiceCollectionRulesExtensions
    {
        /// <summary>
        /// The rules the add-in applies to drafts.
        /// </summary>
        public static IServiceCollection AddRulesServices(this IServiceCollection services)
        {
            // TryAddSingleton keeps any earlier registration of the interface, so a replacement
            // registered before this call wins.
            services.TryAddSingleton<IHighlyConfidentialDomainsRules, HighlyConfidentialDomainsRules>();

            return services;
        }
    }
}
