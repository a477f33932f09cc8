/*
 * Runs a background loop that, every five seconds, tries to add the email addresses of the known
 * accounts to the telemetry scope options. The loop ends after the first success or when the host
 * stops. Exceptions are logged and the loop retries.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using System.Threading.Tasks;

using Melvimex.Accounts;
using Melvimex.Extensions.Logging;

namespace Melvimex.OfficePlugin.Logging;

public class TelemetryOptionsEnricherHostedService : BackgroundService
{
    /// <summary>
    /// Seconds, because it is passed to TimeSpan.FromSeconds.
    /// </summary>
    private const int TIMER_INTERVAL = 5;

    private readonly IOptions<TelemetryScopeProviderOptions> _telemetryScopeProviderOptions;
    private readonly ILogger<TelemetryOptionsEnricherHostedService> _logger;
    private readonly IAccountFragmentStore _accountFragmentStore;

    public TelemetryOptionsEnricherHostedService(
        ILogger<TelemetryOptionsEnricherHostedService> logger,
        IAccountFragmentStore accountFragmentStore,
        IOptions<TelemetryScopeProviderOptions> telemetryScopeProviderOptions)
    {
        _logger = logger;
        _accountFragmentStore = accountFragmentStore;
        _telemetryScopeProviderOptions = telemetryScopeProviderOptions;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation($"{nameof(TelemetryOptionsEnricherHostedService)} started.");

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var successfullySendEmailAddresses = EnrichTelemetryOptions();

                if (successfullySendEmailAddresses)
                {
                    break;
                }

                // The continue still passes through the finally block, so a failed attempt waits
                // before retrying.
                continue;
            }
            catch (Exception e)
            {
                _logger.LogError(e);
            }
            finally
            {
                // The finally block runs on success, retry and exception alike, so the loop waits
                // once more even after the break. Stopping during the wait ends ExecuteAsync with
                // an OperationCanceledException.
                await Task.Delay(TimeSpan.FromSeconds(TIMER_INTERVAL), stoppingToken);
            }
        }
    }

    private bool EnrichTelemetryOptions()
    {
        // No account fragments yet returns false, so the loop tries again after the delay.
        if (_accountFragmentStore.AccountFragments.Any() == false)
        {
            return false;
        }

        // The original addresses are joined with a comma and a space, so two accounts give "first,
        // second" under a single key.
        _telemetryScopeProviderOptions.Value.Properties.Add("EmailAddresses", string.Join(", ", _accountFragmentStore.AccountFragments.Select(a => a.EmailAddress.Original)));

        return true;
    }
}
