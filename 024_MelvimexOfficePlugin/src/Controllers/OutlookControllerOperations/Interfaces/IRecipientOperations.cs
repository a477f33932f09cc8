/*
 * Moves recipients between Outlook mail items and message models. It adds and removes recipients
 * on the model, syncs and double-checks mail recipients against the model, updates a mail from an
 * incoming message and moves draft recipients to Bcc.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Recipients;
using IMelvimexRecipient = Melvimex.Internal.Models.Interfaces.IMelvimexRecipient;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IRecipientOperations
    {
        void AddRecipientFromModel(IMelvimexMessageOutlookEmail fromMessage, IMelvimexRecipient recipient);
        /// <summary>
        /// Returns bool, and forceCheckingRecipients defaults to false.
        /// </summary>
        bool TrySyncMailRecipientsWithMelvimexModel(MailItem mail, IMelvimexMessageOutlookEmail message, 
            bool forceCheckingRecipients = false);
        bool DoubleCheckRecipients(MailItem mail, IMelvimexMessageOutlookEmail message);
        void RemoveRecipientFromModel(IMelvimexMessageOutlookEmail fromMessage, IMelvimexRecipient recipient);
        void UpdateMailRecipientsFromMelvimexMail(MailItem mail, IMelvimexIncomingMessage incomingMessage);
        void AddRecipientFromEmailAddressAndRecipientType(IMelvimexMessageOutlookEmail fromMessage, string emailAddress,
            RecipientType recipientType);
        void MoveRecipientsToBcc(IMelvimexMessageOutlookEmail draftMessage);
    }
}
