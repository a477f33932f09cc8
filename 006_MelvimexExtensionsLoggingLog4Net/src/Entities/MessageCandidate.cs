/*
 * Bundles the arguments of one log call into an immutable value, so they can be passed on together
 * as a single parameter.
 */
namespace Melvimex.Extensions.Logging.Log4Net.Entities;

using Microsoft.Extensions.Logging;

/// <summary>
/// The arguments of one ILogger.Log call, handed to the logging event factory.
/// </summary>
internal readonly struct MessageCandidate<TState>
{
    public MessageCandidate(
        LogLevel logLevel,
        EventId eventId,
        TState state,
        Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        LogLevel = logLevel;
        EventId = eventId;
        State = state;
        Exception = exception;
        Formatter = formatter;
    }

    public LogLevel LogLevel { get; }

    public EventId EventId { get; }

    public TState State { get; }

    public Exception? Exception { get; }

    /// <summary>
    /// Turns State and Exception into the message text. The struct only stores the formatter and
    /// never calls it.
    /// </summary>
    public Func<TState, Exception?, string> Formatter { get; }
}
