/*
 * Writes the sync summary and the merged, formatted event logs to a new timestamped log file, when
 * file reporting is enabled in the settings. Failures to locate or write the file are reported as
 * non-fatal errors and do not stop the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    internal class FileReporter : ReportingBase, IFileReporter
    {
        public FileReporter(SyncSettings settings, ISyncLogger logger, TypeRegistery factories) : base(settings, factories)
        {
        }

        /// <summary>
        /// The work runs synchronously. The awaited completed task only satisfies the async
        /// interface.
        /// </summary>
        public async Task Report(
            UpdateResults results,
            List<ProgressLogData> statusLog,
            List<ProgressErrorLogData> errorLog,
            ISyncProgress progress)
        {
            if (!_settings.ReportingSettings.FileReport)
            {
                _logger.Log("Not writing logs to file", ESyncLogLevel.Trace);
                return;
            }

            progress.ReportStatus("Writing events to a log file", EEventId.FileReporting);
            var reportFile = ReportFileLocation();

            // A null path means the folder could not be created or used, and the report is
            // skipped.
            if (string.IsNullOrWhiteSpace(reportFile))
            {
                progress.ReportError(
                    error: "Log file path is not accessible",
                    fatal: false,
                    eventId: EEventId.FileReportingPathError);
                return;
            }

            try
            {
                var logs = GetLogs(statusLog, errorLog);
                var logsString = logs.Select(FormatLog).Stringify(Environment.NewLine);
                var summary = CreateShortSummary(results, errorLog, progress);
                // The summary comes first, then a blank line, then one formatted log entry per
                // line, using the platform's line separator.
                File.WriteAllText(reportFile, summary + Environment.NewLine + Environment.NewLine + logsString);
            }
            catch (Exception e)
            {
                progress.ReportError(
                    error: "Log file cannot be written to",
                    fatal: false,
                    details: e.ToString(),
                    eventId: EEventId.FileReportingFileError);
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Uses the configured folder, or the folder of the current settings file when none is set.
        /// Returns null if that folder fails the create-and-permission check.
        /// </summary>
        private string ReportFileLocation()
        {
            string folder;

            if (string.IsNullOrWhiteSpace(_settings.ReportingSettings.FileReportLocation))
            {
                folder = Path.GetDirectoryName(_settings.CurrentPath);
            }
            else
            {
                folder = _settings.ReportingSettings.FileReportLocation;
            }

            if (!GeneralUtils.CreateFolderAndCheckPermissions(folder))
            {
                return null;
            }

            // Colons and slashes from the current time's text form are replaced so the timestamp
            // can be part of a file name. For example, "12:30:05" becomes "12.30.05".
            var timeSuffix = $"-{DateTimeOffset.Now}"
                .Replace(":", ".")
                .Replace("/", "-")
                .Replace("\\", "-");
            var fileName = GeneralUtils.GetValidFilePathString($"{Path.GetFileNameWithoutExtension(_settings.CurrentPath)}{timeSuffix}");
            var filePath = Path.Combine(folder, fileName + ".log");

            const int maxCounter = 0;
            var counter = maxCounter;

            // If the name is already taken, -1, -2 and so on are appended until a free name is
            // found. For example, "profile-<time>.log" becomes "profile-<time>-1.log".
            while (File.Exists(filePath))
            {
                filePath = Path.Combine(folder, fileName + $"-{++counter}.log");
            }
            return filePath;
        }
    }
}
