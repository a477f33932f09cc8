/*
 * Appends the multi-line run summary from ReportingBase to a log file when the reporting settings
 * enable it. Report announces the step through progress, builds the text, resolves the file path
 * and writes to it. A write failure becomes a non-fatal progress error rather than an exception.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Target;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    internal class SummaryReporter : ReportingBase, ISummaryReporter
    {
        public SummaryReporter(SyncSettings settings, TypeRegistery factories)
            : base(settings, factories)
        { }

        public async Task Report(UpdateResults results, List<ProgressLogData> statusLog, List<ProgressErrorLogData> errorLog, ISyncProgress progress)
        {
            // When the summary report is disabled, only a debug message is logged and no file is
            // touched.
            if (!_settings.ReportingSettings.SummaryReport)
            {
                _logger.Log("Not reporting summary", ESyncLogLevel.Debug);
                return;
            }

            progress.ReportStatus("Writing summary to log file", EEventId.SummaryReport);

            // The trailing blank line separates the summaries of successive runs appended to the
            // same file.
            var fileContent = CreateSummary(results, errorLog, progress) + "\n\n";
            var fileLocation = ReportFileLocation();

            try
            {
                File.AppendAllText(fileLocation, fileContent);
            }
            catch (Exception ex)
            {
                // The failure is reported as non-fatal, with the full exception text as its
                // details.
                progress.ReportError($"Unable to write to summary log file", fatal: false, EEventId.SummaryReportFileError, ex.ToString());
            }

            await Task.CompletedTask;
        }

        private string ReportFileLocation()
        {
            string reportFileLocation;
            // An empty or whitespace-only setting falls back to a file beside CurrentPath. For
            // C:\cfg\profile.json this gives C:\cfg\profile-summary.log.
            if (string.IsNullOrWhiteSpace(_settings.ReportingSettings.SummaryFileLocation))
            {
                reportFileLocation = Path.Combine(Path.GetDirectoryName(_settings.CurrentPath), Path.GetFileNameWithoutExtension(_settings.CurrentPath) + "-summary.log");
            }
            else
            {
                reportFileLocation = _settings.ReportingSettings.SummaryFileLocation;
            }

            return reportFileLocation;
        }
    }
}
