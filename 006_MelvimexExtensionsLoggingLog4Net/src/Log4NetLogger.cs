/*
 * Adapts the Microsoft logging interface to log4net. Each enabled call is turned into a log4net
 * event by the options' event factory and handed to a queue, so the file write happens off the
 * calling thread. Scopes pushed through BeginScope live in the external scope provider, which the
 * factory reads later when it builds the event.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using System;
using log4net.Core;
using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Logging.Log4Net.Entities;

internal class Log4NetLogger : Microsoft.Extensions.Logging.ILogger
{
    private readonly IExternalScopeProvider _externalScopeProvider;
    private readonly ITelemetryScopeProvider _telemetryScopeProvider;
    private readonly ILog4NetLoggingQueue _log4NetLoggingQueue;
    private readonly IMessageFormatter _messageFormatter;
    private readonly ISensitiveDataProcessor _sensitiveDataProcessor;
    private readonly log4net.Core.ILogger _logger;

    public Log4NetLogger(
        IExternalScopeProvider externalScopeProvider,
        ITelemetryScopeProvider telemetryScopeProvider,
        ILog4NetLoggingQueue log4NetLoggingQueue,
        IMessageFormatter messageFormatter,
        ISensitiveDataProcessor sensitiveDataProcessor,
        Log4NetLoggerProviderOptions options
        )
    {
        // The scope provider is validated first because it is handed to the telemetry provider a
        // few lines below.
        _externalScopeProvider = externalScopeProvider ?? throw new ArgumentNullException(nameof(externalScopeProvider));
        _telemetryScopeProvider = telemetryScopeProvider;
        _log4NetLoggingQueue = log4NetLoggingQueue;
        _messageFormatter = messageFormatter;
        _sensitiveDataProcessor = sensitiveDataProcessor;

        _telemetryScopeProvider.SetScopeProvider(_externalScopeProvider);

        // Each logger writes under the log4net logger named after its category, which reaches the
        // appender the provider puts on the root.
        _logger = log4net.LogManager.GetLogger(options.CategoryName).Logger;
        Options = options;
    }

    internal Log4NetLoggerProviderOptions Options { get; }

    public IDisposable BeginScope<TState>(TState state) => _externalScopeProvider.Push(state);

    public bool IsEnabled(LogLevel logLevel)
    {
        Level level = Options.LogLevelTranslator.TranslateLogLevel(logLevel);

        // Level filtering is delegated to log4net, so the root level set from MinimumLogLevel
        // decides. The null branch answers false for None and throws for any other level.
        return level != null
            ? _logger.IsEnabledFor(level)
            : logLevel switch
            {
                LogLevel.None => false,
                _ => throw new ArgumentOutOfRangeException(nameof(logLevel)),
            };
    }

    public void Log<TState>(
        LogLevel logLevel,
        EventId eventId,
        TState state,
        Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        // This check runs before the formatter is invoked, so disabled levels cost no message
        // formatting.
        if (!IsEnabled(logLevel))
        {
            return;
        }

        EnsureValidFormatter(formatter);

        _telemetryScopeProvider?.Add();

        var messageCandidate = new MessageCandidate<TState>(logLevel, eventId, state, exception, formatter);

        LoggingEvent loggingEvent = Options.LoggingEventFactory
            .CreateLoggingEvent(
                in messageCandidate,
                _logger,
                Options,
                _messageFormatter,
                _sensitiveDataProcessor,
                _externalScopeProvider);

        // The factory returns null when the level is missing or when there is neither message text
        // nor an exception; such calls are dropped.
        if (loggingEvent == null)
        {
            return;
        }

        _log4NetLoggingQueue.Log(loggingEvent);
    }

    private static void EnsureValidFormatter<TState>(Func<TState, Exception?, string> formatter)
    {
        if (formatter == null)
        {
            throw new ArgumentNullException(nameof(formatter));
        }
    }
}
