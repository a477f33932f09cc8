/*
 * Legacy entry point that forwards mail item calls to the operations of the add-in module's
 * OutlookController. It looks the controller up again on every call rather than keeping it.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;
using System;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations {
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    internal class MailItemOperationsFacade : IMailItemOperationsFacade {
        private readonly IAddinModule _addinModule;

        public MailItemOperationsFacade(IAddinModule addinModule) {
            this._addinModule = addinModule;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the message is not an IMelvimexIncomingMessage.
        /// </summary>
        public void UpdateMailSubject(MailItem mailItem, IMelvimexMessage message, bool justChanged) => _addinModule.OutlookController.MailItemOps.UpdateMailSubject(mailItem, (IMelvimexIncomingMessage)message, justChanged);

        /// <summary>
        /// Delegates straight to MailDeleteOperations.DeleteEmail, which swallows any failure, so
        /// the caller gets no signal that the deletion did not happen.
        /// </summary>
        public void DeleteMailItem(MailItem mailItem) => _addinModule.OutlookController.MailDeleteOperations.DeleteEmail(mailItem);
    }
}
