/*
 * Builds and sends the email report at the end of a sync. A sequence of settings and state checks
 * decides whether any mail goes out. If it does, a plain-text body with a summary and up to five
 * non-fatal errors is built, along with one log-file attachment, and both are handed to an
 * IEmailer. SendTestMail skips all of these checks and sends a fixed message, which is useful for
 * verifying mail settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    internal class EmailReporting : ReportingBase, IEmailReporting
    {
        public EmailReporting(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        /// <summary>
        /// The checks run in this order and each one returns quietly with a trace log line: mail
        /// disabled, run canceled, errors-only mode with an empty error log, and silent-only mode
        /// while not in auto mode.
        /// </summary>
        public async Task Report(
            UpdateResults results,
            List<ProgressLogData> statusLog,
            List<ProgressErrorLogData> errorLog,
            ISyncProgress progress)
        {
            if (!_settings.ReportingSettings.SendMail)
            {
                _logger.Log("Not sending events logs with email", ESyncLogLevel.Trace);
                return;
            }

            if (progress.IsCanceled)
            {
                _logger.Log("Not sending email report since progress is canceled", ESyncLogLevel.Trace);
                return;
            }

            // Any entry counts here, fatal or not, so a single non-fatal error is enough to send
            // the mail in errors-only mode.
            if (_settings.ReportingSettings.MailOnErrorsOnly && !errorLog.Any())
            {
                _logger.Log("Not sending email report since no errors and only sending with errors", ESyncLogLevel.Trace);
                return;
            }

            if (_settings.ReportingSettings.MailOnSilentOnly && !_settings.IsAutoMode)
            {
                _logger.Log("Not sending email report since only sending in silent mode", ESyncLogLevel.Trace);
                return;
            }

            progress.ReportStatus("Sending email report", EEventId.ReportSendEmail);

            string subject;

            // The subject depends only on the fatal flag, so a run with only non-fatal errors is
            // still labelled successful.
            if (!progress.HasFatalError)
            {
                subject = $"Melvimex successful synchronization report {DateTimeOffset.Now}";
            }
            else
            {
                subject = $"Melvimex FAILED synchronization report {DateTimeOffset.Now}";
            }

            var reportBuilder = CreateBody(results, errorLog, progress);
            var attachments = CreateAttachments(results, statusLog, errorLog, progress);
            // The emailer is created and called through FactorySteps rather than directly. The
            // body and the attachment are both built before this step.
            await FactorySteps.Go<IEmailer>(
                _factories,
                _settings,
                (e, p) =>
                {
                    e.Send(subject, reportBuilder.ToString(), attachments, p);
                },
                progress);
        }

        private List<Tuple<string, string>> CreateAttachments(
            UpdateResults results,
            List<ProgressLogData> statusLog,
            List<ProgressErrorLogData> errorLog,
            ISyncProgress progress)
        {
            var title = "Event log - " + _settings.ProfileName + ".log";
            var logs = GetLogs(statusLog, errorLog);
            // When results is null the attachment holds only the formatted log lines. Otherwise
            // the short summary comes first, followed by one blank line.
            var content = (results == null ? "" : CreateShortSummary(results, errorLog, progress) + "\n" + "\n") + string.Join("\n", logs.Select(FormatLog));
            var attachments = new List<Tuple<string, string>>
            {
                Tuple.Create(title, content)
            };
            return attachments;
        }

        private string CreateBody(UpdateResults results, List<ProgressErrorLogData> errorLog, ISyncProgress progress)
        {
            var reportBuilder = new StringBuilder($"Hi Synctool administrator,\n\nThis is an automated email sent by the Melvimex Synctool to inform you about the results of a synchronization that ran on: {DateTimeOffset.Now}.\n");

            reportBuilder.Append("\nSynchronization summary\n\n");
            reportBuilder.Append(CreateSummary(results, errorLog, progress));
            // Only non-fatal errors are listed here, and at most five of them. For example, with 8
            // non-fatal errors the first 5 are printed, followed by a line saying there were 3
            // more.
            if (errorLog.Any(e => !e.Fatal))
            {
                reportBuilder.Append("\n\nSynchronization errors\n");
                reportBuilder.AppendLine("\nThe following errors have occurred during synchronization:");
                errorLog
                    .Where(e => !e.Fatal)
                    .Take(5)
                    .ForEach(e =>
                    {
                        // The event id is cast to int so the mail shows its numeric code next to
                        // the message.
                        reportBuilder.AppendLine($"\t{e.Message} ({(int)e.EventId}) {e.Details}");
                    });
                if (errorLog.Count(e => !e.Fatal) > 5)
                {
                    reportBuilder.AppendLine($"\t.. there were {errorLog.Count(e => !e.Fatal) - 5} more errors during the synchronization, see the logs for more information.");
                }
            }
            reportBuilder.AppendLine("Please visit https://docs.example/en/admin/synctool-troubleshooting/synchronization-log-errors.html for more information.");
            reportBuilder.AppendLine("\nBest regards,\nThe Melvimex Synctool");

            return reportBuilder.ToString();
        }

        /// <summary>
        /// Creates the emailer directly and runs its blocking Send on a task. The result is true
        /// only if Send itself reports success. None of the SendMail, errors-only or silent-mode
        /// settings are checked here.
        /// </summary>
        public async Task<bool> SendTestMail(ISyncProgress progress)
        {
            var mailer = _factories.Create<IEmailer>(_settings);
            var subject = "Test mail for Melvimex Sync Tool";
            var body = "This is a mail testing the settings for sending and receiving an e-mail with the results of Melvimex sync operations.";
            var result = await Task.Factory.StartNew(() =>
            {
                return mailer.Send(
                    subject: subject,
                    body: body,
                    attachments: null,
                    progress: progress);
            });
            return result;
        }
    }
}
