namespace Melvimex.Extensions.Logging.Log4Net;

using log4net.Core;

/// <summary>
/// Takes logging events to be written to log4net away from the calling thread.
/// </summary>
internal interface ILog4NetLoggingQueue
{
    void Log(LoggingEvent loggingEvent);
}
