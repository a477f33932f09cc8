/*
 * Legacy entry point that hands draft and recipient work to the recipient operations of the add-in
 * module's OutlookController. Each message interface is cast to the more specific type those
 * operations accept, so a message of another type ends the call with InvalidCastException.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Messages;
using Melvimex.Recipients;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations {
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    internal class RecipientOperationsFacade : IRecipientOperationsFacade {
        private readonly IAddinModule _addinModule;

        public RecipientOperationsFacade(IAddinModule addinModule) {
            this._addinModule = addinModule;
        }

        /// <summary>
        /// Read through the add-in module each time it is used, so it always follows whatever
        /// controller the module holds at that moment.
        /// </summary>
        public IRecipientOperations RecipientOperations => _addinModule.OutlookController.RecipientOps;

        public void AddRecipientFromEmailAddressAndRecipientType(IMelvimexDraftMessage draftMessage, string emailAddress, RecipientType recipientType) {
            // The draft must also implement IMelvimexMessageOutlookEmail, otherwise the cast
            // throws.
            RecipientOperations.AddRecipientFromEmailAddressAndRecipientType((IMelvimexMessageOutlookEmail)draftMessage, emailAddress, recipientType);
        }

        /// <summary>
        /// Passes false as the third argument to TrySyncMailRecipientsWithMelvimexModel. The cast
        /// requires the draft to also be an IMelvimexMessageOutlookEmail.
        /// </summary>
        public void CheckRecipients(MailItem mail, IMelvimexDraftMessage message) {
            RecipientOperations.TrySyncMailRecipientsWithMelvimexModel(mail, (IMelvimexMessageOutlookEmail)message, false);
        }

        public void UpdateMailRecipientsFromMelvimexMail(MailItem mail, IMelvimexMessage incomingMessage) {
            // The message must be an IMelvimexIncomingMessage, otherwise the cast throws.
            RecipientOperations.UpdateMailRecipientsFromMelvimexMail(mail, (IMelvimexIncomingMessage)incomingMessage);
        }
    }
}
