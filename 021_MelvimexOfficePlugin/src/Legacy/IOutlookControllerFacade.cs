/*
 * Legacy contract for the controller of the plugin's Outlook integration. It answers state
 * queries, such as whether sending is in progress, and resolves the current message or mail. It
 * also receives item events for attachments, deletion, forwarding, replying, sending and writes.
 * Through their ADXCancelEventArgs, OnBeforeDelete and OnSend can cancel the Outlook action, and
 * the two OnStart methods return a bool result.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;
    using AddinExpress.MSO;
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Messages;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IOutlookControllerFacade
    {
        bool IsBusySending { get; }
        bool IsOutlookInForeFront();
        IMelvimexMessageBase GetCurrentMessage();
        void ShowMessageBoxWhenChangingAccount();
        void OnSendUsingAccountChanged();
        void OnAttachmentAdd(Attachment attachment);
        void OnAttachmentRemove(Attachment attachment);
        void OnBeforeDelete(MailItem item, ADXCancelEventArgs e);
        bool OnStartForward(MailItem forwardMail);
        /// <summary>
        /// With expectedMelvimexId null, no message id is required to match; logWhenCalled can
        /// silence the log on frequent calls.
        /// </summary>
        MailItem GetCurrentMailFromContext(MelvimexMessageId expectedMelvimexId = null, bool logWhenCalled = true);
        bool OnStartReply(MailItem replyMail, bool replyAll);
        void OnSend(ADXCancelEventArgs e);
        void OnProcessWrite();
    }
}
