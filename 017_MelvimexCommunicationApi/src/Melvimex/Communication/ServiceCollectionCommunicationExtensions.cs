using Melvimex.Communication.Api;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionCommunicationExtensions
    {
        /// <summary>
        /// The backend API client: transient, built on the named HTTP clients ("melvimex-api-client",
        /// "sign-api-client") and the system configuration.
        /// </summary>
        public static IServiceCollection AddCommunicationServices(this IServiceCollection services)
        {
            services.AddTransient(serviceProvider => new ApiClient(serviceProvider.GetRequiredService<System.Net.Http.IHttpClientFactory>(), serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptionsMonitor<Melvimex.Configuration.SystemConfiguration>>()));

            return services;
        }
    }
}
