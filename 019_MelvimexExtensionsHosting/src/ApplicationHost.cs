/*
 * Pairs a built generic host with the middleware pipeline configured for it. It exposes the host's
 * service provider and passes start, stop and disposal straight through to that host.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Melvimex.Extensions.Hosting
{
    /// <summary>
    /// The application's host: the generic host with its services, and the middleware pipeline in <see cref="App"/>.
    /// </summary>
    internal class ApplicationHost : IApplicationHost
    {
        private readonly IHost _host;

        public ApplicationHost(IHost host, ApplicationBuilder app)
        {
            _host = host;
            App = app;
        }

        public ApplicationBuilder App { get; }

        public IServiceProvider Services => _host.Services;

        public void Start()
        {
            // Blocks the calling thread until the host's start-up has finished; StartAsync is the
            // form that does not block.
            _host.StartAsync().GetAwaiter().GetResult();
        }

        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            return _host.StartAsync(cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken = default)
        {
            return _host.StopAsync(cancellationToken);
        }

        public void Dispose()
        {
            _host.Dispose();
        }
    }
}
