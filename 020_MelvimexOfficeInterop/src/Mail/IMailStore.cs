using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Finds mail items by entry id.
    /// </summary>
    public interface IMailStore
    {
        MailItem Get(string mailEntryId);
    }
}
