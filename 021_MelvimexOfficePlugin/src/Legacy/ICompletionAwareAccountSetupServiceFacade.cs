/*
 * Legacy contract exposing a single synchronous call to set up accounts.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface ICompletionAwareAccountSetupServiceFacade
    {
        void SetupAccounts();
    }
}
