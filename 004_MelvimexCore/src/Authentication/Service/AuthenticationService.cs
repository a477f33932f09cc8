/*
 * Exchanges a refresh token, a password or an authorization code for a pair of access and refresh
 * tokens, and revokes refresh tokens, through the shared API service. Each login method checks its
 * input and posts to the same login endpoint with a grant type and a session length in seconds. It
 * then hands the response to ProcessAuthenticationResponse, which maps status codes and error text
 * to AuthenticationException reasons before it builds an AuthConfirmation. An HttpRequestException
 * from any request is rewrapped, as a ConnectionProblem for logins or as a RevokeException for
 * revocation.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Authentication.Login;
using Melvimex.Configuration;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Mail;
using ApiRevoke = Melvimex.Communication.Api.Resources.Authentication.Revoke;
using Token = Melvimex.Http.Token;

namespace Melvimex.Core.Authentication.Service
{
    public class AuthenticationService : IMultiMethodAuthenticationService, ITokenRevokeService
    {
        /// <summary>
        /// Status 429. ProcessAuthenticationResponse compares the response status against it to
        /// report TooManyAttempts.
        /// </summary>
        private const HttpStatusCode TooManyRequests = (HttpStatusCode)429;

        private readonly IApiService _apiService;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        private readonly ILogger<AuthenticationService> _logger;

        public AuthenticationService(IApiService apiService, IOptionsMonitor<SystemConfiguration> systemConfiguration, ILogger<AuthenticationService> logger)
        {
            _apiService = apiService;
            _systemConfiguration = systemConfiguration;
            _logger = logger;
        }

        public async Task<AuthConfirmation> AuthenticateWithToken(EmailAddress emailAddress, Token refreshToken, TimeSpan refreshTokenLifetime, EGrantType grantType = EGrantType.RefreshToken)
        {
            // A token without a value is rejected before any network call. The session duration
            // sent is the refresh lifetime truncated to whole seconds, so 1.5 days becomes 129600.
            if (!refreshToken.HasValue)
            {
                throw new AuthenticationException(AuthenticationErrorReason.InvalidRefreshToken);
            }
            try
            {
                var result =
                    await _apiService.Request(apiClient => apiClient.Authentication.Login.Post(
                        new PostRequestParameter
                        {
                            GrantType = grantType,
                            Username = emailAddress.Canonical,
                            RefreshToken = refreshToken.Value,
                            MelvimexSessionDuration = (long)refreshTokenLifetime.TotalSeconds
                        })).ConfigureAwait(continueOnCapturedContext: false);

                // The null-conditional access keeps these debug lines from throwing when the
                // result or its OK content is null.
                _logger.LogDebug($"AuthenticationService => AuthenticateWithToken => Result Finished => result.StatusCode: '{ result?.StatusCode }'");
                _logger.LogDebug($"AuthenticationService => AuthenticateWithToken => Result Finished => result.ContentOK.AccountId: '{ result?.ContentOK?.AccountId }'");

                return await ProcessAuthenticationResponse(result, EGrantType.RefreshToken, refreshTokenLifetime);
            }
            catch (HttpRequestException exception)
            {
                // The failure is logged before it is wrapped, so the transport cause stays
                // visible. Callers only see the ConnectionProblem reason, with the cause as the
                // inner exception.
                _logger.LogError(exception, "AuthenticationService => AuthenticateWithToken Failed");
                throw new AuthenticationException(AuthenticationErrorReason.ConnectionProblem, exception);
            }
        }

        public async Task<AuthConfirmation> AuthenticateWithPassword(EmailAddress emailAddress, string password, TimeSpan refreshTokenLifetime)
        {
            // Only a null or empty password is refused here, without a request. A whitespace-only
            // password is still sent and judged by the server.
            if (string.IsNullOrEmpty(password))
            {
                throw new AuthenticationException(AuthenticationErrorReason.WrongPassword);
            }
            try
            {
                var result =
                    await _apiService.Request(apiClient => apiClient.Authentication.Login.Post(
                        new PostRequestParameter
                        {
                            GrantType = EGrantType.Password,
                            Username = emailAddress.Canonical,
                            Password = password,
                            MelvimexSessionDuration = (long)refreshTokenLifetime.TotalSeconds
                        })).ConfigureAwait(continueOnCapturedContext: false);

                return await ProcessAuthenticationResponse(result, EGrantType.Password, refreshTokenLifetime);
            }
            catch (HttpRequestException exception)
            {
                throw new AuthenticationException(AuthenticationErrorReason.ConnectionProblem, exception);
            }
        }

        public async Task<AuthConfirmation> AuthenticateWithAuthorizationCode(EmailAddress emailAddress, string authorizationCode, TimeSpan refreshTokenLifetime)
        {
            // Blank or whitespace codes are refused locally. No username goes with this grant, so
            // the account is identified from the server's reply.
            if (string.IsNullOrWhiteSpace(authorizationCode))
            {
                throw new AuthenticationException(AuthenticationErrorReason.InvalidAuthorizationCode);
            }
            try
            {
                var result = await _apiService.Request(apiClient => apiClient.Authentication.Login.Post(
                    new PostRequestParameter
                    {
                        GrantType = EGrantType.AuthorizationCode,
                        Code = authorizationCode,
                        MelvimexSessionDuration = (long)refreshTokenLifetime.TotalSeconds
                    }));

                // An OK reply naming a different user than the canonical address is rejected
                // before any status checks. This exception is not an HttpRequestException, so it
                // leaves the catch unchanged. A reply without OK content skips this check and is
                // classified by ProcessAuthenticationResponse.
                if (result.ContentOK != null && result.ContentOK.Username != emailAddress.Canonical)
                {
                    throw new AuthenticationException(AuthenticationErrorReason.InvalidAuthorizationCode);
                }

                return await ProcessAuthenticationResponse(result, EGrantType.AuthorizationCode, refreshTokenLifetime);
            }
            catch (HttpRequestException exception)
            {
                throw new AuthenticationException(AuthenticationErrorReason.ConnectionProblem, exception);
            }
        }

        public async Task Revoke(Token refreshToken)
        {
            // Revocation needs a token value. An empty token fails as a RevokeException without
            // contacting the server.
            if (!refreshToken.HasValue)
            {
                throw new RevokeException();
            }
            try
            {
                // The refresh token is both the body of the revoke request and the token handed to
                // the API service for the call itself.
                var result = await _apiService.Request(
                    apiClient => apiClient.Authentication.Revoke.Post(
                        new ApiRevoke.PostRequestParameter
                        {
                            Token = refreshToken.Value
                        }),
                    refreshToken);

                // Any non-OK status counts as failure, and the response body is not inspected.
                if (!result.IsOK)
                {
                    throw new RevokeException();
                }
            }
            catch (HttpRequestException exception)
            {
                throw new RevokeException(exception);
            }
        }

        /// <summary>
        /// The checks run in a fixed order. A 401 always ends in HandleResponseErrors, which always
        /// throws, and only OK responses with content reach token building.
        /// </summary>
        private async Task<AuthConfirmation> ProcessAuthenticationResponse(PostResponse response, EGrantType grantType, TimeSpan refreshTokenLifetime)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The raw body is read as text because the reason for a 401 is found by searching
                // its contents.
                var content = await response.RawContent.ReadAsStringAsync();

                HandleResponseErrors(content, grantType);
            }

            if (response.StatusCode == TooManyRequests)
            {
                throw new AuthenticationException(AuthenticationErrorReason.TooManyAttempts);
            }

            // Any other non-OK status, or an OK reply without parsed content, becomes Unknown.
            if (!response.IsOK || response.ContentOK == null)
            {
                throw new AuthenticationException(AuthenticationErrorReason.Unknown);
            }
            // Scope is a space-separated list. The password-change-only flag is true only when the
            // list is exactly CHANGEPASSWORD: "CHANGEPASSWORD" gives true, but "CHANGEPASSWORD
            // OTHER" gives false because it splits into two entries.
            var scope = response.ContentOK.Scope.Split(' ');

            // The access token lives for the server's ExpiresIn seconds, so 3600 gives one hour.
            // The refresh token gets the lifetime the caller requested. A missing MfaRequired flag
            // counts as false.
            return new AuthConfirmation(
                new Token(response.ContentOK.AccessToken, TimeSpan.FromSeconds(response.ContentOK.ExpiresIn)),
                new Token(response.ContentOK.RefreshToken, refreshTokenLifetime),
                response.ContentOK.AccountId,
                scope.Length == 1 && scope.Contains("CHANGEPASSWORD"),
                response.ContentOK.MfaRequired ?? false
            );
        }

        /// <summary>
        /// Turns a 401 body into a specific reason by searching for marker strings in order:
        /// suspension first, then IP range, then invalid credentials. It never returns normally,
        /// and a null body falls through to the generic Unauthorized reason.
        /// </summary>
        private static void HandleResponseErrors(string responseContent, EGrantType grantType)
        {
            if (responseContent?.Contains("ACCOUNT_SUSPENDED") == true)
            {
                throw new AuthenticationException(AuthenticationErrorReason.Suspended);
            }

            if (responseContent?.Contains("CLIENT_IP_NOT_IN_RANGE") == true)
            {
                throw new AuthenticationException(AuthenticationErrorReason.RestrictedIp);
            }

            if (responseContent?.Contains("INVALID_CREDENTIALS") == true)
            {
                // Invalid credentials are reported against whatever was presented: a password, a
                // refresh token or an authorization code. Any other grant type falls through to
                // Unauthorized.
                switch (grantType)
                {
                    case EGrantType.Password:
                        throw new AuthenticationException(AuthenticationErrorReason.WrongPassword);

                    case EGrantType.RefreshToken:
                        throw new AuthenticationException(AuthenticationErrorReason.InvalidRefreshToken);

                    case EGrantType.AuthorizationCode:
                        throw new AuthenticationException(AuthenticationErrorReason.InvalidAuthorizationCode);
                }
            }

            throw new AuthenticationException(AuthenticationErrorReason.Unauthorized);
        }
    }
}
