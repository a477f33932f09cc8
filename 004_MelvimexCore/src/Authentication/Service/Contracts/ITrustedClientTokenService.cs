/*
 * Contract for obtaining a trusted client token string using an access token.
 */
using System.Threading.Tasks;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface ITrustedClientTokenService
    {
        Task<string> RetrieveToken(Token accessToken);
    }
}
