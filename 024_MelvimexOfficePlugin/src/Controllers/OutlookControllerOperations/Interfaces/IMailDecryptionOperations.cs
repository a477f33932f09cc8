/*
 * Declares the steps that bring a mail item in line with its incoming message: syncing its
 * contents, setting a decryption hash, handling decrypt notifications and replacing the HTML body.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IMailDecryptionOperations
    {
        /// <summary>
        /// saveMessagesUnencrypted has to be passed; forceRefresh defaults to false.
        /// </summary>
        void SyncMailItemWithIncomingMessage(MailItem mail, IMelvimexIncomingMessage incomingMessage,
            bool saveMessagesUnencrypted, bool forceRefresh = false);
        bool SetDecryptionHashOnEmail(MailItem mail, IMelvimexIncomingMessage incomingMessage);
        void OnDecryptMail(IMelvimexIncomingMessage incoming, PropertyChangedEventArgs e);
        void UpdateMailHTMLBodyToDecryptedVersion(MailItem mail, IMelvimexIncomingMessage message,
            bool decryptForSender);
    }
}
