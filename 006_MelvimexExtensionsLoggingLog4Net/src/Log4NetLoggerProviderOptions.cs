namespace Melvimex.Extensions.Logging.Log4Net;

using Microsoft.Extensions.Logging;

/// <summary>
/// Options for configuring the <see cref="Log4NetLoggerProvider" />.
/// </summary>
public class Log4NetLoggerProviderOptions
{
    /// <summary>
    /// Gets or sets the log file path.
    /// </summary>
    public string LogFilePath { get; set; }

    /// <summary>
    /// Gets or sets the minimum log level.
    /// Any log level above the specified log level will be logged. For example, if Warning is specified, Critical, Error, and Warning messages will be logged.
    /// This also overrides logging level filtering.
    /// </summary>
    public LogLevel MinimumLogLevel { get; set; } = LogLevel.Debug;

    /// <summary>
    /// Get or sets the mode for the output. Default is csv.
    /// </summary>
    public Log4NetLoggerMode Mode { get; set; } = Log4NetLoggerMode.Csv;

    /// <summary>
    /// Get the log file keep period.
    /// </summary>
    public TimeSpan LogFileKeepPeriod { get; set; }

    /// <summary>
    /// This value used if <see cref="Mode"/> is Text.
    /// Gets or sets the conversion pattern.
    /// Default value is "%date{yyyy-MM-ddTHH:mm:ss.fffzzz} %level- %message%newline"
    /// </summary>
    public string ConversionPattern { get; set; } = "%date{yyyy-MM-ddTHH:mm:ss.fffzzz} %level- %message%newline";

    /// <summary>
    /// Filled in per logger by the provider.
    /// </summary>
    internal string CategoryName { get; set; }

    /// <summary>
    /// Each options instance creates its own factory and translator.
    /// </summary>
    internal Log4NetLoggingEventFactory LoggingEventFactory { get; } = new();

    internal Log4NetLogLevelTranslator LogLevelTranslator { get; } = new();
}
