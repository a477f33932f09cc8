/*
 * Wraps the static OutlookEmailAddressUtils helpers behind IOutlookEmailAddressUtilsFacade,
 * letting callers use an interface in place of the static class. Each mail item and the optional
 * list of candidate users are passed straight through.
 */
namespace Melvimex.OfficePlugin.Controllers;

using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using Melvimex.Office.Interop;

[Obsolete("DO NOT USE! Only here for legacy reasons.")]
internal class OutlookEmailAddressUtilsFacade : IOutlookEmailAddressUtilsFacade
{
    public string GetSMTPAddressOfDraft(MailItem mailItem)
    {
        return OutlookEmailAddressUtils.GetSMTPAddressOfDraft(mailItem);
    }

    public string GetSMTPAddressOfNonDraft(MailItem mailItem, List<string>? potentialUsers = null)
    {
        return OutlookEmailAddressUtils.GetSMTPAddressOfNonDraft(mailItem, potentialUsers);
    }

    public string GetSMTPAddressOfSenderOfNonDraft(MailItem mailItem, List<string>? potentialUsers = null)
    {
        return OutlookEmailAddressUtils.GetSMTPAddressOfSenderOfNonDraft(mailItem, potentialUsers);
    }
}
