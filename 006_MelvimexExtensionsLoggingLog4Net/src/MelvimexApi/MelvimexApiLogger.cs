namespace Melvimex.Extensions.Logging.MelvimexApi;

using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

/// <summary>
/// Turns each entry into a <see cref="LoggingEvent"/> and hands it to the backend logging client.
/// The state's and the scopes' key/value pairs become its properties.
/// </summary>
internal class MelvimexApiLogger : ILogger
{
    private const string OriginalFormat = "{OriginalFormat}";

    /// <summary>
    /// Set while an entry is being sent, so entries the client logs on the same thread are not
    /// sent again.
    /// </summary>
    [ThreadStatic]
    private static bool _sending;

    private readonly MelvimexApiLoggerProvider _provider;

    public MelvimexApiLogger(MelvimexApiLoggerProvider provider)
    {
        _provider = provider;
    }

    public IDisposable BeginScope<TState>(TState state) => _provider.ExternalScopeProvider.Push(state);

    public bool IsEnabled(LogLevel logLevel) =>
        logLevel != LogLevel.None && logLevel >= _provider.Options.MinimumLogLevel;

    public void Log<TState>(
        LogLevel logLevel,
        EventId eventId,
        TState state,
        Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel) || _sending)
        {
            return;
        }

        if (formatter == null)
        {
            throw new ArgumentNullException(nameof(formatter));
        }

        var message = formatter(state, exception);
        if (string.IsNullOrEmpty(message) && exception == null)
        {
            return;
        }

        _provider.TelemetryScopeProvider?.Add();

        var properties = new Dictionary<string, object>();
        _provider.ExternalScopeProvider.ForEachScope((scope, props) => AddProperties(scope, props), properties);
        AddProperties(state, properties);

        var loggingEvent = new LoggingEvent(
            logLevel,
            _provider.SensitiveDataProcessor.Process(string.IsNullOrEmpty(message) ? exception!.Message : message),
            properties);

        _sending = true;
        try
        {
            _provider.Client.Send(loggingEvent);
        }
        catch (Exception ex)
        {
            // A backend that can't be reached must not break the code that logs.
            System.Diagnostics.Debug.WriteLine($"MelvimexApiLogger => Send failed: {ex.Message}");
        }
        finally
        {
            _sending = false;
        }
    }

    private static void AddProperties(object? scope, Dictionary<string, object> properties)
    {
        if (scope is IEnumerable<KeyValuePair<string, object>> pairs)
        {
            foreach (var pair in pairs)
            {
                if (pair.Key != OriginalFormat && pair.Value != null)
                {
                    properties[pair.Key] = pair.Value;
                }
            }
        }
    }
}
