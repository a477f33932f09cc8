/*
 * HTTP middleware that reacts to a failed request, either an InvalidOperationException or a 401
 * response. It tries to sign the request's owning account in again and, if that succeeds, replays
 * the same request. Requests with no owner, owners that are not accounts, and accounts already
 * logged in are only logged, and the original result is returned. The auto sign-in is called
 * without the non-interactive flag, so it may end in an interactive sign-in.
 */
using Melvimex.Common.Types;
using System.Net;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Account.Middleware
{
    public class SSOAutoSignInMiddleware : IHttpMiddleware
    {
        private readonly IAutoSignInManager _autoSignInManager;
        private readonly IApiService _apiService;
        private readonly ILogger _logger;

        public SSOAutoSignInMiddleware(
            IAutoSignInManager autoSignInManager,
            IApiService apiService,
            ILogger logger)
        {
            _autoSignInManager = autoSignInManager;
            
            _apiService = apiService;
            
            _logger = logger;
        }
        
        #region Methods

        public async Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, 
            RequestClaim<T> requestClaim) where T : Response
        {
            // With a null Response, the null-conditional gives a null status that does not equal
            // Unauthorized, so only the exception test can trigger the retry.
            if (requestResult.Exception is System.InvalidOperationException || ((Response)requestResult.Response)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Only retry authentication failures
                if (requestClaim.TokenOwner is IAccount account)
                {
                    if (account.IsLoggedIn)
                    {
                        _logger.LogMessage($"Auto re-login NOT required: " +
                                            $"Account {account.AccountId} with email {account.EmailAddress.Canonical} and request {requestClaim.RequestAction} is already logged in", ELogLevel.Info);
                    }
                    else
                    {
                        // The default flag is false, so the refresh-token-only attempt in
                        // TryAutoSignIn is skipped. What remains is its checks, the logged-in test
                        // and the interactive sign-in.
                        var autoSignInWasSuccessful = await _autoSignInManager.TryAutoSignIn(account);
                        // On success, the replayed request's result replaces the failed one
                        // returned to the caller.
                        if (autoSignInWasSuccessful)
                        {
                            _logger.LogMessage($"Auto re-login successful: " +
                                                $"Account {account.AccountId} with email {account.EmailAddress.Canonical} and request {requestClaim.RequestAction}", ELogLevel.Info);
                            
                            // User has signed in again and we can retry the request here
                            return await _apiService.Request<T>(requestClaim);
                        }

                        _logger.LogMessage($"Auto re-login NOT successful: Account {account.AccountId} with email " +
                                            $"{account.EmailAddress.Canonical} and request {requestClaim.RequestAction}", ELogLevel.Info);
                    }
                }
                else
                {
                    if (requestClaim.TokenOwner == null)
                    {
                        _logger.LogMessage(
                            "Not trying to auto re-login: Request was not made with from an account (e.g. a login request or a log request).", ELogLevel.Info);
                    }
                    else
                    {
                        _logger.LogMessage(
                            $"Not trying to auto re-login: Account has invalid TokenOwner of type {requestClaim.TokenOwner.GetType().FullName}.", ELogLevel.Info);
                    }
                    
                }
            }

            // Every path except a successful replay returns the original result unchanged.
            return requestResult;
        }

        #endregion
    }
}
