/*
 * Builds account fragments either from a stored user configuration or from a bare email address
 * with an empty configuration. For a stored configuration, the encrypted refresh-token secret is
 * decrypted with a key derived from the account id. The result is wrapped in a Token whose
 * lifetime comes from the current system configuration. The public methods are virtual and can be
 * overridden.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Http;
using System;
using Microsoft.Extensions.Logging;

namespace Melvimex.Core.Account.Provider
{
    [UsedImplicitly]
    public class AccountFragmentProvider : IAccountFragmentProvider
    {
        private readonly IOptionsMonitor<SystemConfiguration> _options;
        private readonly ILogger<AccountFragmentProvider> _logger;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountFragmentProvider"/> class.
        /// </summary>
        /// <param name="options">An <see cref="IOptionsMonitor{TOptions}"/> implementation.</param>
        /// <param name="logger">An <see cref="ILogger{TCategoryName}"/> implementation.</param>
        public AccountFragmentProvider(IOptionsMonitor<SystemConfiguration> options, ILogger<AccountFragmentProvider> logger)
        {
            _options = options;
            _logger = logger;
        }
        #endregion Constructors

        #region IAccountFragmentProvider Members
        public virtual AccountFragment FromConfig(UserConfiguration userConfig)
        {
            var fragment = new AccountFragment(
                                userConfig.EmailAddress,
                                userConfig.IsOriginal,
                                userConfig,
                                userConfig.AccountId,
                                userConfig.DelegateAccountId,
                                DecryptRefreshToken(userConfig));

            // Aliases are copied one by one into the fragment's own collection after the fragment
            // has been constructed.
            foreach (var alias in userConfig.Aliases)
            {
                fragment.Aliases.Add(alias);
            }

            return fragment;
        }

        /// <inheritdoc/>
        public virtual AccountFragment FromEmail(string email, bool isOriginal)
        {
            return new AccountFragment(email, isOriginal, new UserConfiguration());
        }
        #endregion IAccountFragmentProvider Members

        #region Methods
        /// <summary>
        /// Returns the default Token when there is no secret or when decryption fails. Any other
        /// exception from key derivation or decryption propagates to the caller.
        /// </summary>
        private Token DecryptRefreshToken(UserConfiguration userConfig)
        {
            if (string.IsNullOrEmpty(userConfig.Secret))
            {
                return default;
            }

            try
            {
                var key = Security.Service.SecureDataEncryptor.GetKey(userConfig.AccountId, nameof(UserConfiguration.Secret));
                var decryptedSecret = Security.Service.SecureDataEncryptor.Decrypt(key, userConfig.Secret);

                // CurrentValue is read on each call, so a reloaded ShortRefreshTokenTTL applies to
                // every token decrypted afterwards.
                return new Token(decryptedSecret, _options.CurrentValue.ShortRefreshTokenTTL);
            }
            catch (Security.Exception.SecureDataDecryptionException e)
            {
                // The failure is logged at debug level with the account id. The fragment is still
                // built, without a refresh token.
                _logger.LogDebug(e,
                    $"Could not decrypt {nameof(UserConfiguration.Secret)} for account with id {userConfig.AccountId}. Returning default Token.");
                return default;
            }
        }
        #endregion Methods
    }
}
