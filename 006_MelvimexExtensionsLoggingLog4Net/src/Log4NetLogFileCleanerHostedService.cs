namespace Melvimex.Extensions.Logging.Log4Net;

using System.IO;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

/// <summary>
/// Deletes rotated files beside the configured log file once they are older than LogFileKeepPeriod.
/// </summary>
internal class Log4NetLogFileCleanerHostedService : IHostedService
{
    private readonly IOptions<Log4NetLoggerProviderOptions> _options;
    private readonly ILogger<Log4NetLogFileCleanerHostedService> _logger;
    private Timer? _timer;

    /// <summary>
    /// Initializes a new instance of the <see cref="Log4NetLogFileCleanerHostedService"/> class.
    /// </summary>
    /// <param name="options">The options.</param>
    /// <param name="logger">The logger.</param>
    public Log4NetLogFileCleanerHostedService(
        IOptions<Log4NetLoggerProviderOptions> options,
        ILogger<Log4NetLogFileCleanerHostedService> logger)
    {
        _options = options;
        _logger = logger;
    }

    /// <summary>
    /// Triggered when the application host is ready to start the service.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // A zero due time runs the first cleanup immediately, then every 24 hours.
        _timer = new Timer(CleanupLogFiles, null, TimeSpan.FromSeconds(0), TimeSpan.FromDays(1));

        _logger.LogInformation("Log4NetLogFileCleanerHostedService started.");

        return Task.CompletedTask;
    }

    /// <summary>
    /// Triggered when the application host is performing a graceful shutdown.
    /// </summary>
    /// <param name="cancellationToken">Indicates that the shutdown process should no longer be graceful</param>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        // Stops further ticks. A pass already running is not waited for.
        _timer?.Change(Timeout.Infinite, 0);

        _logger.LogInformation("Log4NetLogFileCleanerHostedService stopped.");

        return Task.CompletedTask;
    }

    private void CleanupLogFiles(object? state)
    {
        try
        {
            var directory = Path.GetDirectoryName(_options.Value.LogFilePath);
            var activeLogFileName = Path.GetFileName(_options.Value.LogFilePath);
            if (Directory.Exists(directory))
            {
                foreach (var logFilePath in Directory.GetFiles(directory, activeLogFileName + ".*"))
                {
                    // The active file is skipped explicitly in case the pattern also matches it.
                    if (!Path.GetFileName(logFilePath).Equals(activeLogFileName))
                    {
                        DeleteFile(logFilePath);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed so the timer callback never throws, and the next
            // daily pass tries again.
            _logger.LogError(ex.Message, ex);
        }
    }

    private void DeleteFile(string filePath)
    {
        try
        {
            // Only files whose suffix after "<LogFilePath>." parses as a date are candidates. All
            // others are left in place.
            var logFilePathCreated = filePath.Replace(_options.Value.LogFilePath + ".", string.Empty);
            // With the default keep period of zero, any dated file in the past qualifies.
            if (DateTime.TryParse(logFilePathCreated, out DateTime dateTime)
                && DateTime.UtcNow - dateTime > _options.Value.LogFileKeepPeriod)
            {
                File.Delete(filePath);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message, ex);
        }
    }
}
