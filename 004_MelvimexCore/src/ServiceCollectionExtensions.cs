/*
 * Registers the core services for dependency injection, here only SecureDataEncryptorFacade as a
 * scoped ISecureDataEncryptorFacade, and returns the collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Melvimex.Core.Security.Service;
using Melvimex.Legacy;

namespace Melvimex.Core
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCoreServices(this IServiceCollection services)
        {
            services.AddScoped<ISecureDataEncryptorFacade, SecureDataEncryptorFacade>();

            return services;
        }
    }
}
