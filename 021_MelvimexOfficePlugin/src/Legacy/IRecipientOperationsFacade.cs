/*
 * Legacy recipient contract: add one recipient to a draft by address and type, check a mail's
 * recipients against its draft, and copy an incoming message's recipients onto a mail.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Messages;
    using Melvimex.Recipients;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IRecipientOperationsFacade
    {
        void AddRecipientFromEmailAddressAndRecipientType(IMelvimexDraftMessage draftMessage, string emailAddress, RecipientType recipientType);
        void CheckRecipients(MailItem mail, IMelvimexDraftMessage message);
        void UpdateMailRecipientsFromMelvimexMail(MailItem mail, IMelvimexMessage incomingMessage);
    }
}
