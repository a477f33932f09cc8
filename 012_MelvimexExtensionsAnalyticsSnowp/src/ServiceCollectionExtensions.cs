/*
 * Registers the analytics logger, its context creator and the tracker as container singletons, so
 * the container disposes AnalyticsLogger, and with it stops the tracker, when it is itself
 * disposed.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.Extensions.Analytics.Snowplow
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddAnalyticsServices(this IServiceCollection services)
        {
            services.AddSingleton<ContextCreator>();
            services.AddSingleton<IAnalyticsLogger, AnalyticsLogger>();
            services.AddSingleton<ITracker, Tracker>();
            return services;
        }
    }
}
