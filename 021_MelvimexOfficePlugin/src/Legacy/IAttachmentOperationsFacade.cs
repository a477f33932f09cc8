/*
 * Legacy contract for processing a mail's attachments against its Melvimex draft; forceUpdate
 * defaults to false.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Messages;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IAttachmentOperationsFacade
    {
        void ProcessAttachments(MailItem mail, IMelvimexDraftMessage message, bool forceUpdate = false);
    }
}
