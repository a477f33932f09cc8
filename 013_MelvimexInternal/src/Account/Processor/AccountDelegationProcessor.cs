/*
 * Keeps the delegated accounts of a primary account in line with the delegation profiles the
 * server returns. Process skips delegated accounts. It fetches the delegations and stops without
 * changes if that fails. It then clears the delegation of local accounts the response no longer
 * lists. For each listed delegation it either refreshes an existing delegated account or builds a
 * new one from a generated config. A primary account at the same address is replaced in that case.
 * UpdateAccountState then copies the owner's refresh token and profile data into the delegate,
 * saves its config and signs it in.
 */
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Account.Exception;
using Melvimex.Core.Account.Provider;
using Melvimex.Core.Security.Exception;
using Melvimex.Core.Security.Service;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Account.Processor;

public class AccountDelegationProcessor : IAccountProcessor
{
    private readonly AccountDelegationProvider _accountDelegationProvider;
    private readonly IAccountFragmentProvider _accountFragmentProvider;
    private readonly ISessionManager _sessionManager;
    private readonly IAccountManager _accountManager;
    private readonly AccountRepository _accountRepository;
    private readonly ILogger _logger;

    public AccountDelegationProcessor(AccountDelegationProvider accountDelegationProvider,
        IAccountFragmentProvider accountFragmentProvider, IAccountManager accountManager,
        ISessionManager sessionManager, AccountRepository accountRepository, ILogger logger)
    {
        _accountDelegationProvider = accountDelegationProvider;
        _accountFragmentProvider = accountFragmentProvider;
        _accountManager = accountManager;
        _sessionManager = sessionManager;
        _accountRepository = accountRepository;
        _logger = logger;
    }

    public async Task Process(IAccount account)
    {
        // Delegations are only read for primary accounts; a delegate's own delegations are never
        // fetched here.
        if (account.IsDelegated)
        {
            return;
        }

        IEnumerable<DelegationProfileResponse>? delegations = null;
        try
        {
            delegations = await _accountDelegationProvider.ForAccount(account);
        }
        catch (AccountDelegationsRetrievalException e)
        {
            _logger.LogMessage(e.Message, ELogLevel.Info);
        }
        catch (Exception e)
        {
            _logger.LogException(e);
        }

        // A null result means the fetch failed, so existing delegations are kept rather than
        // cleared against an empty list.
        if (delegations == null)
        {
            return;
        }

        // Runs before the loop so that accounts dropped by the server are released before the
        // remaining ones are refreshed or created.
        ClearOutdatedDelegations(account, delegations);

        foreach (var delegation in delegations)
        {
            _logger.LogMessage("Processing delegated account " + delegation.Email +
                               " of primary account " + account.EmailAddress.Canonical, ELogLevel.Info);

            // The email is the matching key. A found account that is not an IMelvimexAccount
            // becomes null and takes the create path.
            var existingAccount = _accountRepository.Find(Mail.EmailAddress.CreateValid(delegation.Email)) as IMelvimexAccount;

            //if the account already was known with a local config, update that one instead of creating a new one
            if (existingAccount is DelegatedAccount)
            {
                // An already known delegate keeps its local config; it is refreshed and re-enabled
                // instead of being recreated.
                UpdateAccountState(existingAccount, account, delegation);
                _accountManager.Enable(existingAccount);
            }
            else
            {
                if (existingAccount is PrimaryAccount)
                {
                    //account became a delegated account, purge primary account
                    _accountManager.Remove(existingAccount);
                }

                // New delegates go config, then fragment, then account manager, the same route
                // that AccountSetupService uses for stored fragments.
                var config = CreateAccountConfig(account, delegation);
                var fragment = _accountFragmentProvider.FromConfig(config);
                var createdAccount = _accountManager.Create(fragment);
                UpdateAccountState(createdAccount, account, delegation);
            }
        }
    }

   

    private void ClearOutdatedDelegations(IAccount? account, IEnumerable<DelegationProfileResponse>? delegations)
    {
        if (account == null || delegations == null)
        {
            return;
        }

        // Example: owner id A, local delegates X and Y both pointing to A, response lists X and Z;
        // only Y is selected and its delegation is cleared.
        var outdatedDelegations = _accountRepository.GetAll().Where(a =>
            a.Config.DelegateAccountId == account.AccountId &&
            !delegations.Any(d => d.Uuid == a.AccountId)).ToList();

        if (outdatedDelegations == null)
        {
            return;
        }

        foreach (var outdatedDelegation in outdatedDelegations)
        {
            _accountManager.ClearDelegation(outdatedDelegation);
        }
    }

    private UserConfiguration CreateAccountConfig(IAccount? owner, DelegationProfileResponse delegation)
    {
        var config = new UserConfiguration();
        config.AccountId = delegation.Uuid;
        config.EmailAddress = delegation.Email;
        config.Aliases = delegation.Aliases.ToHashSet();
        // The null-forgiving operator relies on Process always passing the non-null primary
        // account as owner.
        config.DelegateAccountId = owner!.AccountId;
       
        try
        {
            // The owner's refresh token is stored encrypted under a key from GetKey for this
            // delegation's Uuid and the "Secret" label.
            config.Secret = SecureDataEncryptor.Encrypt(SecureDataEncryptor.GetKey(delegation.Uuid, "Secret"),
                owner.RefreshToken.Value);
        }
        catch (SecureDataEncryptionException e)
        {
            // If encryption fails, no secret is stored; the delegate still receives the owner's
            // refresh token through its token store.
            config.Secret = null;
            _logger.LogError("Failed to encrypt the token for account " + config.AccountId, e);
        }

        // Guards against an account naming itself as its delegate, which would make it its own
        // owner.
        if (config.AccountId != null && config.AccountId == config.DelegateAccountId)
        {
            config.DelegateAccountId = null;
            _logger.LogMessage("Account with id " + config.AccountId +
                               " has his own id set as a DelegateAccountId. Setting DelegateAccountId to null",
                ELogLevel.Warning);
        }

        return config;
    }

    private MelvimexProfile CreateProfile(DelegationProfileResponse delegation, IAccount account)
    {
        // The profile is linked back to the account; if the account is not an IMelvimexAccount,
        // that link is null.
        return new MelvimexProfile(delegation.FullName, delegation.NickName, delegation.PhoneNumber, delegation.Language,
            delegation.OrganizationName, delegation.OrganizationLogo, delegation.Picture, account as IMelvimexAccount);
    }


    private void UpdateAccountState(IAccount? account, IAccount owner, DelegationProfileResponse delegation)
    {
        if (account == null)
        {
            return;
        }

        (account as IMelvimexAccount)?.ReOpen();
        // The owner link and DelegateAccountId are set on every update, so a re-enabled delegate
        // always points at the current owner.
        account.Delegate = owner;
        account.Config.DelegateAccountId = owner.AccountId;
        // Delegates authenticate with the owner's refresh token, so the connection state is
        // recomputed only after the token is in place.
        account.TokenStore.SetRefreshToken(owner.RefreshToken);
        (account as IMelvimexAccount).Profile = CreateProfile(delegation, account);
        account.UpdateConnectionState();
        // The config is saved before signing in so the persisted state already carries the owner
        // link and token data.
        MelvimexCore.Get<IUserConfigurationManager>().Update((account as IAccount).Config, account);
        _sessionManager.SignInWithoutInteraction(account);
    }
}
