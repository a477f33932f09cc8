/*
 * Holds the application's accounts in one observable list. Add deduplicates by account id, or by
 * canonical email while an account has no id, replacing the matching entry rather than adding a
 * second one. Listeners attached through CollectionChanged are wired straight to the inner list,
 * so they receive its Add, Replace, Remove and Reset notifications.
 */
namespace Melvimex.Accounts
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Observable account list whose mutations are serialized on Lock; reading Accounts returns
    /// a snapshot taken under that lock.
    /// </summary>
    public class AccountStore : IAccountStore
    {
        private readonly ILogger<AccountStore> _logger;

        public AccountStore(ILogger<AccountStore> logger)
        {
            _logger = logger;
        }

        public IEnumerable<IAccount> Accounts { get { lock (Lock) { return _accounts.ToList(); } } }

        public object Lock { get; } = new object();

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Notifications are raised inside the lock taken by Add, Remove and Clear, so handlers
            // run while Lock is held.
            add => _accounts.CollectionChanged += value;
            remove => _accounts.CollectionChanged -= value;
        }

        private readonly ObservableCollection<IAccount> _accounts = new ();

        public void Add(IAccount account)
        {
            lock (Lock)
            {
                _logger.LogTrace($@"Trying to add account '{account.EmailAddress.Canonical}' with accountID '{account.AccountId ?? "<empty>"}' to store");
                // Example: an account with id 'A' matches a stored entry with id 'A' even if its
                // email differs; an account with a blank id is matched on canonical email instead.
                var index = string.IsNullOrWhiteSpace(account.AccountId)
                    ? _accounts.IndexOf(a => a.EmailAddress.Canonical == account.EmailAddress.Canonical)
                    : _accounts.IndexOf(a => a.AccountId == account.AccountId);

                if (index >= 0)
                {
                    // Replacing keeps the entry's position and raises one Replace notification
                    // instead of a Remove and an Add.
                    this._accounts[index] = account;
                    _logger.LogTrace($@"Account '{account.EmailAddress.Canonical}' with accountID '{account.AccountId}' already exists in store.");
                }
                else
                {
                    this._accounts.Add(account);
                    _logger.LogTrace($@"Account '{account.EmailAddress.Canonical}' with accountID '{account.AccountId}' added to store");
                }
            }
        }

        public bool Remove(IAccount account)
        {
            lock (Lock)
            {
                // Matches by the collection's equality for IAccount, not by id; returns false and
                // changes nothing when the account is not present.
                var removed = this._accounts.Remove(account);
                return removed;
            }
        }

        public void Clear()
        {
            lock (Lock)
            {
                // Raises a single Reset notification rather than one Remove per account.
                this._accounts.Clear();
            }
        }
    }
}
