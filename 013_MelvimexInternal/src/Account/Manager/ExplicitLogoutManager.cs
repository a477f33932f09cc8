/*
 * Records, per canonical email address, whether a user explicitly logged out. The flag is kept
 * both in an in-memory concurrent dictionary and in persistent data under a key named after
 * HasExplicitlyLoggedOut. Setting or clearing a status spreads from the given account to the
 * accounts the repository lists as its delegates and to its primary account, so related accounts
 * share one flag. Reading combines both stores, and either one reporting true is enough.
 */
using System.Collections.Concurrent;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Collections;

namespace Melvimex.Internal.Account.Manager
{
    public class ExplicitLogoutManager : IExplicitLogoutManager
    {
        private readonly ConcurrentDictionary<string, bool> _accountsExplicitLogoutStatus = new ConcurrentDictionary<string, bool>();
        private readonly AccountRepository _accountRepository;
        private readonly IPersistentData _persistentData;

        public ExplicitLogoutManager(
            AccountRepository accountRepository, 
            IPersistentData persistentData)
        {
            _accountRepository = accountRepository;

            _persistentData = persistentData;
        }

        #region Interface
        
        public bool HasExplicitlyLoggedOut(string emailAddress)
        {
            if (emailAddress == null)
                return false;

            // A missing key leaves valFromMemory false. A persisted value that is absent or cannot
            // be parsed as a boolean leaves valFromFile false, so an unknown address reads as not
            // logged out.
            _accountsExplicitLogoutStatus.TryGetValue(emailAddress, out bool valFromMemory);
	        _ = bool.TryParse(_persistentData.Get(emailAddress, nameof(HasExplicitlyLoggedOut)), out bool valFromFile);
            // Either store wins when true; for example, memory false and a persisted "True" gives
            // true.
            return valFromMemory || valFromFile;
        }

        public void AddOrUpdateExplicitLogoutStatus(IAccount account, bool toggle)
        {
            if (account == null || string.IsNullOrWhiteSpace(account?.EmailAddress?.Canonical))  return;

            // The update lambda ignores the old value, so the latest toggle always overwrites. The
            // persisted text is bool.ToString(), "True" or "False", which bool.TryParse in
            // HasExplicitlyLoggedOut reads back.
            _accountsExplicitLogoutStatus.AddOrUpdate(account.EmailAddress.Canonical, toggle, (_, __) => toggle);
            _persistentData.Set(account.EmailAddress.Canonical, nameof(HasExplicitlyLoggedOut), toggle.ToString());
            
            // ToList materialises the delegated accounts before the loop writes. Entries that are
            // null or have no canonical email are skipped rather than ending the loop.
            foreach (var delegatedAccount in _accountRepository.GetDelegated(account).ToList())
            {
                if (delegatedAccount == null || string.IsNullOrWhiteSpace(delegatedAccount?.EmailAddress?.Canonical)) continue;

                _accountsExplicitLogoutStatus.AddOrUpdate(delegatedAccount.EmailAddress.Canonical, toggle, (_, __) => toggle);
                _persistentData.Set(delegatedAccount.EmailAddress.Canonical, nameof(HasExplicitlyLoggedOut), toggle.ToString());
            }
            
            // The primary account, when the repository returns one, receives the same value as the
            // account and its delegates.
            var primaryAccount = _accountRepository.GetPrimary(account);
            if (primaryAccount != null)
            {
                _accountsExplicitLogoutStatus.AddOrUpdate(primaryAccount.EmailAddress.Canonical, toggle, (_, __) => toggle);
                _persistentData.Set(primaryAccount.EmailAddress.Canonical, nameof(HasExplicitlyLoggedOut), toggle.ToString());
            }
        }

        public void RemoveExplicitLogoutStatus(IAccount account)
        {
            if (account == null || string.IsNullOrWhiteSpace(account?.EmailAddress?.Canonical)) return;

            _accountsExplicitLogoutStatus.TryRemove(account.EmailAddress.Canonical, out _);
            // Persistent data is removed by address alone, without the key used by Set.
            _persistentData.Remove(account.EmailAddress.Canonical);

            foreach (var delegatedAccount in _accountRepository.GetDelegated(account).ToList())
            {
                if (delegatedAccount == null || string.IsNullOrWhiteSpace(delegatedAccount?.EmailAddress?.Canonical)) continue;

                _accountsExplicitLogoutStatus.TryRemove(delegatedAccount.EmailAddress.Canonical, out _);
                _persistentData.Remove(delegatedAccount.EmailAddress.Canonical);
            }
            
            var primaryAccount = _accountRepository.GetPrimary(account);
            if (primaryAccount != null)
            {
                _accountsExplicitLogoutStatus.TryRemove(primaryAccount.EmailAddress.Canonical, out _);
                _persistentData.Remove(primaryAccount.EmailAddress.Canonical);
            }
        }

        #endregion
    }
}
