/*
 * Resolves a draft's sender SMTP address by passing the wrapped Outlook mail item to an email
 * address helper.
 */
using Melvimex.Interop.Model.Contracts;
using Melvimex.Interop.Provider.Contracts;
using Melvimex.Office.Interop;

namespace Melvimex.Interop.Provider;

public class SmtpAddressProvider : ISmtpAddressProvider
{
    private readonly IOutlookEmailAddressUtilsFacade _outlookEmailAddressUtilsFacade;

    public SmtpAddressProvider(IOutlookEmailAddressUtilsFacade outlookEmailAddressUtilsFacade)
    {
        _outlookEmailAddressUtilsFacade = outlookEmailAddressUtilsFacade;
    }

    public string? GetSenderSmtpAddressOfDraft(IMailItem mailItem)
    {
        // The internal OutlookMailItem is null when the inspector's item was not a mail item.
        return _outlookEmailAddressUtilsFacade.GetSMTPAddressOfDraft(mailItem.OutlookMailItem);
    }
}
