/*
 * Obsolete lookup of the AccountMode for an email address, with the same shape as
 * IAccountModeResolver.Resolve(string).
 */
using Melvimex.Accounts;

namespace Melvimex.Legacy
{
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IEmailAddressUtilsFacade
    {
        AccountMode GetAccountMode(string emailAddress);
    }
}
