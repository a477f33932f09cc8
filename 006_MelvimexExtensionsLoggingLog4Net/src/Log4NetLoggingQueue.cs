/*
 * Decouples callers from file writes. Log only adds the event to an unbounded blocking collection.
 * One background thread, started in the constructor, takes events in arrival order and passes each
 * to the log4net logger named in it. Because it is a background thread, it does not keep the
 * process alive.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using log4net.Core;
using System.Collections.Concurrent;

internal class Log4NetLoggingQueue : ILog4NetLoggingQueue
{
    private readonly BlockingCollection<LoggingEvent> _pendingLoggingEvents;

    public Log4NetLoggingQueue()
    {
        _pendingLoggingEvents = new BlockingCollection<LoggingEvent>();
        var loggingEventLoop = new Thread(LoggingEventLoop)
        {
            Name = "Log4NetLoggingQueue Thread",
            IsBackground = true,
        };
        loggingEventLoop.Start();
    }

    public void Log(LoggingEvent loggingEvent) => _pendingLoggingEvents.Add(loggingEvent);

    private void LoggingEventLoop()
    {
        var cancellationTokenSource = new CancellationTokenSource();

        while (_pendingLoggingEvents.TryTake(out var loggingEvent, -1, cancellationTokenSource.Token))
        {
            var log = log4net.LogManager.GetLogger(loggingEvent.LoggerName).Logger;
            log.Log(loggingEvent);
        }
    }
}
