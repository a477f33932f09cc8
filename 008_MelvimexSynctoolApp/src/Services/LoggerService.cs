/*
 * Sends every log call to whichever of a file, memory and debug logger have been added, through
 * one composite logger. The composite is rebuilt after each Add call, and the constructor builds
 * it before any logger exists. Calling an Add method again replaces the earlier logger of that
 * kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;

namespace Melvimex.Synctool.App.Services
{
    internal class LoggerService : ISyncLogger, IDisposable, ILoggerService
    {
        private DebugLogger _debugLogger;
        private FileLogger _fileLogger;
        private ISyncLogger _logger;
        private MemoryLogger _memoryLogger;

        public LoggerService()
        {
            SetLoggers();
        }

        public void AddDebugLogger(ESyncLogLevel minLevel)
        {
            _debugLogger = new DebugLogger(minLevel);
            SetLoggers();
        }

        public void AddFileLogger(string path,
        ESyncLogLevel minLevel)
        {
            // The size argument is 50 × 1024 × 1024 = 52,428,800.
            _fileLogger = new FileLogger(path, minLevel, 50L * 1024 * 1024);
            SetLoggers();
        }

        public void AddMemoryLogger(ESyncLogLevel minLevel)
        {
            _memoryLogger = new MemoryLogger(minLevel, 65536);
            SetLoggers();
        }

        void IDisposable.Dispose()
        {
            if (_fileLogger != null)
            {
                _fileLogger.Dispose();
                _fileLogger = null;
            }
        }

        public IReadOnlyList<LogItem> GetLogs()
        {
            // With no memory logger added, this returns a new empty list rather than null.
            return _memoryLogger?.Logs ?? new List<LogItem>();
        }

        void ISyncLogger.Log(string message,
                                 ESyncLogLevel level)
        {
            _logger.Log(message, level);
        }

        void ISyncLogger.LogError(string message,
                             Exception e,
                             ESyncLogLevel level)
        {
            _logger.LogError(message, e, level);
        }

        private void SetLoggers()
        {
            // Nulls are filtered out, so only loggers added so far join the composite, in file,
            // memory, debug order.
            _logger = new MultiLogger(new List<ISyncLogger>() { _fileLogger, _memoryLogger, _debugLogger }.Where(l => l != null));
        }
    }
}
