using Microsoft.Extensions.DependencyInjection;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Localization
{
    public static class LocalizationServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the text lookup for the services that ask for it.
        /// </summary>
        public static IServiceCollection AddLocalizationServices(this IServiceCollection services)
        {
#pragma warning disable CS0618
            return services.AddSingleton<IResourceProviderFacade, ResourceProviderFacade>();
#pragma warning restore CS0618
        }
    }
}
