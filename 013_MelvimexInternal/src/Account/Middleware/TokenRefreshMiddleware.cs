using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;

namespace Melvimex.Internal.Account.Middleware
{
    /// <summary>
    /// When a request of an account is refused as unauthorized (its access token expired), signs the account in
    /// again with its refresh token and repeats the request once. Accounts without a refresh token, or whose user
    /// signed out on purpose, are left alone.
    /// </summary>
    public class TokenRefreshMiddleware : IHttpMiddleware
    {
        private readonly ISessionManager _sessionManager;
        private readonly IApiService _apiService;
        private readonly IExplicitLogoutManager _explicitLogoutManager;
        private readonly ILogger<TokenRefreshMiddleware> _logger;

        public TokenRefreshMiddleware(
            ISessionManager sessionManager,
            IApiService apiService,
            IExplicitLogoutManager explicitLogoutManager,
            ILogger<TokenRefreshMiddleware> logger)
        {
            _sessionManager = sessionManager;
            _apiService = apiService;
            _explicitLogoutManager = explicitLogoutManager;
            _logger = logger;
        }

        #region Methods

        public async Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, RequestClaim<T> requestClaim) where T : Response
        {
            if (((Response)requestResult.Response)?.StatusCode != HttpStatusCode.Unauthorized) return requestResult;
            if (!(requestClaim.TokenOwner is IAccount account) || !account.RefreshToken.HasValue) return requestResult;
            if (_explicitLogoutManager.HasExplicitlyLoggedOut(account.EmailAddress.Canonical)) return requestResult;

            _logger.LogInformation($"Access token refused for account {account.AccountId}: signing in with the refresh token.");
            await _sessionManager.SignInWithoutInteraction(account);

            if (!account.IsLoggedIn)
            {
                _logger.LogInformation($"Token refresh failed for account {account.AccountId}.");
                return requestResult;
            }

            // The claim has MiddlewareApplied set by now, so the repeated request runs no middleware again.
            return await _apiService.Request(requestClaim);
        }

        #endregion
    }
}
