/*
 * Holds an owner's access and refresh tokens. Its methods set either token, set both together, or
 * unset either one or both.
 */
using Melvimex.Http;

namespace Melvimex.Accounts
{
    public interface ITokenStore
    {
        ITokenOwner Owner { get; }

        Token AccessToken { get; }

        Token RefreshToken { get; }

        void SetAccessToken(Token accessToken);

        void Set(Token accessToken, Token refreshToken);

        void SetRefreshToken(Token refreshToken);

        void UnsetAccessToken();

        void UnsetRefreshToken();

        void Unset();
    }
}
