namespace Melvimex.Extensions.Logging.MelvimexApi;

using Microsoft.Extensions.Logging;

/// <summary>
/// Options for configuring the <see cref="MelvimexApiLoggerProvider" />.
/// </summary>
public class MelvimexApiLoggerProviderOptions
{
    /// <summary>
    /// Gets or sets the minimum log level sent to the backend.
    /// </summary>
    public LogLevel MinimumLogLevel { get; set; } = LogLevel.Warning;
}
