namespace Melvimex.Extensions.Logging.Log4Net;

using log4net.Core;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Rewrites a log message for the configured output mode.
/// </summary>
internal interface IMessageFormatter
{
    /// <summary>
    /// Returns false when the mode leaves the message as it is.
    /// </summary>
    bool TryFormat(string message, LoggingEvent loggingEvent, [NotNullWhen(true)] out string? formattedMessage);
}
