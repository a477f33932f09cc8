/*
 * Describes an account built from an email address, an original flag and its user configuration,
 * optionally with an account id, delegate id and refresh token. The longer constructor chains to
 * the shorter one, so the address is parsed into an EmailAddress in both cases; the short form
 * leaves id, delegate and token unset.
 */
namespace Melvimex.Accounts
{
    using System.Collections.Generic;

    using Melvimex.Configuration.UserConfiguration;
    using Melvimex.Http;
    using Melvimex.Mail;

    public class AccountFragment : IAccountFragment
    {
        public string AccountId { get; }

        public bool IsOriginal { get; }

        public string DelegateAccountId { get; }

        /// <summary>
        /// True whenever a delegate id was given; an empty string still counts as delegated.
        /// </summary>
        public bool IsDelegated => DelegateAccountId is not null;

        /// <summary>
        /// Starts empty, and neither constructor adds to it.
        /// </summary>
        public ICollection<string> Aliases { get; } = new List<string>();

        public EmailAddress EmailAddress { get; }

        public Token RefreshToken { get; }

        public UserConfiguration Config { get; }

        public AccountFragment(string emailAddress, bool isOriginal, UserConfiguration config)
        {
            this.EmailAddress = new EmailAddress(emailAddress);

            this.IsOriginal = isOriginal;

            this.Config = config;
        }

        public AccountFragment(string emailAddress, bool isOriginal, UserConfiguration config, string accountId, string delegateAccountId, Token refreshToken)
            : this(emailAddress, isOriginal, config)
        {
            this.AccountId = accountId;
            this.DelegateAccountId = delegateAccountId;
            this.RefreshToken = refreshToken;
        }
    }
}
