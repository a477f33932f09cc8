/*
 * Refreshes an account's alias set from the alias provider and keeps aliases exclusive across
 * accounts. If retrieval fails, the current aliases stay unchanged. On success, the account's set
 * is replaced. The account's own address is then removed from every other account's alias set, so
 * a signed-in address is never treated as someone else's alias.
 */
using Melvimex.Common.Types;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Account.Exception;
using Melvimex.Core.Account.Provider;

namespace Melvimex.Internal.Account.Processor;

public class AccountAliasProcessor : IAccountProcessor
{
    private readonly AccountRepository _accountRepository;
    private readonly AccountAliasProvider _accountAliasProvider;
    private readonly ILogger _logger;

    public AccountAliasProcessor(AccountRepository accountRepository, AccountAliasProvider accountAliasProvider,
        ILogger logger)
    {
        _accountRepository = accountRepository;
        _accountAliasProvider = accountAliasProvider;
        _logger = logger;
    }

    public async Task Process(IAccount account)
    {
        HashSet<Mail.EmailAddress>? aliases = null;
        try
        {
            aliases = await _accountAliasProvider.ForAccount(account);
        }
        catch (AccountAliasesRetrievalException e)
        {
            // A retrieval exception is expected often enough to log as Info; any other failure is
            // logged as an exception. Both leave aliases null.
            _logger.LogMessage(e.Message, ELogLevel.Info);
        }
        catch (Exception e)
        {
            _logger.LogException(e);
        }

        if (aliases == null)
        {
            return;
        }

        // Clear followed by UnionWith replaces the contents of the existing set rather than
        // swapping in a new instance, so anything holding that set sees the update.
        account.Aliases.Clear();
        account.Aliases.UnionWith(aliases);

        //remove this account from all account owner contexts when present to make sure the account is not considered an alias by other accounts
        _accountRepository.GetAll().Where(a => a != account && a.Aliases.Contains(account.EmailAddress)).Map(a =>
        {
            a.Aliases.Remove(account.EmailAddress);
        });
    }
}
