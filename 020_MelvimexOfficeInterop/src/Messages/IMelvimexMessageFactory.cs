using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// Creates (or finds cached) messages for received and sent mails.
    /// </summary>
    public interface IMelvimexMessageFactory
    {
        IMelvimexMessage GetOrCreate(MelvimexMessageId melvimexMessageId, MailItem mailItem);
    }
}
