/*
 * When a primary account signs out, each of its delegates is signed out locally and disabled. A
 * delegated account's own sign-out leaves other accounts alone.
 */
using Melvimex.Accounts;
using Melvimex.Internal.Account.Service;

namespace Melvimex.Internal.Account.Processor;

public class AccountSignOutProcessor : IAccountProcessor
{
    private readonly AccountRepository _accountRepository;
    private readonly IAccountManager _accountManager;
    private readonly SignOutService _signOutService;

    public AccountSignOutProcessor(AccountRepository accountRepository, IAccountManager accountManager, 
        SignOutService signOutService)
    {
        _accountRepository = accountRepository;
        _accountManager = accountManager;
        _signOutService = signOutService;
    }

    public async Task Process(IAccount account)
    {
        if (account.IsDelegated)
        {
            return;
        }

        foreach (var da in _accountRepository.GetDelegated(account).ToList())
        {
            // Only the local half of sign-out runs for delegates; no revoke call is made for them,
            // since they use the owner's token.
            await _signOutService.FinalizeTokenRevokation(da);
            _accountManager.Disable(da);
        }
    }
}
