/*
 * Immutable result of a successful authentication. AuthConfirmationProcessor copies its tokens,
 * account id and password flag onto the account. Requires2FA can still be overridden by a verified
 * trusted-device token.
 */
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Model
{
    public class AuthConfirmation
    {
        public Token AccessToken { get; }
        public Token RefreshToken { get; }
        public string AccountId { get; }
        public bool MustChangePassword { get; }
        public bool Requires2FA { get; }

        public AuthConfirmation(Token accessToken, Token refreshToken, string accountId, bool mustChangePassword, bool requires2FA)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            AccountId = accountId;
            MustChangePassword = mustChangePassword;
            Requires2FA = requires2FA;
        }
    }
}
