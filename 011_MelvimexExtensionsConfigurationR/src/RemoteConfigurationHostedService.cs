/*
 * Runs one remote configuration fetch a second after the host starts, separately from the
 * configuration builder's own Load call. StartAsync arms a timer, and its Load callback finds the
 * remote provider in the built configuration and calls the enabled Load overload, the only path in
 * the provider that actually fetches. StopAsync disarms the timer if the callback has not fired
 * yet.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Extensions.Configuration.Remote
{
    internal class RemoteConfigurationHostedService : IHostedService
    {
        private const int TIMER_INTERVAL_RUN_ONCE = -1;

        private readonly IConfiguration _configuration;
        private readonly ILogger<RemoteConfigurationHostedService> _logger;
        private Timer _timer;

        public RemoteConfigurationHostedService(IConfiguration configuration, ILogger<RemoteConfigurationHostedService> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // A period of -1 ms means the timer never repeats, so Load runs exactly once, one
            // second after start.
            _timer = new Timer(Load, null, TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(TIMER_INTERVAL_RUN_ONCE));

            _logger.LogInformation($"RemoteConfigurationHostedService started.");
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // A due time of -1 disables the timer, so a Load that has not fired yet never runs.
            _timer?.Change(TIMER_INTERVAL_RUN_ONCE, 0);

            _logger.LogInformation($"RemoteConfigurationHostedService stopped.");
            return Task.CompletedTask;
        }

        private void Load(object state)
        {
            // The cast requires the injected configuration to be a ConfigurationRoot, and Single
            // requires exactly one RemoteConfigurationProvider to be registered; otherwise this
            // line throws.
            var remoteConfigurationProvider =
                (RemoteConfigurationProvider)((ConfigurationRoot)_configuration).Providers.Single(p => p is RemoteConfigurationProvider);

            remoteConfigurationProvider.Load(true);
        }
    }
}
