using System;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Model;
using Melvimex.Http;

namespace Melvimex.Core.Http.Service.Contracts
{
    public interface IApiService
    {
        /// <summary>
        /// Requests without a token, or with a claim returning a result wrapper.
        /// </summary>
        Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction) where T : Response;

        Task<RequestResult<T>> Request<T>(RequestClaim<T> requestClaim) where T : Response;

        /// <summary>
        /// These overloads send a request with a token owner or a given access token.
        /// </summary>
        Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner) where T : Response;

        Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, Token accessToken) where T : Response;

        /// <summary>
        /// Cuts off every later request of this service (the running version is no longer supported).
        /// </summary>
        void Disable();
    }
}
