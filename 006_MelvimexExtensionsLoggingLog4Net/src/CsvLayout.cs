/*
 * Renders each log4net event as one CSV row of nine quoted, semicolon-separated columns, and sets
 * a header row that names the same columns. Format walks the fixed field list in order and asks
 * GetFieldValue for each value. GetFieldValue reads either the log4net event itself or a trailer
 * of six pipe-separated values that GetProperties cuts from the end of the rendered message. When
 * that trailer is absent or has another count, the caller columns come from event properties
 * instead. The provider calls ActivateOptions right after construction, so exception text stays
 * inside the row.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using System.IO;
using log4net.Layout;

// NOSONAR  = Will not be shown in detailed analysis. More than 120 lines of code and over 7 methods.
internal class CsvLayout : LayoutSkeleton
{
    // NOSONAR
    private const string SEPARATOR = ";";

    // NOSONAR
    private const string FIELDS = "TimeStamp;Level;Message;Logger;Class;Method;Line;Thread;Exception";

    // NOSONAR
    private const string HEADER = "\"TimeStamp\";\"Level\";\"Message\";\"Logger\";\"Class\";\"Method\";\"Line\";\"Thread\";\"Exception\"\n";

    /// <summary>
    /// The column order of every row comes from this array, and it must match HEADER position by
    /// position.
    /// </summary>
    private readonly string[] _fields = FIELDS.Split(SEPARATOR[0]);

    public CsvLayout() =>
        // Set the headers information
        Header = HEADER;

    // NOSONAR
    public override void ActivateOptions() =>
        // Need to set this property as the default is to throw an exception
        IgnoresException = false;

    // NOSONAR
    public override void Format(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
    {
        // Validate input
        if (writer is null)
        {
            throw new ArgumentNullException(nameof(writer));
        }

        // Get the properties
        var properties = GetProperties(loggingEvent);

        // Get the last element of fields
        var lastField = _fields.Length - 1;

        // Format output
        var builder = new System.Text.StringBuilder();
        for (var i = 0; i < _fields.Length; i++)
        {
            var field = _fields[i];
            var value = string.Empty;
            // A field whose lookup throws is written as an empty quoted column, so one bad field
            // does not abort the whole row.
            try
            {
                // Try to get the field value
                value = GetFieldValue(field, loggingEvent, properties);
            }
            catch
            {
                // Gulp
            }

            // Quotes inside a value are doubled per CSV rules, so He said "hi" is written as "He
            // said ""hi""".
            builder.Append('\"');
            builder.Append(value.Replace("\"", "\"\""));
            builder.Append('\"');

            // There is no separator after the ninth column, so each row has exactly eight
            // semicolons between its quoted values.
            if (i < lastField)
            {
                builder.Append(SEPARATOR);
            }
        }

        writer.WriteLine(builder.ToString());
    }

    /// <summary>
    /// Maps a field name to its text. The properties array is null when the message carried no
    /// six-part trailer, and each caller-related getter then falls back to the event's own
    /// properties.
    /// </summary>
    public string GetFieldValue(
        string field,
        log4net.Core.LoggingEvent loggingEvent,
        string?[] properties)
    {
        if (loggingEvent is null)
        {
            throw new ArgumentNullException(nameof(loggingEvent));
        }

        string value;
        switch (field)
        {
            case "TimeStamp":
                value = GetTimeStampValue(loggingEvent, properties!);
                break;

            case "Message":
                value = GetMessageValue(loggingEvent, properties);
                break;

            case "Logger":
                value = loggingEvent.LoggerName!;
                break;

            case "Level":
                value = loggingEvent.Level.Name!;

                break;
            case "Class":
                value = GetClassValue(loggingEvent, properties)!;
                break;
            case "Method":
                value = GetMethodValue(loggingEvent, properties)!;

                break;
            case "Exception":
                // Line breaks are stripped so a stack trace cannot split one event across several
                // CSV rows.
                value = loggingEvent.GetExceptionString().Replace("\n", string.Empty).Replace("\r", string.Empty);

                break;
            case "Line":
                value = GetLineValue(loggingEvent, properties)!;

                break;
            case "Thread":
                value = GetThreadValue(loggingEvent, properties)!;

                break;
            default:
                // A name outside the fixed set is looked up as an event property, giving an empty
                // string when it is missing.
                value = loggingEvent.LookupProperty(field)?.ToString() ?? string.Empty;

                break;
        }

        return value ?? string.Empty;
    }

    private string?[] GetProperties(log4net.Core.LoggingEvent loggingEvent)
    {
        var properties = new string?[0];

        // Message includes trailer of custom properties.
        var message = loggingEvent.RenderedMessage;
        // Only the last bracketed group counts, and only when the message ends with ']'. For "Done
        // [t|12|a|Run|Worker|7]" the split yields t, 12, a, Run, Worker, 7, and indexes 0, 1, 3, 4
        // and 5 feed the time stamp, line, method, class and thread columns.
        if (message.Contains('[')
            && message.EndsWith("]"))
        {
            properties = message
                .Substring(message.LastIndexOf('['))
                .Trim(new[] { '[', ']' })
                .Split(new[] { '|' });
        }

        // Any count other than six turns into null, so callers fall back to event data. This
        // includes the empty array left when no trailer exists.
        return properties.Length != 6 ? null : properties;
    }

    /// <summary>
    /// With a trailer, the message column drops everything from the last '[' onward; the example
    /// above becomes "Done".
    /// </summary>
    private string GetMessageValue(log4net.Core.LoggingEvent loggingEvent, string?[]? properties) =>
        properties == null
            ? loggingEvent.RenderedMessage
            : loggingEvent.RenderedMessage.Substring(0, loggingEvent.RenderedMessage.LastIndexOf("[")).Trim();

    /// <summary>
    /// Without a trailer, the event time is written with millisecond precision and the UTC offset.
    /// </summary>
    private string GetTimeStampValue(log4net.Core.LoggingEvent loggingEvent, string?[]? properties) =>
        properties == null
            ? loggingEvent.TimeStamp.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz")
            : properties[0]!;

    private string? GetLineValue(log4net.Core.LoggingEvent loggingEvent, string?[]? properties) =>
        properties == null
            ? (string?)loggingEvent.Properties["CallerLineNumber"]
            : properties[1];

    private string? GetMethodValue(log4net.Core.LoggingEvent loggingEvent, string?[]? properties) =>
        properties == null
            ? (string?)loggingEvent.Properties["CallerMemberName"]
            : properties[3];

    private string? GetClassValue(log4net.Core.LoggingEvent loggingEvent, string?[]? properties) =>
        properties == null
            ? (string?)loggingEvent.Properties["CallerType"]
            : properties[4];

    private string? GetThreadValue(log4net.Core.LoggingEvent loggingEvent, string?[]? properties) =>
        properties == null
            ? (string?)loggingEvent.Properties["ThreadId"]
            : properties[5];
}
