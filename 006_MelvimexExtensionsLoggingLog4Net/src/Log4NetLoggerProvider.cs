/*
 * Connects log4net file logging to the Microsoft logging pipeline. The constructor validates the
 * options and configures the default log4net repository once: a rolling file appender on the root
 * logger, using CsvLayout or a pattern layout depending on Mode. CreateLogger returns one cached
 * Log4NetLogger per category. Each logger shares the queue, formatter and data processor, plus the
 * scope provider that was current when it was created. Disposing shuts the repository down,
 * closing its appenders.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using System;
using System.Collections.Concurrent;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Extensions.Logging.Log4Net.Scope;

[ProviderAlias("Log4Net")]
internal class Log4NetLoggerProvider : ILoggerProvider, ISupportExternalScope
{
    /// <summary>
    /// Holds one logger per category name. Under contention GetOrAdd may call the factory more than
    /// once, but only one result is stored.
    /// </summary>
    private readonly ConcurrentDictionary<string, Log4NetLogger> _loggers = new();
    private readonly ITelemetryScopeProvider _telemetryScopeProvider;
    private readonly ILog4NetLoggingQueue _log4NetLoggingQueue;
    private readonly IMessageFormatter _messageFormatter;
    private readonly ISensitiveDataProcessor _sensitiveDataProcessor;
    private bool _disposedValue;
    private ILoggerRepository _loggerRepository;
    private IOptionsMonitor<Log4NetLoggerProviderOptions> _options;

    /// <summary>
    /// Starts as a no-op provider until the logging framework hands over its own through
    /// SetScopeProvider.
    /// </summary>
    public IExternalScopeProvider ExternalScopeProvider { get; private set; } = NullScopeProvider.Instance;

    public Log4NetLoggerProvider(
        ITelemetryScopeProvider telemetryScopeProvider,
        ILog4NetLoggingQueue log4NetLoggingQueue,
        IMessageFormatter messageFormatter,
        ISensitiveDataProcessor sensitiveDataProcessor,
        IOptionsMonitor<Log4NetLoggerProviderOptions> options)
    {
        _telemetryScopeProvider = telemetryScopeProvider;
        _log4NetLoggingQueue = log4NetLoggingQueue;
        _messageFormatter = messageFormatter;
        _sensitiveDataProcessor = sensitiveDataProcessor;

        SetOptionsIfValid(options);
        ConfigureLog4NetLibrary();
    }

    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_options))]
    private void SetOptionsIfValid(IOptionsMonitor<Log4NetLoggerProviderOptions> options)
    {
        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        if (string.IsNullOrWhiteSpace(options.CurrentValue.LogFilePath))
        {
            throw new ArgumentNullException(nameof(options.CurrentValue.LogFilePath) + " is not set.");
        }

        _options = options;
        // A change of options calls ConfigureLog4NetLibrary again, but the marker checked there
        // makes that call return before the appender is touched.
        _options.OnChange(options => { ConfigureLog4NetLibrary(); });
    }

    ~Log4NetLoggerProvider()
    {
        Dispose(false);
    }

    public ILogger CreateLogger(string categoryName) => _loggers.GetOrAdd(categoryName, CreateLoggerImplementation);

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // Only managed disposal shuts log4net down; the finalizer path just marks the
                // instance as disposed.
                _loggerRepository.Shutdown();
                _loggers.Clear();
            }

            _disposedValue = true;
        }
    }

    private Log4NetLogger CreateLoggerImplementation(string categoryName)
    {
        // Only Mode, category and file path are copied from the current options, so a logger keeps
        // the Mode it was created with. All other settings take the option class defaults.
        var loggerOptions = new Log4NetLoggerProviderOptions
        {
            Mode = _options.CurrentValue.Mode,
            CategoryName = categoryName,
            LogFilePath = _options.CurrentValue.LogFilePath,
        };

        return new Log4NetLogger(
            ExternalScopeProvider,
            _telemetryScopeProvider,
            _log4NetLoggingQueue,
            _messageFormatter,
            _sensitiveDataProcessor,
            loggerOptions);
    }

    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_loggerRepository))]
    private void ConfigureLog4NetLibrary()
    {
        // The repository field is assigned before the early return, so it is set on every path, as
        // the attribute requires.
        _loggerRepository = log4net.LogManager.GetRepository();
        var logHierarchy = (Hierarchy)_loggerRepository;
        if (IsLog4NetLibraryConfigured(logHierarchy))
        {
            return;
        }

        // Csv mode writes rows through CsvLayout; any other mode uses ConversionPattern, which by
        // default prints date, level and message.
        LayoutSkeleton layoutPattern = _options.CurrentValue.Mode == Log4NetLoggerMode.Csv
            ? new CsvLayout()
            : new PatternLayout
            {
                ConversionPattern = _options.CurrentValue.ConversionPattern,
            };

        // Layouts and appenders in log4net apply their settings only after ActivateOptions is
        // called.
        layoutPattern.ActivateOptions();

        // Create appender and set basic properties
        RollingFileAppender fileAppender = new RollingFileAppender
        {
            Name = "Log4NetLoggerRollingFileAppender",
            AppendToFile = true,
            File = _options.CurrentValue.LogFilePath,
            Layout = layoutPattern,
            MaxSizeRollBackups = 2,
            MaximumFileSize = "5MB",
        };
        // Opens the file with the settings above. It rolls at 5 MB and keeps two backups, so at
        // most three files of this appender exist at once.
        fileAppender.ActivateOptions();

        // Set appender log level
        logHierarchy.Root.RemoveAllAppenders();
        // Root appenders are cleared just before this, so this is the only appender and each event
        // is written once.
        logHierarchy.Root.AddAppender(fileAppender);
        // The root level decides what log4net accepts, and Log4NetLogger.IsEnabled asks log4net,
        // so MinimumLogLevel filters every category.
        logHierarchy.Root.Level = _options.CurrentValue.LogLevelTranslator
            .TranslateLogLevel(_options.CurrentValue.MinimumLogLevel);
        logHierarchy.Configured = true;
    }

    /// <summary>
    /// Marks the hierarchy on the first call and reports false. Every later call against the
    /// default repository sees the marker and returns true.
    /// </summary>
    private bool IsLog4NetLibraryConfigured(Hierarchy hierarchy)
    {
        if (hierarchy.Properties.Contains("IsLog4NetLibraryConfigured"))
        {
            return true;
        }

        hierarchy.Properties["IsLog4NetLibraryConfigured"] = true;
        return false;
    }

    /// <summary>
    /// Loggers already cached keep the scope provider they were created with.
    /// </summary>
    public void SetScopeProvider(IExternalScopeProvider scopeProvider)
    {
        ExternalScopeProvider = scopeProvider;
    }
}
