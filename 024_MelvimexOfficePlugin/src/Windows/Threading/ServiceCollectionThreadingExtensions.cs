using System.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.Windows.Threading
{
    public static class ServiceCollectionThreadingExtensions
    {
        /// <summary>
        /// Registers the threading middleware with the synchronization context of the calling
        /// thread (the add-in's UI thread, where the application host is set up).
        /// </summary>
        public static IServiceCollection AddThreadingServices(this IServiceCollection services)
        {
            var uiContext = SynchronizationContext.Current;
            return services.AddSingleton<IThreadingMiddleware>(_ => new ThreadingMiddleware(uiContext));
        }
    }
}
