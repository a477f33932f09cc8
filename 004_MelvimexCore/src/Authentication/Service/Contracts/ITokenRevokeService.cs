/*
 * Contract for revoking a refresh token; completes without a result.
 */
using System.Threading.Tasks;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface ITokenRevokeService
    {
        Task Revoke(Token refreshToken);
    }
}
