namespace Melvimex.Extensions.Logging.Log4Net;

/// <summary>
/// The output format of the log file.
/// </summary>
public enum Log4NetLoggerMode
{
    /// <summary>
    /// One CSV row per event, written by <see cref="CsvLayout"/>.
    /// </summary>
    Csv,

    /// <summary>
    /// Plain text lines following <see cref="Log4NetLoggerProviderOptions.ConversionPattern"/>.
    /// </summary>
    Text,
}
