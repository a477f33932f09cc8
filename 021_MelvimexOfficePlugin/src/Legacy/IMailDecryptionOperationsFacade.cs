/*
 * Legacy contract that syncs an Outlook mail with an incoming Melvimex message, with flags for
 * unencrypted saving and for a forced refresh.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using Microsoft.Office.Interop.Outlook;
    using System;
    using Melvimex.Messages;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IMailDecryptionOperationsFacade
    {
        void SyncMailItemWithIncomingMessage(MailItem mail, IMelvimexMessage incomingMessage, bool saveMessagesUnencrypted, bool forceRefresh = false);
    }
}
