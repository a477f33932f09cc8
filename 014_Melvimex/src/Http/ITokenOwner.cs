/*
 * Read-only access and refresh tokens, inherited by INonPIAccount and IAccount and returned by
 * ITokenStore.Owner.
 */
namespace Melvimex.Http
{
    public interface ITokenOwner
    {
        Token AccessToken { get; }

        Token RefreshToken { get; }
    }
}
