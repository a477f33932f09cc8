/*
 * Builds accounts from stored fragments at setup and starts background sign-in for valid primary
 * accounts. It returns whether every fragment was processed without an exception.
 */
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Account.Service.Contracts;
using Melvimex.Internal.Account.Model;

namespace Melvimex.Internal.Account.Service
{
    public class AccountSetupService : IAccountSetupService
    {
        private readonly IAccountManager _accountManager;
        private readonly ISessionManager _sessionManager;

        public AccountSetupService(IAccountManager accountManager, ISessionManager sessionManager)
        {
            _accountManager = accountManager;
            _sessionManager = sessionManager;
        }

        public bool SetupAccounts(IEnumerable<IAccountFragment> accountFragments)
        {
            try
            {
                foreach (var fragment in accountFragments)
                {
                    var account = _accountManager.Create(fragment);
                    // Delegates are not signed in here; they are signed in when the delegation
                    // processor refreshes them from their owner.
                    if (account is PrimaryAccount && account.IsValidAccount)
                    {
                        // The sign-in is not awaited, so setup does not wait on network
                        // authentication.
                        _sessionManager.SignInWithoutInteraction(account).Forget();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // One failing fragment stops the loop; accounts created before it remain, and the
                // caller only sees false.
                MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Error);
                return false;
            }
        }
    }
}
