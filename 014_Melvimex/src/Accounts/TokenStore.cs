/*
 * Holds an owner's access and refresh tokens, which change only through the setters here.
 */
namespace Melvimex.Accounts
{
    using Melvimex.Http;

    public class TokenStore : ITokenStore
    {
        public ITokenOwner Owner { get; }

        public Token AccessToken { get; private set; }

        public Token RefreshToken { get; private set; }

        public TokenStore(ITokenOwner owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Same effect as SetAccessToken; the refresh token is untouched.
        /// </summary>
        public void Set(Token accessToken)
        {
            this.AccessToken = accessToken;
        }

        public void SetAccessToken(Token accessToken)
        {
            this.AccessToken = accessToken;
        }

        public void SetRefreshToken(Token refreshToken)
        {
            this.RefreshToken = refreshToken;
        }

        public void Set(Token accessToken, Token refreshToken)
        {
            this.SetAccessToken(accessToken);
            this.SetRefreshToken(refreshToken);
        }

        public void UnsetAccessToken()
        {
            // Resets to Token's default value.
            this.AccessToken = default;
        }

        public void UnsetRefreshToken()
        {
            this.RefreshToken = default;
        }

        /// <summary>
        /// Clears both tokens; the owner reference stays.
        /// </summary>
        public void Unset()
        {
            this.UnsetAccessToken();
            this.UnsetRefreshToken();
        }
    }
}
