namespace Melvimex.Extensions.Logging;

using System.Collections.Generic;
using Microsoft.Extensions.Logging;

/// <summary>
/// One log entry as handed to the backend: its level, its formatted message and the key/value
/// pairs of its state and scopes (an account in the state stands under "Account").
/// </summary>
public class LoggingEvent
{
    public LoggingEvent(LogLevel logLevel, string message, Dictionary<string, object> properties)
    {
        LogLevel = logLevel;
        Message = message;
        Properties = properties;
    }

    public LogLevel LogLevel { get; }

    public string Message { get; }

    public Dictionary<string, object> Properties { get; }
}
