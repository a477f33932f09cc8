using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Accounts;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Puts the decrypted secure message into the Outlook mail that brought it: the decrypted HTML
    /// body (the sender's or the recipient's view) and, when the account keeps messages
    /// unencrypted, the decrypted files and the "MelvimexMessageHash" stamp that marks the mail as
    /// decrypted locally (read back by the message factory).
    /// </summary>
    internal class MailDecryptionOperations : OperationsBase, IMailDecryptionOperations
    {
        private const string MelvimexMessageHashProperty = "MelvimexMessageHash";

        private readonly IOutlookController _outlookController;
        private readonly IUserPropertyStore _userPropertyStore;
        private readonly IMailStore _mailStore;

        public MailDecryptionOperations(IOutlookController outlookController, IUserPropertyStore userPropertyStore, IMailStore mailStore)
        {
            _outlookController = outlookController;
            _userPropertyStore = userPropertyStore;
            _mailStore = mailStore;
        }

        /// <summary>
        /// A mail whose stamp already matches the message's history hash is left as it is unless
        /// forceRefresh is set.
        /// </summary>
        public void SyncMailItemWithIncomingMessage(MailItem mail, IMelvimexIncomingMessage incomingMessage,
            bool saveMessagesUnencrypted, bool forceRefresh = false)
        {
            if (mail == null || incomingMessage == null || !incomingMessage.IsMessageLoaded)
            {
                return;
            }

            try
            {
                var storedHash = _userPropertyStore.Get(MelvimexMessageHashProperty, mail, incomingMessage.MelvimexMessageId, false);
                if (!forceRefresh && !string.IsNullOrWhiteSpace(storedHash) && storedHash == incomingMessage.GetMessageHistoryHash())
                {
                    return;
                }

                UpdateMailHTMLBodyToDecryptedVersion(mail, incomingMessage, incomingMessage.IsSentByUser);

                if (saveMessagesUnencrypted)
                {
                    _outlookController.AttachmentOps.SyncMelvimexFilesWithIncomingMailAttachments(incomingMessage, false, forceRefresh);
                    SetDecryptionHashOnEmail(mail, incomingMessage);
                    mail.Save();
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
        }

        public bool SetDecryptionHashOnEmail(MailItem mail, IMelvimexIncomingMessage incomingMessage)
        {
            var hash = incomingMessage?.GetMessageHistoryHash();
            if (mail == null || string.IsNullOrWhiteSpace(hash))
            {
                return false;
            }

            return _userPropertyStore.Set(MelvimexMessageHashProperty, hash, mail, incomingMessage.MelvimexMessageId);
        }

        /// <summary>
        /// The message's files or encryption changed: its mail (the current one with this message's
        /// id) is synced again, keeping it unencrypted as the account's settings say.
        /// </summary>
        public void OnDecryptMail(IMelvimexIncomingMessage incoming, PropertyChangedEventArgs e)
        {
            MailItem mail = null;
            try
            {
                mail = _outlookController.GetCurrentMailFromContext(incoming.MelvimexMessageId, false);
                if (mail == null)
                {
                    return;
                }

                Melvimex.Accounts.IMelvimexAccountSettings accountSettings = incoming.GetAccount()?.GetSettings();
                bool saveMessageLocally = accountSettings != null && (incoming.IsSentByUser
                    ? accountSettings.SaveSentMessagesUnencrypted.Value
                    : accountSettings.SaveInboxMessagesUnencrypted.Value);

                SyncMailItemWithIncomingMessage(mail, incoming, saveMessageLocally, true);
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
            finally
            {
                ReleaserUtils.TryRelease(mail);
            }
        }

        public void UpdateMailHTMLBodyToDecryptedVersion(MailItem mail, IMelvimexIncomingMessage message, bool decryptForSender)
        {
            if (mail == null || message == null)
            {
                return;
            }

            var html = decryptForSender ? message.GetCurrentMessageSenderHtml() : message.GetMessageHtml();
            if (!string.IsNullOrEmpty(html) && mail.HTMLBody != html)
            {
                mail.HTMLBody = html;
            }
        }
    }
}
