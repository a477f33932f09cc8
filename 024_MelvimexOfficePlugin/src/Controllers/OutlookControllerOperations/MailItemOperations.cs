/*
 * Edits Outlook mail items for the plugin: it appends a message's HTML and files to a draft,
 * builds a troubleshooting draft with a recipient and an attachment, sets or removes the DLP
 * header, and keeps a mail's body and subject in step with an incoming message. Body decryption,
 * attachment handling, header storage and inspector display are handed to the four services passed
 * to the constructor. Logging uses the services that the base class resolves when the object is
 * built. Subject syncing either writes the message's notification subject into the mail and saves
 * it, or copies the mail's subject back into the message.
 */
using System;
using System.Collections.Generic;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;


namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    internal class MailItemOperations : OperationsBase, IMailItemOperations
    {
        protected static DateTimeOffset _lastReopened = default;

        private readonly IAttachmentOperations _attachmentOperations;
        private readonly IMailDecryptionOperations _mailDecryptionOperations;
        private readonly IMailHeaderStore _mailHeaderStore;
        private readonly IInspectorOperations _inspectorOperations;

        public MailItemOperations(
            IAttachmentOperations attachmentOperations,
            IMailDecryptionOperations mailDecryptionOperations,
            IMailHeaderStore mailHeaderStore,
            IInspectorOperations inspectorOperations)
        {
            _attachmentOperations = attachmentOperations;
            _mailDecryptionOperations = mailDecryptionOperations;
            _mailHeaderStore = mailHeaderStore;
            _inspectorOperations = inspectorOperations;
        }

        public void AddMelvimexConversationToDraftMessageBody(
            MailItem mail,
            IMelvimexIncomingMessage message,
            IEnumerable<IMelvimexIncomingFile> filesToAttach,
            bool includePreviousMessages,
            long? messageId = null)
        {
            // With a messageId, includePreviousMessages picks between GetMessageHtml(true,
            // messageId) and GetMessageHtml(false, false, true, messageId). Without a messageId
            // the call is always GetMessageHtml(true), whatever includePreviousMessages says.
            string html = (messageId.HasValue
                ? (includePreviousMessages
                    ? message.GetMessageHtml(true, messageId: messageId)
                    : message.GetMessageHtml(false, false, true, messageId: messageId))
                : message.GetMessageHtml(true));
            // The new HTML goes after the existing body, separated by an empty paragraph, so
            // nothing already in the draft is replaced.
            mail.HTMLBody = mail.HTMLBody + "<p>&nbsp;</p>" + html;
            _attachmentOperations.AddFilesToEmail(mail, filesToAttach, false);
        }

        public void SetUpTroubleshootDraft(string to, string subject, string body, string attachmentFilePath)
        {
            // These COM references start as null and are declared outside the try block so that
            // the finally block can reach all of them, including any that were never assigned
            // because of an early return or an exception.
            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
            Recipient melvimexServiceDeskRecipient = null;
            Attachments attachments = null;
            Attachment dataCollectionAttachment = null;

            try
            {
                MailItem mailForMelvimexServiceDesk = OutlookUtils.MailItemUtils.CreateMail();

                // If no mail could be created, the method returns without any notice, and the
                // finally block still runs with all four references null.
                if (mailForMelvimexServiceDesk == null)
                {
                    return;
                }

                mailForMelvimexServiceDesk.Subject = subject;
                recipients = mailForMelvimexServiceDesk.Recipients;
                melvimexServiceDeskRecipient = recipients.Add(to);
                // A failed Resolve is logged at Debug level and ignored, so the draft is still
                // built around the unresolved address.
                try
                {
                    melvimexServiceDeskRecipient.Resolve();
                }
                catch (System.Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Debug);
                }

                attachments = mailForMelvimexServiceDesk.Attachments;
                dataCollectionAttachment = attachments.Add(attachmentFilePath);
                mailForMelvimexServiceDesk.Body = body;
                // The draft is shown to the user in an inspector; nothing in this method sends it.
                _inspectorOperations.ActivateInspector(mailForMelvimexServiceDesk);
            }
            finally
            {
                // Only the intermediate COM objects are released here; the mail item itself is not
                // among them.
                ReleaserUtils.TryRelease(recipients);
                ReleaserUtils.TryRelease(melvimexServiceDeskRecipient);
                ReleaserUtils.TryRelease(attachments);
                ReleaserUtils.TryRelease(dataCollectionAttachment);
            }
        }

        /// <summary>
        /// Returns true once the header has been set or removed. Returns false for a null mail or
        /// message, or when an exception is logged at Error level with the message's account.
        /// </summary>
        public bool UpdateDLPHeader(MailItem mailItem, IMelvimexMessageOutlookEmail message)
        {
            if (mailItem == null || message == null)
            {
                return false;
            }

            try
            {
                if (message.MonitoringEnabled)
                {
                    // The header value is the add-in's semantic version, and the store keys it by
                    // the message's Melvimex id.
                    _mailHeaderStore.Set("X-Melvimex-DLP", SystemConfigurationManager.Instance.Current.AssemblySemanticVersion, mailItem, message.MelvimexMessageId);
                    _melvimexLogReporter.LogMessage($"Added 'X-Melvimex-DLP' header to the message due to Monitoring being enabled.", ELogLevel.Info);
                }
                else
                {
                    _mailHeaderStore.Remove("X-Melvimex-DLP", mailItem, message.MelvimexMessageId);
                    _melvimexLogReporter.LogMessage($"Removed 'X-Melvimex-DLP' header from the message due to Monitoring not being enabled.", ELogLevel.Info);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, message?.Account);
            }

            return false;
        }

        public void UpdateMailHTMLBody(MailItem mail, IMelvimexIncomingMessage message)
        {
            _mailDecryptionOperations.UpdateMailHTMLBodyToDecryptedVersion(mail, message, false);
        }

        public void UpdateMailHTMLBodyForSender(MailItem mail, IMelvimexIncomingMessage message)
        {
            _mailDecryptionOperations.UpdateMailHTMLBodyToDecryptedVersion(mail, message, true);
        }

        public void UpdateMailSubject(MailItem mail, IMelvimexIncomingMessage message, bool justChanged)
        {
            // Action notification emails never have their subject changed here.
            if (message.IsActionNotificationEmail)
            {
                return;
            }

            try
            {
                if (mail.Subject == message.NotificationSubject)
                {
                    return;
                }

                // If the change did not just happen and there is no other notification subject,
                // the mail's own subject is copied into the message instead of being overwritten.
                // For example, with mail "Re: Q3", message "Q3" and justChanged false, the message
                // becomes "Re: Q3" and nothing is saved.
                if (!justChanged && !message.HasOtherNotificationSubject && mail.Subject != message.NotificationSubject)
                {
                    message.NotificationSubject = mail.Subject;
                    return;
                }

                // In every other case the mail takes the message's subject and is saved so that
                // the change stays.
                mail.Subject = message.NotificationSubject;
                OutlookUtils.MailStateUtils.Save(mail);
            }
            catch (System.Exception ex)
            {
                // Failures are logged as warnings and not rethrown, so callers cannot tell whether
                // the subject was updated.
                _melvimexLogReporter.LogException(ex, ELogLevel.Warning);
            }
        }
    }
}
