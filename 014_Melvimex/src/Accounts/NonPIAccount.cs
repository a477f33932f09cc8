/*
 * Token owner identified only by an account id; its domain, mode and tokens are never assigned
 * here and keep their defaults.
 */
namespace Melvimex.Accounts
{
    using Melvimex.Http;

    public class NonPIAccount : INonPIAccount, ITokenOwner
    {
        public NonPIAccount(string accountId)
        {
            this.AccountId = accountId;
        }

        public string AccountId { get; }

        public string Domain { get; }

        public AccountMode AccountMode { get; }

        public Token AccessToken { get; }

        public Token RefreshToken { get; }
    }
}
