/*
 * Four ISyncLogger implementations and a log record type. Three of the loggers drop messages below
 * a minimum ESyncLogLevel: DebugLogger writes straight to the debugger output, MemoryLogger keeps
 * LogItem records in a bounded list, and FileLogger buffers lines in memory. FileLogger hands the
 * buffered lines to a background task that appends them to a file, and once the file passes a size
 * limit it is moved to a single backup. MultiLogger forwards each call to every wrapped logger and
 * leaves level filtering to them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Loggers
{
    public class DebugLogger : ISyncLogger
    {
        private ESyncLogLevel _minLevel;

        public DebugLogger(ESyncLogLevel minLevel)
        {
            _minLevel = minLevel;
        }

        public void Log(string message, ESyncLogLevel level)
        {
            // Relies on the ordering of ESyncLogLevel values, where a higher value passes a lower
            // minimum.
            if (level >= _minLevel)
            {
                Debug.WriteLine($"[Core-{level}]: {message}");
            }
        }

        public void LogError(string message, Exception e, ESyncLogLevel level)
        {
            if (level >= _minLevel)
            {
                Debug.WriteLine($"[Core-{level}]: {message}.\nException: {e}");
            }
        }
    }
    
    public class FileLogger : ISyncLogger, IDisposable
    {
        private readonly long _maxFileSizeBytes;
        private readonly ESyncLogLevel _minLevel;
        private readonly string _path;
        
        // buffering
        private List<string> _buffer = new List<string>();
        /// <summary>
        /// A background write is scheduled at most once per period. Lines logged in between stay in
        /// the buffer until a later Log schedules a write or Dispose flushes them.
        /// </summary>
        private TimeSpan _flushPeriod = TimeSpan.FromSeconds(5);
        private DateTimeOffset _lastWrite = DateTimeOffset.MinValue;

        /// <summary>
        /// The default size limit is 50 MiB, that is 50 × 1024 × 1024 = 52428800 bytes.
        /// </summary>
        public FileLogger(string path, ESyncLogLevel minLevel = ESyncLogLevel.Info, long maxFileSizeBytes = 52428800)
        {
            _path = path;
            _maxFileSizeBytes = maxFileSizeBytes;
            _minLevel = minLevel;
        }
        
        public void Log(string message, ESyncLogLevel level)
        {
            if (level >= _minLevel)
            {
                // _buffer is also the lock for itself and _lastWrite, because Log, PlanWrite and
                // WriteToFile can run on different threads.
                lock (_buffer)
                {
                    var data = $"{DateTimeOffset.Now:g} - {level} - {message}";
                    _buffer.Add(data);
                }

                PlanWrite();
            }
        }

        public void LogError(string message, Exception e, ESyncLogLevel level)
        {
            // Only the exception message is written, not its stack trace, and Log applies the
            // level filter.
            Log(message + " Eexeption: " + e.Message, level);
        }

        private void PlanWrite()
        {
            bool planNow = false;

            lock (_buffer)
            {
                // _lastWrite starts at MinValue, so the first logged line always schedules a
                // write. It is updated here, before the write runs, so concurrent callers in the
                // same period do not schedule a second task.
                if (DateTimeOffset.Now - _lastWrite > _flushPeriod)
                {
                    planNow = true;
                    _lastWrite = DateTimeOffset.Now;
                }
            }

            if (planNow)
            {
                Task.Factory.StartNew(WriteToFile);
            }
        }

        private void WriteToFile()
        {
            var toWrite = new List<string>();

            // The lines are copied and cleared under the lock so the lock is held briefly, and the
            // file I/O works on the copy.
            lock (_buffer)
            {
                toWrite.AddRange(_buffer);
                _buffer.Clear();
            }

            if (toWrite.Any())
            {
                // Locking on the path keeps this logger's background tasks from rotating or
                // appending at the same time.
                lock (_path)
                {
                    try
                    {
                        if (Utils.GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(_path)))
                        {
                            var fi = new FileInfo(_path);
                            // The file is moved before appending, so the live file can exceed the
                            // limit by one batch. Only one .bck copy is kept, and it replaces the
                            // previous one.
                            if (fi.Exists && fi.Length > _maxFileSizeBytes)
                            {
                                var backupFile = _path + ".bck";
                                if (File.Exists(backupFile))
                                {
                                    File.Delete(backupFile);
                                }

                                File.Move(_path, backupFile);
                            }

                            File.AppendAllLines(_path, toWrite);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void Dispose()
        {
            // Writes any still-buffered lines on the calling thread.
            WriteToFile();
            _buffer = null;
        }
    }
    
    public class LogItem
    {
        public string Details { get; private set; }
        public ESyncLogLevel Level { get; private set; }
        public string Message { get; private set; }
        public DateTimeOffset Time { get; private set; } = DateTimeOffset.Now;

        public LogItem(string message, ESyncLogLevel level)
        {
            Message = message;
            Level = level;
            Details = string.Empty;
        }

        public LogItem(string message, ESyncLogLevel level, string details)
        {
            Message = message;
            Level = level;
            Details = details;
        }
    }

    public class MemoryLogger : ISyncLogger
    {
        /// <summary>
        /// The initial capacity only presizes the list, while _maxSize is the real bound.
        /// </summary>
        private readonly List<LogItem> _logs = new List<LogItem>(4096);
        private readonly int _maxSize;
        private readonly ESyncLogLevel _minLevel;

        public IReadOnlyList<LogItem> Logs => _logs;

        public MemoryLogger(ESyncLogLevel minLevel, int maxSize = 2 * 32768)
        {
            _minLevel = minLevel;
            _maxSize = maxSize;
        }

        public void Log(string message, ESyncLogLevel level)
        {
            if (level >= _minLevel)
            {
                _logs.Add(new LogItem(message, level));
                CheckSize();
            }
        }

        public void LogError(string message, Exception e, ESyncLogLevel level)
        {
            if (level >= _minLevel)
            {
                _logs.Add(new LogItem(message, level, e?.ToString() ?? string.Empty));
                CheckSize();
            }
        }

        private void CheckSize()
        {
            // Dropping the oldest half keeps the newest entries. With the default 65536, the count
            // falls to 32768 and then grows again until the next trim.
            if (_logs.Count >= _maxSize)
            {
                // remove first half
                _logs.RemoveRange(0, _logs.Count / 2);
            }
        }
    }
    
    public class MultiLogger : ISyncLogger
    {
        internal List<ISyncLogger> _loggers;

        public MultiLogger(IEnumerable<ISyncLogger> loggers)
        {
            _loggers = loggers.ToList();
        }

        public void Log(string message, ESyncLogLevel level)
        {
            // This is List<T>.ForEach, so an exception from one logger stops delivery to the
            // loggers after it.
            _loggers.ForEach(l => l.Log(message, level));
        }

        public void LogError(string message, Exception e, ESyncLogLevel level)
        {
            _loggers.ForEach(l => l.LogError(message, e, level));
        }
    }
}
