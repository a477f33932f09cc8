namespace Melvimex.OfficePlugin.Legacy;

using System;
using System.Collections.Generic;
using Melvimex.Legacy;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;

/// <summary>
/// Forwards to the static AccountUtils helpers of the add-in.
/// </summary>
[Obsolete("DO NOT USE! Only here for legacy reasons.")]
internal class AccountUtilsFacade : IAccountUtilsFacade
{
    public List<string> GetMailboxAddresses()
    {
        return AccountUtils.GetMailboxAddresses();
    }
}
