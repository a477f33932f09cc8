/*
 * Resolves the setup service from MelvimexCore on each call and runs its account setup.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Internal.Account.Service;

public class CompletionAwareAccountSetupServiceFacade : ICompletionAwareAccountSetupServiceFacade
{
    public void SetupAccounts()
    {
        MelvimexCore.Get<CompletionAwareAccountSetupService>().SetupAccounts();
    }
}
