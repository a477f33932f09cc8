/*
 * Declares the contract for one current message: getting, setting and deleting it, testing an
 * entry id or message id against it, and getting a draft message for a mail.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// The message the add-in currently works on.
    /// </summary>
    public interface ICurrentMessageManager
    {
        IMelvimexMessageBase Get();

        bool IsCurrentMessage(string mailEntryId);

        bool IsCurrentMessage(MelvimexMessageId melvimexMessageId);

        IMelvimexDraftMessage GetDraftMessage(MelvimexMessageId melvimexMessageId, MailItem mailItem, bool sendWithMelvimex = false);

        void Set(IMelvimexMessageBase melvimexMessage);

        void DeleteMessage(IMelvimexMessageBase? melvimexMessage);

        void DeleteCurrentMessage();
    }
}
