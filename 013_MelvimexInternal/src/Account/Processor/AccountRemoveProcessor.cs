/*
 * When a primary account is removed, all of its delegated accounts are removed with it; a
 * delegated account removes nothing.
 */
using Melvimex.Accounts;

namespace Melvimex.Internal.Account.Processor;

public class AccountRemoveProcessor : IAccountProcessor
{
    private readonly AccountRepository _accountRepository;
    private readonly IAccountManager _accountManager;

    public AccountRemoveProcessor(AccountRepository accountRepository, IAccountManager accountManager)
    {
        _accountRepository = accountRepository;
        _accountManager = accountManager;
    }

    public Task Process(IAccount account)
    {
        if (account.IsDelegated)
        {
            return Task.CompletedTask;
        }

        // Iterates a copy, so changes Remove makes to the repository cannot disturb the
        // enumeration.
        foreach (var da in _accountRepository.GetDelegated(account).ToList())
        {
            _accountManager.Remove(da);
        }

        return Task.CompletedTask;
    }
}
