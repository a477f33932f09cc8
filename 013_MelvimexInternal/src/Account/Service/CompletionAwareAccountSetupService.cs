/*
 * Runs account setup from the stored account fragments at most until it reports success. A lock
 * serializes callers. Setup is skipped when any account is already stored or when the application
 * state already marks setup complete. Otherwise the setup service's boolean result is written into
 * that completion flag.
 */
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Core.Account.Service.Contracts;

namespace Melvimex.Internal.Account.Service;

public class CompletionAwareAccountSetupService
{
    private readonly IAccountFragmentStore _accountFragmentStore;
    private readonly IAccountSetupService _accountSetupService;
    private readonly AccountRepository _accountRepository;
    private readonly IApplicationState _applicationState;
    private readonly object _lock = new();

    public CompletionAwareAccountSetupService(
        IAccountFragmentStore accountFragmentStore,
        IAccountSetupService accountSetupService,
        AccountRepository accountRepository,
        IApplicationState applicationState)
    {
        _accountFragmentStore = accountFragmentStore;
        _accountSetupService = accountSetupService;
        _accountRepository = accountRepository;
        _applicationState = applicationState;
    }

    public void SetupAccounts()
    {
        lock (_lock)
        {
            if (_accountRepository.GetAll().Any() || _applicationState.Value.IsAccountsSetupComplete)
            {
                return;
            }

            var accountsFragments = _accountFragmentStore.AccountFragments;

            // A false result leaves the flag unset, so a later call retries setup while the
            // repository is still empty.
            _applicationState.Value.IsAccountsSetupComplete = _accountSetupService.SetupAccounts(accountsFragments);
        }
    }
}
