using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Mail;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Validates addresses and finds the SMTP address that owns a mail or store.
    /// </summary>
    public interface IEmailAddressUtilities
    {
        EmailAddress GetEmailAddressOfOwner(MailItem mailItem, IEnumerable<string> listOwnerMustBeIn = null);

        bool IsValidEmailAddress(string emailAddress);

        string GetMailAddressFromStore(Store store);
    }
}
