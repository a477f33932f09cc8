using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// Finds the message id of a mail or an entry id.
    /// </summary>
    public interface IMelvimexMessageIdResolver
    {
        MelvimexMessageId GetOrCreate(MailItem mailItem);

        MelvimexMessageId GetOrCreate(string mailEntryId);
    }
}
