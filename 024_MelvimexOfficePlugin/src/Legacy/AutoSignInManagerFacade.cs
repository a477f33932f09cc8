/*
 * Forwards auto sign-in requests to the IAutoSignInManager that the core service locator returns
 * at the time of each call, and returns its task unchanged.
 */
namespace Melvimex.OfficePlugin.Legacy;

using System;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Legacy;

[Obsolete("DO NOT USE! Only here for legacy reasons.")]
public class AutoSignInManagerFacade : IAutoSignInManagerFacade
{
    private IAutoSignInManager AutoSignInManager => MelvimexCore.Get<IAutoSignInManager>();

    public Task<bool> TryAutoSignIn(IAccount account, bool tryWithoutUserInteraction = false)
    {
        return AutoSignInManager.TryAutoSignIn(account, tryWithoutUserInteraction);
    }
}
