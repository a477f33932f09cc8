/*
 * Wraps another ISyncProgress and passes every call through to it, while also recording each
 * status and error report into the two lists the caller supplies. Each recorded entry carries a
 * timestamp and an order number from one counter shared by both lists, so entries from the two
 * lists can be merged back into the order they were reported. The caller owns the lists and reads
 * them after the run, for example to hand them to the reporters. The wrapper never changes what
 * the wrapped progress returns.
 */
using System;
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using System.Threading;

namespace Melvimex.Synctool.Worker.Reporting
{
    /// <summary>
    /// The cancel and fatal-error flags are read from the wrapped progress, so the wrapper holds no
    /// run state of its own apart from the counter.
    /// </summary>
    internal class ProgressLeach : ISyncProgress, IProgress<double>
    {
        public bool CanContinue => _progress.CanContinue;

        public bool HasFatalError => _progress.HasFatalError;

        public bool IsCanceled => _progress.IsCanceled;

        public ProgressLeach(
            ISyncProgress progress,
            List<ProgressLogData> statusLog,
            List<ProgressErrorLogData> errorLog)
        {
            _progress = progress;
            _statusLog = statusLog;
            _errorLog = errorLog;
        }

        public void Report(double value)
        {
            // Plain numeric progress is forwarded only and is not added to either log.
            _progress.Report(value);
        }

        public ProgressErrorLogData ReportError(string error, bool fatal, EEventId eventId, string details = null)
        {
            // Interlocked gives each report its own number even when reports arrive from several
            // threads, and the first report gets 1.
            var counter = Interlocked.Increment(ref _counter);
            // The entry is recorded before forwarding, so it stays in the log even if the wrapped
            // call throws.
            _errorLog.Add(new ProgressErrorLogData(DateTimeOffset.Now, error, details, fatal, eventId, counter));
            return _progress.ReportError(error, fatal, eventId, details);
        }

        public ProgressResourceErrorLogData ReportResourceError(
            string error,
            bool fatal,
            bool isBlockingResource,
            EEventId eventId,
            string details = null)
        {
            var counter = Interlocked.Increment(ref _counter);
            _errorLog.Add(new ProgressResourceErrorLogData(
                DateTimeOffset.Now,
                error,
                details,
                fatal,
                isBlockingResource,
                eventId:eventId,
                orderId: counter)
            );
            return _progress.ReportResourceError(
                error: error,
                fatal: fatal,
                isBlockingResource: isBlockingResource,
                eventId: eventId,
                details: details);
        }

        public ProgressLogData ReportStatus(string status, EEventId eventId, double? value = null)
        {
            var counter = Interlocked.Increment(ref _counter);
            _statusLog.Add(new ProgressLogData(DateTimeOffset.Now, status, eventId, counter));
            return _progress.ReportStatus(status, eventId, value);
        }

        private readonly List<ProgressErrorLogData> _errorLog;
        private readonly ISyncProgress _progress;
        private readonly List<ProgressLogData> _statusLog;
        /// <summary>
        /// This counter is shared by status, error and resource-error reports, so their order
        /// numbers form one increasing sequence across both lists.
        /// </summary>
        private int _counter;
    }
}
