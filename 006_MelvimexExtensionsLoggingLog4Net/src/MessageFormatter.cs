namespace Melvimex.Extensions.Logging.Log4Net;

using log4net.Core;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;

internal class MessageFormatter : IMessageFormatter
{
    private readonly IOptionsMonitor<Log4NetLoggerProviderOptions> _options;

    public MessageFormatter(IOptionsMonitor<Log4NetLoggerProviderOptions> options)
    {
        _options = options;
    }

    /// <summary>
    /// The out value is null whenever the result is false. Mode is read on every call, so option
    /// changes apply at once.
    /// </summary>
    public bool TryFormat(string message, LoggingEvent loggingEvent, [NotNullWhen(true)] out string? formattedMessage)
    {
        formattedMessage = null;

        switch (_options.CurrentValue.Mode)
        {
            case Log4NetLoggerMode.Text:
                formattedMessage = FormatText(
                    message,
                    loggingEvent.LoggerName,
                    (string)loggingEvent.Properties["CallerType"],
                    (string)loggingEvent.Properties["CallerMemberName"],
                    (string)loggingEvent.Properties["CallerLineNumber"],
                    (string)loggingEvent.Properties["ThreadId"]);

                return true;

            default:
                return false;
        }
    }

    private string FormatText(
        string? message,
        string categoryName,
        string? callerType,
        string? callerMemberName,
        string? callerLineNumber,
        string? threadId)
    {
        var formattedMessage = string.Empty;
        try
        {
            // Message
            if (!string.IsNullOrEmpty(message))
            {
                formattedMessage += message + " :: ";
            }

            var caller = FormatCaller(categoryName, callerType, callerMemberName);
            if (!string.IsNullOrEmpty(caller))
            {
                formattedMessage += caller;
            }

            if (!string.IsNullOrEmpty(callerLineNumber))
            {
                formattedMessage += " in line " + callerLineNumber;
            }

            if (!string.IsNullOrEmpty(threadId))
            {
                formattedMessage += " on thread " + threadId;
            }

            // If nothing followed the message, the trailing separator would remain, so the plain
            // message is used instead. With an empty message and no caller data, the result is the
            // empty string.
            if (formattedMessage.EndsWith(" :: "))
            {
                // No caller, just show message.
                formattedMessage = message;
            }
        }
        catch
        {
            // On failure the plain message is returned if there is one; otherwise the result is
            // whatever was built so far.
            if (!string.IsNullOrEmpty(message))
            {
                formattedMessage = message;
            }
        }

        return formattedMessage;
    }

    private string FormatCaller(string categoryName, string? callerType, string? callerMemberName)
    {
        var caller = string.Empty;

        // The category is cut to its last segment and skipped when it equals the caller type.
        // Category App.Services.Worker with type Worker gives "Worker.Run()", while type Helper
        // gives "Worker.Helper.Run()".
        var friendlyCategoryName = FormatCategoryName(categoryName);
        if (friendlyCategoryName != callerType)
        {
            caller += friendlyCategoryName;
        }

        if (!string.IsNullOrEmpty(callerType))
        {
            if (!string.IsNullOrEmpty(caller))
            {
                caller += ".";
            }

            caller += callerType;
        }

        if (!string.IsNullOrEmpty(callerMemberName))
        {
            if (!string.IsNullOrEmpty(caller))
            {
                caller += ".";
            }

            caller += callerMemberName + "()";
        }

        return caller;
    }

    private string? FormatCategoryName(string categoryName)
    {
        if (string.IsNullOrWhiteSpace(categoryName))
        {
            return default;
        }

        if (categoryName.Any(c => c.Equals('.')))
        {
            return categoryName.Substring(categoryName.LastIndexOf(".") + 1);
        }

        return categoryName;
    }
}
