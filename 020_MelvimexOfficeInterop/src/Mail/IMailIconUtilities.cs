/*
 * SetIcon accepts a mail in any of several forms: a Redemption mail, an entry id, an Outlook item
 * or a Melvimex message id. Its doSave flag defaults to true.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Mail;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Sets the Melvimex icons and footer on mails.
    /// </summary>
    public interface IMailIconUtilities
    {
        void SetIcon(global::Redemption.RDOMail mail, MailIcon icon, bool doSave = true);

        void SetIcon(string entryId, MailIcon icon, bool doSave = true);

        void SetIcon(MailItem mailItem, MailIcon icon, bool doSave = true);

        void SetIcon(MelvimexMessageId melvimexMessageId, MailIcon icon, bool doSave = true);

        void SetIcon(MailItem mailItem, MelvimexMessageId melvimexMessageId, MailIcon icon, bool doSave = true);

        /// <summary>
        /// Unlike SetIcon, this method defaults doSave to false, so by default the mail is not
        /// saved unless the caller asks for it.
        /// </summary>
        bool SetSecuredIconIfNeeded(MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false);

        bool SetSentViaMelvimexFooterIfNeeded(MailItem mailItem, string footer, MelvimexMessageId melvimexMessageId);
    }
}
