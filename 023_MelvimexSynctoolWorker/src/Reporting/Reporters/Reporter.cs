/*
 * Runs all end-of-sync reporters over one shared, de-duplicated copy of the status and error logs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    internal class Reporter : WorkerBase, IReporter
    {
        public Reporter(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        /// <summary>
        /// The logs are de-duplicated once, then the email, file, summary and Windows event
        /// reporters run in that fixed order. Each one is awaited before the next starts, and all
        /// of them receive the same lists.
        /// </summary>
        public async Task Report(
            UpdateResults results,
            List<ProgressLogData> statusLog,
            List<ProgressErrorLogData> errorLog,
            ISyncProgress progress)
        {
            statusLog = DeduplicateLogs(statusLog).ToList();
            errorLog = DeduplicateLogs(errorLog).ToList();
            await _factories.Create<IEmailReporting>(_settings).Report(
                results: results,
                statusLog: statusLog,
                errorLog: errorLog,
                progress: progress);
            await _factories.Create<IFileReporter>(_settings).Report(
                results: results,
                statusLog: statusLog,
                errorLog: errorLog,
                progress: progress);
            await _factories.Create<ISummaryReporter>(_settings).Report(
                results: results,
                statusLog: statusLog,
                errorLog: errorLog,
                progress: progress);
            await _factories.Create<IWindowsEventsReporter>(_settings).Report(
                results: results,
                statusLog: statusLog,
                errorLog: errorLog,
                progress: progress);
        }

        /// <summary>
        /// Keeps an entry only if it is the first with its EventId and Message, so later repeats
        /// are dropped and the original order is kept. For example, [A, B, A] gives [A, B]. Each
        /// step searches the list from the start, so the cost grows with the square of the list
        /// length.
        /// </summary>
        private IEnumerable<ProgressLogData> DeduplicateLogs(List<ProgressLogData> logs)
        {
            for (var i = 0; i < logs.Count; i++)
            {
                if (logs.FindIndex(l => l.EventId == logs[i].EventId && l.Message == logs[i].Message) == i)
                {
                    yield return logs[i];
                }
            }
        }

        private IEnumerable<ProgressErrorLogData> DeduplicateLogs(List<ProgressErrorLogData> logs)
        {
            for (var i = 0; i < logs.Count; i++)
            {
                // Fatal is part of the key, so the same message reported once as fatal and once as
                // non-fatal keeps both entries.
                if (logs.FindIndex(l => l.EventId == logs[i].EventId && l.Message == logs[i].Message && l.Fatal == logs[i].Fatal) == i)
                {
                    yield return logs[i];
                }
            }
        }
    }
}
