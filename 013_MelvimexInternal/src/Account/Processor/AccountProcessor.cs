using Melvimex.Accounts;
using Melvimex.Common.Extensions;
using Melvimex.Internal.Account.Model;

namespace Melvimex.Internal.Account.Processor;

public class AccountProcessor : IPostSignInProcessor, IAccountMultiProcessor, IPostSignOutProcessor,
    IPostRemoveProcessor
{
    private readonly AccountRepository _accountRepository;
    private readonly List<IAccountProcessor> _processors = [];

    public AccountProcessor(AccountRepository accountRepository)
    {
        _accountRepository = accountRepository;
    }

    public void Register(IAccountProcessor processor)
    {
        _processors.Add(processor);
    }

    /// <summary>
    /// Runs each registered processor in order. For a primary account, each processor is also
    /// applied to its delegates before the next processor runs.
    /// </summary>
    public async Task Process(IAccount account)
    {
        foreach (var processor in _processors)
        {
            await processor.Process(account);

            // A delegated account is processed by every processor, but its own delegates
            // are never visited.
            if (account is DelegatedAccount)
            {
                //once we have reached a delegate we skip its delegates, otherwise delegated account to another 
                //delegated account will not work
                continue;
            }

            //the account is a main user, so if there are delegates, we want to perform the operations for those as well
            foreach (var da in _accountRepository.GetDelegated(account).ToList())
            {
                await processor.Process(da);
            }
        }
    }
}
