/*
 * Builds the text that reporters write after a synchronization run. Subclasses pass in the run's
 * UpdateResults, the status and error logs and the progress object. They get back a one-line
 * summary, a multi-line summary that depends on whether the run hit a fatal error, a single
 * formatted log line, or the log entries picked and ordered by the reporting settings. The profile
 * name and event filter come from the settings held by the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    internal class ReportingBase : WorkerBase
    {
        public ReportingBase(SyncSettings settings, TypeRegistery factories)
            : base(settings, factories)
        { }

        /// <summary>
        /// Produces one line with the current time, product version, total, succeeded and failed
        /// mutation counts, and the number of entries in errorLog, fatal or not.
        /// </summary>
        protected string CreateShortSummary(UpdateResults results, List<ProgressErrorLogData> errorLog, ISyncProgress progress)
        {
            return $"{DateTimeOffset.Now} - Synctool version {SyncGlobalConstants.ProductVersion} - Summary: Synchronization of {results.TotalCount} mutations finished. {results.TotalSuccess} succeeded; {results.TotalFailed} errors. There are {errorLog.Count} other error messages.";
        }

        protected string CreateSummary(UpdateResults results, List<ProgressErrorLogData> errorLog, ISyncProgress progress)
        {
            StringBuilder reportBuilder = new StringBuilder();


            // HasFatalError chooses between listing outcome counts for each category and listing
            // the fatal errors.
            if (!progress.HasFatalError)
            {
                reportBuilder.AppendLine($@"The synchronization with profile: {_settings.ProfileName} on {DateTimeOffset.Now} with Synctool version {SyncGlobalConstants.ProductVersion} was SUCCESSFUL and completed the following tasks:");

                // A category gets a line only when its count is nonzero, and all success lines
                // come before all failure lines. With 3 added users of which 1 failed, the report
                // shows "Users created: 2" here and "Users FAILED to be created: 1" further down.
                // A run with no mutations yields just the header line.
                if (results.AddedUsers.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tUsers created: {results.AddedUsers.Count(u => u.Success)}");

                if (results.AddedGroups.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts created: {results.AddedGroups.Count(u => u.Success)}");

                if (results.UpdatedUsers.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tUsers updated: {results.UpdatedUsers.Count(u => u.Success)}");

                if (results.UpdatedGroups.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts updated: {results.UpdatedGroups.Count(u => u.Success)}");

                if (results.DisabledUsers.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tUsers disabled: {results.DisabledUsers.Count(u => u.Success)}");

                if (results.DisabledGroups.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts disabled: {results.DisabledGroups.Count(u => u.Success)}");

                if (results.RemovedUsers.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tUsers permanently deleted: {results.RemovedUsers.Count(u => u.Success)}");

                if (results.RemovedGroups.Any(u => u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts permanently deleted: {results.RemovedGroups.Count(u => u.Success)}");

                if (results.AddedUsers.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tUsers FAILED to be created: {results.AddedUsers.Count(u => !u.Success)}");

                if (results.AddedGroups.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts FAILED to be created: {results.AddedGroups.Count(u => !u.Success)}");

                if (results.UpdatedUsers.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tUsers FAILED to be updated: {results.UpdatedUsers.Count(u => !u.Success)}");

                if (results.UpdatedGroups.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts FAILED to be updated: {results.UpdatedGroups.Count(u => !u.Success)}");

                if (results.DisabledUsers.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tUsers FAILED to be disabled: {results.DisabledUsers.Count(u => !u.Success)}");

                if (results.DisabledGroups.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts FAILED to be disabled: {results.DisabledGroups.Count(u => !u.Success)}");

                if (results.RemovedUsers.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tUsers permanently FAILED to be deleted: {results.RemovedUsers.Count(u => !u.Success)}");

                if (results.RemovedGroups.Any(u => !u.Success))
                    reportBuilder.AppendLine($"\tFunctional accounts permanently FAILED to be deleted: {results.RemovedGroups.Count(u => !u.Success)}");
            }
            else
            {
                // Unlike the success header, this one does not include the product version.
                reportBuilder.AppendLine($@"The synchronization with profile: {_settings.ProfileName} on {DateTimeOffset.Now}  was UNSUCCESSFUL due to the following error(s):");
                // Only entries flagged Fatal are listed, so non-fatal errors from the same run do
                // not appear in this report.
                errorLog.Where(e => e.Fatal).ForEach(e =>
                {
                    // The event id is written as an int, followed by Details, which an
                    // interpolated null renders as an empty string.
                    reportBuilder.AppendLine($"\t{e.Message} ({(int)e.EventId}) {e.Details}");
                });
            }

            return reportBuilder.ToString();
        }

        protected string FormatLog(ProgressLogData data)
        {
            // Error entries are tagged [ERROR] and get their Details in parentheses only when
            // Details is non-null. Every other entry is tagged [INFO]. Unlike CreateSummary, this
            // interpolates the event id without an int cast.
            if (data is ProgressErrorLogData error)
            {
                return $@"[ERROR] - {error.Message}{(error.Details != null ? @" (" + error.Details + ")" : "")} - [{error.EventId}] - [{error.Date}]";
            }
            else return $@"[INFO] - {data.Message} - [{data.EventId}] - [{data.Date}]";
        }

        protected IEnumerable<ProgressLogData> GetLogs(List<ProgressLogData> statusLog, List<ProgressErrorLogData> errorLog)
        {
            // Merges both logs and keeps only entries whose EventId appears in EventsToReport; a
            // null list reports nothing. Results are sorted by OrderId descending, with ties
            // broken by Date ascending. The query is lazy, so the lists are read when the result
            // is enumerated, not when this method returns.
            return statusLog.Concat(errorLog).Where(e => (_settings.ReportingSettings.EventsToReport?.Contains(e.EventId) ?? false)).OrderByDescending(e => e.OrderId).ThenBy(e => e.Date);
        }
    }
}
