/*
 * Coordinates the account lifecycle across the account store, repository, user configuration and
 * logout state. Lookups go through the repository, which reads the store. Creation builds an
 * account from a fragment, puts it in the store and then updates its configuration. Removal
 * deletes the configuration, then the store entry, then runs post-removal work. Enable and Disable
 * change the configuration flag and then remove and re-add the account, so store listeners see the
 * change.
 */
namespace Melvimex.Accounts
{
    using System;
    using System.Linq;

    using Microsoft.Extensions.Logging;

    using Melvimex.Configuration.UserConfiguration;
    using Melvimex.Legacy;
    using Melvimex.Mail;

    public class AccountManager : IAccountManager
    {
        private readonly IAccountRepository _accountRepository;
        private readonly IAccountFragmentProvider _accountFragmentProvider;
        private readonly IAccountStore _accountStore;
        private readonly IMelvimexAccountFactory _accountFactory;
        private readonly IPostRemoveProcessor _postRemoveProcessor;
        private readonly IAccountUtilsFacade _accountUtilsFacade;
        private readonly IUserConfigurationManager _userConfigurationManager;
        private readonly IExplicitLogoutManager _explicitLogoutManager;
        private readonly ILogger<AccountManager> _logger;

        public AccountManager(IAccountRepository accountRepository,
                              IAccountFragmentProvider accountFragmentProvider,
                              IAccountStore accountStore,
                              IMelvimexAccountFactory accountFactory,
                              IPostRemoveProcessor postRemoveProcessor,
                              IAccountUtilsFacade accountUtilsFacade,
                              IUserConfigurationManager userConfigurationManager,
                              IExplicitLogoutManager explicitLogoutManager,
                              ILogger<AccountManager> logger)
        {
            _accountRepository = accountRepository;
            _accountFragmentProvider = accountFragmentProvider;
            _accountStore = accountStore;
            _accountFactory = accountFactory;
            _postRemoveProcessor = postRemoveProcessor;
            _accountUtilsFacade = accountUtilsFacade;
            _userConfigurationManager = userConfigurationManager;
            _explicitLogoutManager = explicitLogoutManager;
            _logger = logger;
        }

        public IAccount GetOrCreateAccount(EmailAddress email)
        {
            // The repository matches either the address itself or any of an account's aliases, so
            // an alias does not create a second account.
            var account = _accountRepository.Find(email);

            if (account is not null)
            {
                return account;
            }

            // An account is original when its address matches one of the mailbox addresses,
            // compared case-insensitively.
            var isOriginal = _accountUtilsFacade
                             .GetMailboxAddresses()
                             .Any(x => x.Equals(email.Original, StringComparison.OrdinalIgnoreCase));

            // The fragment is built from the address as originally written, not from its canonical
            // form.
            var accountFragment = _accountFragmentProvider.FromEmail(email.Original, isOriginal);

            return Create(accountFragment);
        }

        public IAccount GetAccount(EmailAddress email)
        {
            var account = _accountRepository.Find(email);
            if (account is not null)
            {
                // An account flagged invalid that already holds an id has its connection state
                // refreshed before it is returned; one without an id is returned as it is.
                if (account.ConnectionStatus == Internal.Models.ConnectionStatus.InvalidAccount && !string.IsNullOrWhiteSpace(account.AccountId))
                {
                    account.UpdateConnectionState();
                }

                return account;
            }

            // Unlike GetOrCreateAccount, an unknown address yields null and nothing is created.
            return null;
        }

        public IAccount Create(IAccountFragment accountFragment)
        {
            var account = _accountFactory.Make(accountFragment);

            _logger.LogTrace("Creating account from fragment and adding it to store for '{EmailAddress}' with accountID '{AccountId}' With refreshtoken? {HasRefreshToken}", account.EmailAddress.Canonical, account.AccountId, account.RefreshToken.HasValue);

            // Add replaces any stored account with the same id or canonical email; the
            // configuration update that follows writes only if the account has an id.
            _accountStore.Add(account);
            _userConfigurationManager.Update(account.Config, account);
            return account;
        }

        public void Remove(IAccount account)
        {
            // Accounts that may not be removed stay in the store and keep their configuration.
            if (!account.CanBeRemoved)
            {
                return;
            }

            // The configuration folder is deleted first, then the store entry; post-removal
            // processing runs last, on an account that is no longer stored.
            _userConfigurationManager.Remove(account.Config);
            _accountStore.Remove(account);
            _postRemoveProcessor.Process(account);
        }

        public void Enable(IAccount account)
        {
            // No store notification is raised when the state already matches.
            if (account.IsEnabled)
            {
                return;
            }

            account.Config.IsEnabled = true;
            this.ForceStoreItemUpdate(account);
        }

        public void Disable(IAccount account)
        {
            if (!account.IsEnabled)
            {
                return;
            }

            account.Config.IsEnabled = false;
            this.ForceStoreItemUpdate(account);
        }

        public void ClearDelegation(IAccount account)
        {
            // Only the in-memory configuration changes here; this method updates neither the store
            // nor the configuration file.
            account.Config.DelegateAccountId = null;
            _explicitLogoutManager.AddOrUpdateExplicitLogoutStatus(account, true);
        }

        /// <summary>
        /// Disabling/enabling and delegating accounts doesn't raise the updated event, forcing the store to trigger an update event.
        /// NOTE acccount properties are configured at runtime (never persisted), so we have to trigger an update event.
        /// e.g. EnabledCount, PrimaryAccount, PrimaryAccountsConnected, CanDelegateAccounts
        /// </summary>
        /// <param name="account"></param>
        private void ForceStoreItemUpdate(IAccount account)
        {
            _logger.LogTrace($@"Removing and re-adding the account '{account.EmailAddress.Canonical}' with accountID '{account.AccountId}' in account store.");
            // Removing and then adding moves the account to the end of the store's list and raises
            // Remove and Add notifications, where a plain Add would only replace it in place.
            _accountStore.Remove(account);
            _accountStore.Add(account);
        }
    }
}
