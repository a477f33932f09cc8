using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Writes one MAPI property of a mail.
    /// </summary>
    internal interface IMailPropertyStore
    {
        void Set(string propertyUri, object propertyValue, MailItem mailItem, bool doSave = false);
    }
}
