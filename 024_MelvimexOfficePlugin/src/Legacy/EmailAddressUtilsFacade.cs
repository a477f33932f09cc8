namespace Melvimex.OfficePlugin.Legacy;

using System;
using Melvimex.Accounts;
using Melvimex.Legacy;
using Melvimex.OfficePlugin.Controllers;

/// <summary>
/// Forwards to the static OutlookEmailAddressUtils helpers of the add-in.
/// </summary>
[Obsolete("DO NOT USE! Only here for legacy reasons.")]
internal class EmailAddressUtilsFacade : IEmailAddressUtilsFacade
{
    public AccountMode GetAccountMode(string emailAddress)
    {
        return OutlookEmailAddressUtils.GetAccountMode(emailAddress);
    }
}
