using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// Creates (or finds cached) draft messages for draft mails.
    /// </summary>
    public interface IMelvimexDraftMessageFactory
    {
        IMelvimexDraftMessage? GetOrCreate(MelvimexMessageId? melvimexMessageId, MailItem? mailItem, bool sendWithMelvimex = false);

        void ClearPreferencesFromPersistentData(MelvimexMessageId melvimexMessageId);
    }
}
