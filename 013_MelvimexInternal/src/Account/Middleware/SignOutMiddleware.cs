/*
 * Middleware that signs the owning account out whenever a request made on its behalf reaches it
 * while the owner has no refresh token. The request result is passed through unchanged in every
 * case.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;

namespace Melvimex.Internal.Account.Middleware
{
    public class SignOutMiddleware : IHttpMiddleware
    {
        private readonly ISessionManager _sessionManager;

        public SignOutMiddleware(ISessionManager sessionManager)
        {
            _sessionManager = sessionManager;
        }

        #region Methods
        
        public async Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, RequestClaim<T> requestClaim) where T : Response
        {
            if (!(requestClaim.TokenOwner is IAccount account)) return requestResult;
            
            // The request's outcome is not inspected; only the owner's refresh token decides
            // whether sign-out runs.
            if (!requestClaim.TokenOwner.RefreshToken.HasValue)
                await _sessionManager.SignOut(account);

            return requestResult;
        }
        
        #endregion
    }
}
