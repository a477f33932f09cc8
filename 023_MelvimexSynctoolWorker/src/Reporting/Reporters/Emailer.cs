/*
 * Sends one plain-text email over SMTP using the reporting settings in SyncSettings. Problems are
 * reported as non-fatal errors on the given progress and turned into a false result instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    internal class Emailer : WorkerBase, IEmailer
    {
        public Emailer(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        /// <summary>
        /// Returns true only after SmtpClient.Send completes. Invalid settings, or any exception
        /// thrown while building or sending the mail, give false.
        /// </summary>
        public bool Send(string subject, string body, List<Tuple<string, string>> attachments, ISyncProgress progress)
        {
            var emailSettings = _settings.ReportingSettings;
            try
            {
                // Check correct settings
                if (string.IsNullOrWhiteSpace(emailSettings.FromAddress)
                    || string.IsNullOrWhiteSpace(emailSettings.ToAddresses)
                    || string.IsNullOrWhiteSpace(emailSettings.SmtpRelayHost)
                    || string.IsNullOrWhiteSpace(emailSettings.SmtpPort.ToString()))
                {
                    // A settings problem is reported without being logged, unlike send failures,
                    // which go to both progress and the logger.
                    progress.ReportError(
                        error: "Invalid email settings.",
                        fatal: false,
                        eventId: EEventId.EmailSettingsError);
                    return false;
                }

                // The MailMessage string constructor expects a comma-separated recipient list, so
                // semicolon-separated addresses are converted first. For example, "a;b" becomes
                // "a,b".
                var mail = new MailMessage(
                                emailSettings.FromAddress,
                                emailSettings.ToAddresses
                                    .Replace(";", ","))
                            {
                                Subject = subject,
                                Body = body
                            };

                // Add attachments
                if (attachments != null && attachments.Count > 0)
                {
                    foreach (var attachment in attachments)
                    {
                        // A failing attachment is logged and skipped, and the mail is still sent
                        // without it.
                        try
                        {
                            // Item1 is used as the attachment's file name and Item2 as its text
                            // content.
                            mail.Attachments.Add(Attachment.CreateAttachmentFromString(content: attachment.Item2, name: attachment.Item1));
                        }
                        catch (Exception e)
                        {
                            _logger.LogError("Failed to add attachment", e, ESyncLogLevel.Warning);
                        }
                    }
                }

                var smtpClient = new SmtpClient
                {
                    Host = emailSettings.SmtpRelayHost,
                    Port = emailSettings.SmtpPort
                };

                if (emailSettings.UseTls)
                {
                    // SSL is only ever switched on here and is otherwise left at the client
                    // default.
                    smtpClient.EnableSsl = true;
                }

                if (!string.IsNullOrWhiteSpace(emailSettings.UserName))
                {
                    // Credentials are attached only when a user name is set, so leaving the user
                    // name empty sends without authentication.
                    smtpClient.Credentials = new NetworkCredential(emailSettings.UserName, emailSettings.Password);
                }

                smtpClient.Send(mail);
                return true;
            }
            catch (Exception e)
            {
                // The exception message goes into the error details, so the reason for the failure
                // appears in the reports. The same event id is used as for invalid settings.
                progress.ReportError(
                    error: "Failed to send email report",
                    fatal: false,
                    details: e.Message,
                    eventId: EEventId.EmailSettingsError);
                _logger.LogError("Failed to send email report", e, ESyncLogLevel.Warning);
            }

            return false;
        }
    }
}
