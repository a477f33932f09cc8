/*
 * One middleware step: takes a request result together with the claim it came from and
 * asynchronously returns a result of the same Response type.
 */
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Model;

namespace Melvimex.Core.Http.Middleware.Contracts
{
    public interface IHttpMiddleware
    {
        Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, RequestClaim<T> requestClaim) where T : Response;
    }
}
