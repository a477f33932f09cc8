/*
 * Registers the library's services on a Microsoft dependency-injection container and returns the
 * same collection for chaining. Most services are scoped, so each scope gets its own instances.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Preferences;

namespace Melvimex
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddMelvimexServices(this IServiceCollection services)
        {
            services.AddScoped<IPersistentDataStore, PersistentDataStore>();
            services.AddScoped<IPreferencesManager, PreferencesManager>();

            services.AddScoped<IMelvimexResourceProvider, MelvimexResourceProvider>();
            services.AddScoped<IAccountFragmentStore, AccountFragmentStore>();

            services.AddScoped<IPathProvider, PathProvider>();

            services.AddScoped<IUserConfigurationFileReader, UserConfigurationFileReader>();
            services.AddScoped<IUserConfigurationManager, UserConfigurationManager>();
            // The writer queue is a singleton, so one instance is shared by all scopes and
            // outlives the scoped readers and managers above.
            services.AddSingleton<IUserConfigurationFileWriterQueue, UserConfigurationFileWriterQueue>();

            return services;
        }

        /// <summary>
        /// Kept apart from AddMelvimexServices so the host decides when application state is
        /// registered.
        /// </summary>
        public static IServiceCollection AddApplicationState(this IServiceCollection services)
        {
            // MelvimexResourceProvider takes IApplicationState in its constructor, so this must be
            // registered before any such service is resolved.
            services.AddScoped<IApplicationState, ApplicationState>();
            return services;
        }
    }
}
