using System;
using Microsoft.Extensions.Logging;

namespace Melvimex.Extensions.Logging
{
    /// <summary>
    /// Loggers for the start-up steps that run before the application host and its logging exist
    /// (configuration providers, service registration). They write to the debug output.
    /// </summary>
    public static class PreApplicationHostLogger
    {
        private static readonly Lazy<ILoggerFactory> _loggerFactory = new Lazy<ILoggerFactory>(() =>
            LoggerFactory.Create(builder => builder.SetMinimumLevel(LogLevel.Trace).AddDebug()));

        public static ILogger<T> Instance<T>() => _loggerFactory.Value.CreateLogger<T>();
    }
}
