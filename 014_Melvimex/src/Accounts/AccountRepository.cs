/*
 * Read-only queries over the accounts held in the account store. The queries take a snapshot of
 * the store when they are called and filter it lazily. Accounts added later are therefore not
 * seen, while the flags tested are read from each account at enumeration time.
 */
namespace Melvimex.Accounts
{
    using System.Collections.Generic;
    using System.Linq;

    using Melvimex.Mail;

    public class AccountRepository : IAccountRepository
    {
        private readonly IAccountStore _accountStore;

        public AccountRepository(IAccountStore accountStore)
        {
            _accountStore = accountStore;
        }

        public IEnumerable<IAccount> GetAll()
        {
            return _accountStore.Accounts;
        }

        public IEnumerable<IAccount> GetEnabled()
        {
            return
                this.GetAll()
                .Where(a => a.IsEnabled);
        }
        public IEnumerable<IAccount> GetValid()
        {
            return this.GetAll().Where(account => account.IsValidAccount);
        }

        public IEnumerable<IAccount> GetPrimary()
        {
            return
                this.GetAll()
                .Where(a => !a.HasDelegate && a.Config.DelegateAccountId is null);
        }

        public IEnumerable<IAccount> GetPrimaryAndConnected()
        {
            return
                this.GetAll()
                .Where(a => a.IsLoggedIn && !a.HasDelegate);
        }

        public IEnumerable<IAccount> GetPrimaryOriginalAndInvalid()
        {
            return this
                   .GetAll()
                   .Where(account => account.IsOriginal && !account.IsValidAccount && !account.HasDelegate);
        }

        public IEnumerable<IAccount> GetDelegated(IAccount primaryAccount)
        {
            return
                this.GetAll()
                .Where(a =>
                           (a.Delegate == primaryAccount) ||
                           (a.IsDelegated && !string.IsNullOrWhiteSpace(primaryAccount.AccountId) && a.Config.DelegateAccountId == primaryAccount.AccountId));
        }

        public IAccount GetPrimary(IAccount delegatedAccount)
        {
            return delegatedAccount.Config.DelegateAccountId is null
                ? delegatedAccount
                : this
                    .GetAll()
                    .First(a => a.AccountId == delegatedAccount.Config.DelegateAccountId);
        }

        public IAccount Find(string accountId)
        {
            return this.GetAll().FirstOrDefault(a => a.AccountId == accountId);
        }

        public IAccount Find(EmailAddress email)
        {
            if (email == (EmailAddress)null)
            {
                return null;
            }

            return
                this.GetAll()
                .FirstOrDefault(a => a.EmailAddress == email || a.Aliases.Contains(email));
        }

        /// <summary>
        /// Returns any valid account, or null if none exist
        /// </summary>
        public IAccount FindValidAndConnected()
        {
            return
                this.GetAll()
                .FirstOrDefault(a => a.IsValidAccount && a.IsLoggedIn);
        }
    }
}
