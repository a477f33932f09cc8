using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Melvimex.Extensions.Hosting
{
    public static class ApplicationHostRunExtensions
    {
        /// <summary>
        /// Runs the work on the host's service through the host's middleware (App); the options
        /// (such as RunOnUIThread) go with the request. Returns false, having logged it, when the
        /// host is missing or the work failed.
        /// </summary>
        public static bool TryRun<TService>(this IApplicationHost host, Action<TService> work, Action<RequestOptions> configure = null)
        {
            try
            {
                var options = new RequestOptions();
                configure?.Invoke(options);

                var context = new RequestContext(options, host.Services);
                host.App.Build(c => work(c.RequestServices.GetRequiredService<TService>()))(context);
                return true;
            }
            catch (Exception ex)
            {
                Melvimex.Extensions.Logging.PreApplicationHostLogger.Instance<IApplicationHost>().LogError(ex, message: $"Running {typeof(TService).Name} failed: {ex.Message}");
                return false;
            }
        }
    }
}
