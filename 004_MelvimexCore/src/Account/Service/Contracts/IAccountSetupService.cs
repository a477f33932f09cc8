/*
 * Contract that sets up accounts from account fragments and reports a boolean result.
 */
using System.Collections.Generic;
using Melvimex.Accounts;

namespace Melvimex.Core.Account.Service.Contracts
{
    public interface IAccountSetupService
    {
        bool SetupAccounts(IEnumerable<IAccountFragment> accountFragments);
    }
}
