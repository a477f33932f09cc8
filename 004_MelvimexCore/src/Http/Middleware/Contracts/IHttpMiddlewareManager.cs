/*
 * Collects middleware through Register and applies them to a request result through Apply, which
 * has the same signature as a single IHttpMiddleware's Apply.
 */
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Model;

namespace Melvimex.Core.Http.Middleware.Contracts
{
    public interface IHttpMiddlewareManager
    {
        void Register(IHttpMiddleware middleware);

        Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, RequestClaim<T> requestClaim) where T : Response;
    }
}
