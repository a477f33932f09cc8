using Melvimex.Accounts;
using Melvimex.Configuration.UserConfiguration;

namespace Melvimex.Internal.Account.Processor;

public class AccountUpdateProcessor : IAccountProcessor
{
    private readonly IUserConfigurationManager _userConfigurationManager;

    public AccountUpdateProcessor(IUserConfigurationManager userConfigurationManager)
    {
        _userConfigurationManager = userConfigurationManager;
    }

    /// <summary>
    /// Reopens a Melvimex account and persists its config before the connection state is recomputed.
    /// </summary>
    public async Task Process(IAccount account)
    {
        (account as Models.Interfaces.IMelvimexAccount)?.ReOpen();
        _userConfigurationManager.Update(account.Config, account);
        account.UpdateConnectionState();
    }
}
