/*
 * Read-only queries over accounts. They return filtered sequences (all, enabled, valid, primary
 * and combinations), navigate between a primary account and its delegated accounts, and look up
 * one account by id or email.
 */
using System.Collections.Generic;
using Melvimex.Mail;

namespace Melvimex.Accounts
{
    public interface IAccountRepository
    {
        IEnumerable<IAccount> GetAll();

        IEnumerable<IAccount> GetEnabled();

        IEnumerable<IAccount> GetValid();

        IEnumerable<IAccount> GetPrimary();

        IEnumerable<IAccount> GetPrimaryAndConnected();

        IEnumerable<IAccount> GetPrimaryOriginalAndInvalid();

        IEnumerable<IAccount> GetDelegated(IAccount primaryAccount);

        /// <summary>
        /// Maps a delegated account back to its primary, the reverse direction of GetDelegated.
        /// </summary>
        IAccount GetPrimary(IAccount delegatedAccount);

        IAccount Find(string accountId);

        IAccount Find(EmailAddress email);
    }
}
