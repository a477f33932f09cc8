using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Office.Interop;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.Recipients;
using Exception = System.Exception;
using IMelvimexRecipient = Melvimex.Internal.Models.Interfaces.IMelvimexRecipient;
using OutlookRecipient = Microsoft.Office.Interop.Outlook.Recipient;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Keeps the recipients of the Outlook mail and of the message model in step: a recipient added
    /// or removed in the model is added to or removed from the mail, and the mail's recipients
    /// (by SMTP address and To/CC/BCC) are brought into the model.
    /// </summary>
    internal class RecipientOperations : OperationsBase, IRecipientOperations
    {
        private readonly ICurrentMessageOperations _currentMessageOperations;
        private readonly IComObjectReleaser _comObjectReleaser;

        public RecipientOperations(ICurrentMessageOperations currentMessageOperations, IComObjectReleaser comObjectReleaser)
        {
            _currentMessageOperations = currentMessageOperations;
            _comObjectReleaser = comObjectReleaser;
        }

        public void AddRecipientFromModel(IMelvimexMessageOutlookEmail fromMessage, IMelvimexRecipient recipient)
        {
            var address = recipient?.Contact?.EmailAddress?.Canonical;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            AddRecipientToMail(fromMessage, address, recipient.RecipientType);
        }

        public void AddRecipientFromEmailAddressAndRecipientType(IMelvimexMessageOutlookEmail fromMessage, string emailAddress,
            RecipientType recipientType)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return;
            }

            AddRecipientToMail(fromMessage, emailAddress, recipientType);
        }

        public void RemoveRecipientFromModel(IMelvimexMessageOutlookEmail fromMessage, IMelvimexRecipient recipient)
        {
            var address = recipient?.Contact?.EmailAddress;
            if (address == null || !address.IsValid)
            {
                return;
            }

            WithMailOf(fromMessage, mail =>
            {
                Recipients recipients = mail.Recipients;
                try
                {
                    // Removed from the end, so the 1-based positions of the ones still to check stay valid.
                    for (int i = recipients.Count; i >= 1; i--)
                    {
                        OutlookRecipient outlookRecipient = recipients[i];
                        try
                        {
                            if (address.Equals(RecipientUtils.GetSMTPAddress(outlookRecipient)))
                            {
                                recipients.Remove(i);
                            }
                        }
                        finally
                        {
                            ReleaserUtils.TryRelease(outlookRecipient);
                        }
                    }
                }
                finally
                {
                    ReleaserUtils.TryRelease(recipients);
                }
            });
        }

        /// <summary>
        /// Every recipient of the mail is added to the model, and every model recipient the mail no
        /// longer has is removed from it. The comparison only runs when the two differ, unless forced.
        /// </summary>
        public bool TrySyncMailRecipientsWithMelvimexModel(MailItem mail, IMelvimexMessageOutlookEmail message,
            bool forceCheckingRecipients = false)
        {
            try
            {
                if (mail == null || message?.Recipients == null)
                {
                    return false;
                }

                if (!forceCheckingRecipients && DoubleCheckRecipients(mail, message))
                {
                    return true;
                }

                var mailRecipients = GetMailRecipients(mail);
                foreach (var (address, type) in mailRecipients)
                {
                    var existing = message.Recipients.Find(address.Canonical);
                    if (existing == null)
                    {
                        message.Recipients.AddRecipient(address, true, false, type);
                    }
                    else if (existing.RecipientType != type)
                    {
                        existing.RecipientType = type;
                    }
                }

                foreach (var recipient in message.Recipients.Recipients.ToList())
                {
                    var address = recipient.Contact?.EmailAddress;
                    if (address != null && !mailRecipients.Any(r => r.Address.Equals(address)))
                    {
                        _ = message.Recipients.RemoveRecipientAsync(recipient);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// True when the mail and the model have the same recipient addresses.
        /// </summary>
        public bool DoubleCheckRecipients(MailItem mail, IMelvimexMessageOutlookEmail message)
        {
            var mailAddresses = GetMailRecipients(mail).Select(r => r.Address.Canonical).Distinct().ToList();
            var modelAddresses = message.Recipients.Recipients
                .Select(r => r.Contact?.EmailAddress?.Canonical)
                .Where(a => a != null)
                .Distinct()
                .ToList();

            return mailAddresses.Count == modelAddresses.Count && mailAddresses.All(modelAddresses.Contains);
        }

        /// <summary>
        /// The mail that brought a secure message takes the recipients of that message (the
        /// conversation message with the incoming message's index), when it lists any.
        /// </summary>
        public void UpdateMailRecipientsFromMelvimexMail(MailItem mail, IMelvimexIncomingMessage incomingMessage)
        {
            try
            {
                var conversationMessage = incomingMessage?.Conversation?.Messages?
                    .FirstOrDefault(m => m.Id == incomingMessage.MessageIndex);
                var addresses = conversationMessage?.Recipients?
                    .Select(p => p.Email)
                    .Where(e => !string.IsNullOrWhiteSpace(e))
                    .ToList();
                if (mail == null || addresses == null || addresses.Count == 0)
                {
                    return;
                }

                var current = GetMailRecipients(mail).Select(r => r.Address).ToList();
                if (current.Count == addresses.Count && addresses.All(a => current.Any(c => c.Equals(a))))
                {
                    return;
                }

                Recipients recipients = mail.Recipients;
                try
                {
                    for (int i = recipients.Count; i >= 1; i--)
                    {
                        recipients.Remove(i);
                    }
                }
                finally
                {
                    ReleaserUtils.TryRelease(recipients);
                }

                RecipientUtils.SetRecipients(mail, addresses);
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
        }

        public void MoveRecipientsToBcc(IMelvimexMessageOutlookEmail draftMessage)
        {
            WithMailOf(draftMessage, mail =>
            {
                Recipients recipients = mail.Recipients;
                try
                {
                    for (int i = 1; i <= recipients.Count; i++)
                    {
                        OutlookRecipient outlookRecipient = recipients[i];
                        try
                        {
                            outlookRecipient.Type = (int)OlMailRecipientType.olBCC;
                        }
                        finally
                        {
                            ReleaserUtils.TryRelease(outlookRecipient);
                        }
                    }
                }
                finally
                {
                    ReleaserUtils.TryRelease(recipients);
                }
            });
        }

        private void AddRecipientToMail(IMelvimexMessageOutlookEmail message, string emailAddress, RecipientType recipientType)
        {
            var address = new EmailAddress(emailAddress);
            WithMailOf(message, mail =>
            {
                // A recipient the mail already has (same SMTP address) is not added twice.
                if (GetMailRecipients(mail).Any(r => r.Address.Equals(address)))
                {
                    return;
                }

                Recipients recipients = mail.Recipients;
                OutlookRecipient outlookRecipient = null;
                try
                {
                    outlookRecipient = recipients.Add(emailAddress);
                    outlookRecipient.Type = (int)ToOutlookType(recipientType);
                    outlookRecipient.Resolve();
                }
                finally
                {
                    ReleaserUtils.TryRelease(outlookRecipient);
                    ReleaserUtils.TryRelease(recipients);
                }
            });
        }

        /// <summary>
        /// Runs the action on the Outlook mail of the message (looked up by its Melvimex id) and
        /// releases the mail afterwards.
        /// </summary>
        private void WithMailOf(IMelvimexMessageOutlookEmail message, Action<MailItem> action)
        {
            MailItem mail = null;
            try
            {
                mail = _currentMessageOperations.GetCurrentMailFromContext(message?.MelvimexMessageId, false);
                if (mail != null)
                {
                    action(mail);
                }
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

        private static List<(EmailAddress Address, RecipientType Type)> GetMailRecipients(MailItem mail)
        {
            var result = new List<(EmailAddress Address, RecipientType Type)>();
            Recipients recipients = mail.Recipients;
            try
            {
                for (int i = 1; i <= recipients.Count; i++)
                {
                    OutlookRecipient outlookRecipient = recipients[i];
                    try
                    {
                        var address = new EmailAddress(RecipientUtils.GetSMTPAddress(outlookRecipient));
                        if (address.IsValid)
                        {
                            result.Add((address, FromOutlookType(outlookRecipient.Type)));
                        }
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(outlookRecipient);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(recipients);
            }

            return result;
        }

        private static OlMailRecipientType ToOutlookType(RecipientType type)
        {
            switch (type)
            {
                case RecipientType.CC:
                    return OlMailRecipientType.olCC;
                case RecipientType.BCC:
                    return OlMailRecipientType.olBCC;
                default:
                    return OlMailRecipientType.olTo;
            }
        }

        private static RecipientType FromOutlookType(int type)
        {
            switch ((OlMailRecipientType)type)
            {
                case OlMailRecipientType.olCC:
                    return RecipientType.CC;
                case OlMailRecipientType.olBCC:
                    return RecipientType.BCC;
                default:
                    return RecipientType.To;
            }
        }
    }
}
