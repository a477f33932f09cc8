using Microsoft.Extensions.DependencyInjection;
using Microsoft.Office.Interop.Outlook;


namespace Melvimex.Office.Interop
{
    /// <summary>
    /// Extension methor ron <see cref="IServiceCollection" />
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the given <see cref="IServiceCollection"/> with some common Office services.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to register the services in</param>
        /// <param name="application">Instance of the current Outlook Application</param>
        public static IServiceCollection AddMelvimexOfficeInteropBaseServices(this IServiceCollection services, _Application application)
        {
            // One wrapper built here is shared for the container's lifetime; the application
            // object it holds is never released.
            services.AddSingleton<IOutlookApplication>(new OutlookApplication(application));
            // Each interface gets its own scoped registration, so within one scope the four
            // interfaces resolve to four separate ComObjectReleaser instances.
            services.AddScoped<IComObjectReleaser, ComObjectReleaser>();
            services.AddScoped<IOfficeComObjectReleaser, ComObjectReleaser>();
            services.AddScoped<IRedemptionComObjectReleaser, ComObjectReleaser>();
            services.AddScoped<IGenericComObjectReleaser, ComObjectReleaser>();
            return services;
        }
    }
}
