/*
 * Contract for asynchronously fetching the current Session for the given access token.
 */
using System.Threading.Tasks;
using Melvimex.Core.Authentication.Model;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface ISessionService
    {
        Task<Session> GetCurrent(Token accessToken);
    }
}
