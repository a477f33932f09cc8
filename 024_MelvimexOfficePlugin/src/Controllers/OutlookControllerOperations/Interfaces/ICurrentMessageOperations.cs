/*
 * Tracks the message in the current Outlook context and maps mail items to message models:
 * incoming messages, general messages and drafts, optionally creating one when none exists. It
 * also exposes a list of incoming messages together with a call that validates their decrypted
 * files. Further members intercept deletes, handle property changes and compare against the
 * current message or mail item.
 */
using System.Collections.Generic;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface ICurrentMessageOperations
    {
        MailItem GetCurrentMailFromContext(MelvimexMessageId expectedMelvimexId = null, bool logWhenCalled = true);
        ILegacyMelvimexMessageBase CurrentMessage { get; }
        IMelvimexMessageOutlookEmail CurrentDraftMessage { get; }
        /// <summary>
        /// Nullable, so a third state beside true and false can be reported.
        /// </summary>
        bool? MelvimexEnabledForCurrentMessage { get; }
        IMelvimexIncomingMessage GetIncomingMessageFromMail(MailItem mail,
            bool checkIfDraft = true, bool loadFullMessage = true, bool forceMessageUpdate = false);
        /// <summary>
        /// Here and in GetDraftMessageFromMail, createWhenMissing defaults to true and
        /// sendWithMelvimex to false.
        /// </summary>
        ILegacyMelvimexMessageBase GetMessageFromMail(MailItem mail,
            bool createWhenMissing = true, bool sendWithMelvimex = false);
        IMelvimexMessageOutlookEmail GetDraftMessageFromMail(MailItem mail,
            bool createWhenMissing = true, bool sendWithMelvimex = false);
        List<IMelvimexIncomingMessage> IncomingMessagesAddDecryptedFiles { get; }

        void OnBeforeDelete(MailItem item, ADXCancelEventArgs e);

        void ValidateIncomingMessagesDecryptedFiles();
        void Message_PropertyChangedEvent(object sender, PropertyChangedEventArgs e);
        bool EqualsCurrentMessage(MelvimexMessageId melvimexMessageIdToCompare);
        bool EqualsCurrentMailItem(MailItem mailItemdToCompare);
    }
}
