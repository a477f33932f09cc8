using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Saves mails; false when the save failed or was skipped.
    /// </summary>
    internal interface IMailSaveProvider
    {
        bool Save(global::Redemption.RDOMail mail);

        bool Save(MailItem mailItem);
    }
}
