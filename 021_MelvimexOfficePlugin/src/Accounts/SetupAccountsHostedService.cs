/*
 * Runs the account setup once when the host starts, by sending a SetupAccountsCommand through
 * MediatR from a thread-pool timer callback, so StartAsync itself returns at once. StartAsync
 * schedules the callback with no delay and no repeat. StopAsync stops the timer from firing if it
 * has not fired yet, and any failure of the command is logged rather than thrown.
 */
namespace Melvimex.OfficePlugin.Accounts
{
    using MediatR;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal class SetupAccountsHostedService : IHostedService
    {
        /// <summary>
        /// Minus one milliseconds is Timeout.Infinite. As the timer's period it makes the timer
        /// fire only once, and as a due time it disables the timer.
        /// </summary>
        private const int TIMER_INTERVAL_RUN_ONCE = -1;

        private readonly IMediator _mediator;
        private readonly ILogger<SetupAccountsHostedService> _logger;
        private Timer _timer;

        public SetupAccountsHostedService(IMediator mediator, ILogger<SetupAccountsHostedService> logger)
        {
            _mediator = mediator;
            _logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            _timer = new Timer(SetupAccounts, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(TIMER_INTERVAL_RUN_ONCE));
            _logger.LogInformation("SetupAccountsHostedService started.");
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _timer?.Change(TIMER_INTERVAL_RUN_ONCE, 0);
            _logger.LogInformation("SetupAccountsHostedService stopped.");
            return Task.CompletedTask;
        }

        private void SetupAccounts(object state)
        {
            // Blocks the timer thread until the command completes; an exception from it is
            // logged here.
            try
            {
                _mediator.Send(new SetupAccountsCommand()).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Account setup failed.");
            }
        }
    }
}
