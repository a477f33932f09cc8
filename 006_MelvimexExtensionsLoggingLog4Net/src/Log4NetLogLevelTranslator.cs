/*
 * Maps Microsoft.Extensions.Logging levels to log4net levels one to one; None and any unlisted
 * value become Level.Off.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using log4net.Core;
using Microsoft.Extensions.Logging;

internal sealed class Log4NetLogLevelTranslator
{
    public Level TranslateLogLevel(LogLevel logLevel) => logLevel switch
    {
        LogLevel.Critical => Level.Critical,
        LogLevel.Debug => Level.Debug,
        LogLevel.Error => Level.Error,
        LogLevel.Information => Level.Info,
        LogLevel.Warning => Level.Warn,
        LogLevel.Trace => Level.Trace,
        _ => Level.Off
    };
}
