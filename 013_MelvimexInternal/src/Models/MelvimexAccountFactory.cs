/*
 * Turns an account fragment into a concrete account. A delegated fragment yields a
 * DelegatedAccount and any other fragment a PrimaryAccount, both built from the fragment's email,
 * original flag, account id, refresh token and config. The logger is the only state and writes one
 * trace line per account made.
 */
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;
using Melvimex.Internal.Account.Model;

namespace Melvimex.Internal.Models
{
    public class MelvimexAccountFactory : IMelvimexAccountFactory
    {
        private readonly ILogger<MelvimexAccountFactory> _logger;

        public MelvimexAccountFactory(ILogger<MelvimexAccountFactory> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Virtual, so a derived factory can change how accounts are built. IsDelegated alone picks
        /// the type, and only the delegated branch also passes DelegateAccountId.
        /// </summary>
        public virtual IAccount Make(IAccountFragment accountFragment)
        {
            if (accountFragment.IsDelegated)
            {
                // The null-conditional on EmailAddress and the "<empty>" fallback keep a fragment
                // with missing email or id from failing while it is logged.
                _logger.LogTrace($"Creating delegated account from fragment with email '{accountFragment.EmailAddress?.Canonical}' with accountID '{accountFragment.AccountId ?? "<empty>"}'");
                return new DelegatedAccount(
                    accountFragment.EmailAddress,
                    accountFragment.IsOriginal,
                    accountFragment.AccountId,
                    accountFragment.RefreshToken,
                    accountFragment.Config,
                    accountFragment.DelegateAccountId);
            }

            _logger.LogTrace($"Creating primary account from fragment with email '{accountFragment.EmailAddress?.Canonical}' with accountID '{accountFragment.AccountId ?? "<empty>"}'");
            return new PrimaryAccount(
                accountFragment.EmailAddress,
                accountFragment.IsOriginal,
                accountFragment.AccountId,
                accountFragment.RefreshToken,
                accountFragment.Config);
        }
    }
}
