using System.Threading;
using Melvimex.Windows.Threading;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionThreadingExtensions
    {
        /// <summary>
        /// Registers the threading middleware with the context of the thread that sets up the
        /// services (the host application's UI thread), which it uses for UI work.
        /// </summary>
        public static IServiceCollection AddThreadingServices(this IServiceCollection services)
        {
            var uiContext = SynchronizationContext.Current;

            services.AddSingleton<IThreadingMiddleware>(_ => new ThreadingMiddleware(uiContext));

            return services;
        }
    }
}
