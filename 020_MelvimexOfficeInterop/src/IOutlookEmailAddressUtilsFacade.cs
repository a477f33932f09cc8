using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop
{
    /// <summary>
    /// Resolves the SMTP addresses of drafts and received or sent mail.
    /// </summary>
    public interface IOutlookEmailAddressUtilsFacade
    {
        string GetSMTPAddressOfDraft(MailItem mailItem);

        string GetSMTPAddressOfNonDraft(MailItem mailItem, List<string>? potentialUsers = null);

        string GetSMTPAddressOfSenderOfNonDraft(MailItem mailItem, List<string>? potentialUsers = null);
    }
}
