/*
 * Creates one MelvimexApiLogger per category and gives every logger the same shared pieces: the
 * current options, the scope provider set by the logging factory, the optional telemetry scope
 * provider, the sensitive-data processor and the backend client. The client is created on the
 * first read of Client, under a lock. Until SetScopeProvider runs, the null scope provider is
 * used, so entries carry no scope properties. Dispose releases the client only if it was created.
 */
namespace Melvimex.Extensions.Logging.MelvimexApi;

using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Api;
using Melvimex.Extensions.Logging.Log4Net;
using Melvimex.Extensions.Logging.Log4Net.Scope;

/// <summary>
/// Sends log entries at or above <see cref="MelvimexApiLoggerProviderOptions.MinimumLogLevel"/> to
/// the backend through <see cref="IMelvimexApiLoggingClient"/>. The "MelvimexApi" alias lets a
/// Logging:MelvimexApi configuration section set level filters for this provider.
/// </summary>
[ProviderAlias("MelvimexApi")]
internal class MelvimexApiLoggerProvider : ILoggerProvider, ISupportExternalScope
{
    /// <summary>
    /// Keyed by category name, so GetOrAdd returns the same logger when a name repeats.
    /// </summary>
    private readonly ConcurrentDictionary<string, MelvimexApiLogger> _loggers = new();
    private readonly IServiceProvider _serviceProvider;
    private readonly ITelemetryScopeProvider? _telemetryScopeProvider;
    private readonly ISensitiveDataProcessor _sensitiveDataProcessor;
    private readonly IOptionsMonitor<MelvimexApiLoggerProviderOptions> _options;
    /// <summary>
    /// Guards the lazy creation of _client, so loggers that send their first entries at the same
    /// time resolve it once.
    /// </summary>
    private readonly object _clientLock = new();
    private IMelvimexApiLoggingClient? _client;
    private bool _disposedValue;

    /// <summary>
    /// Starts as the null provider, so BeginScope and ForEachScope work before the factory calls
    /// SetScopeProvider.
    /// </summary>
    public IExternalScopeProvider ExternalScopeProvider { get; private set; } = NullScopeProvider.Instance;

    /// <summary>
    /// The client is resolved on the first entry sent, not here: it needs the API services, and
    /// those take loggers themselves.
    /// </summary>
    public MelvimexApiLoggerProvider(
        IServiceProvider serviceProvider,
        ISensitiveDataProcessor sensitiveDataProcessor,
        IOptionsMonitor<MelvimexApiLoggerProviderOptions> options)
    {
        _serviceProvider = serviceProvider;
        // GetService returns null when no telemetry scope provider is registered, and loggers then
        // skip the telemetry step through their null-conditional call.
        _telemetryScopeProvider = serviceProvider.GetService<ITelemetryScopeProvider>();
        _sensitiveDataProcessor = sensitiveDataProcessor;
        _options = options ?? throw new ArgumentNullException(nameof(options));
    }

    /// <summary>
    /// Read through IOptionsMonitor on each access, so a changed MinimumLogLevel applies to the
    /// next IsEnabled check without recreating the loggers.
    /// </summary>
    internal MelvimexApiLoggerProviderOptions Options => _options.CurrentValue;

    internal ITelemetryScopeProvider? TelemetryScopeProvider => _telemetryScopeProvider;

    internal ISensitiveDataProcessor SensitiveDataProcessor => _sensitiveDataProcessor;

    internal IMelvimexApiLoggingClient Client
    {
        get
        {
            lock (_clientLock)
            {
                // GetRequiredService throws when no client is registered. Loggers read Client
                // inside their send try block, so that failure ends up in debug output and the
                // entry is lost.
                return _client ??= _serviceProvider.GetRequiredService<IMelvimexApiLoggingClient>();
            }
        }
    }

    public ILogger CreateLogger(string categoryName) =>
        _loggers.GetOrAdd(categoryName, _ => new MelvimexApiLogger(this));

    public void SetScopeProvider(IExternalScopeProvider scopeProvider)
    {
        ExternalScopeProvider = scopeProvider;
    }

    public void Dispose()
    {
        if (!_disposedValue)
        {
            // The disposed flag makes a second Dispose do nothing.
            _client?.Dispose();
            _loggers.Clear();
            _disposedValue = true;
        }
    }
}
