using Microsoft.Office.Interop.Outlook;
using Melvimex.Mail;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// Keeps a draft message's subject and body in step with its mail.
    /// </summary>
    public interface IMelvimexDraftMessageUpdater
    {
        bool SetBody(IMelvimexDraftMessage message, BodyType bodyType, string bodyText);

        bool UpdateBody(IMelvimexDraftMessage message, MailItem mailItem);
    }
}
