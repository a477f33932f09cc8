/*
 * Implements the API service contract for tests by wrapping a local listener and one HttpClient
 * aimed at its base address. Each Request overload builds a new ApiClient on that HttpClient and
 * runs the request action once, with no retry or token refresh; the overloads given a token set it
 * as the OAuth access token. Answer, Method, Path and Body pass straight through to the listener.
 * Dispose releases the client before the listener.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common.Types;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;

namespace Melvimex.Tests.Core
{
    /// <summary>
    /// A listener on localhost that plays the backend, and an API service that sends each request once
    /// through a real API client to it.
    /// </summary>
    internal sealed class TestBackend : IApiService, IDisposable
    {
        private readonly Melvimex.Tests.Api.LocalBackend _backend = new Melvimex.Tests.Api.LocalBackend();
        private readonly HttpClient _http;

        public TestBackend()
        {
            // The base address makes the relative request paths ApiClient sends land on the
            // listener.
            _http = new HttpClient { BaseAddress = _backend.BaseAddress };
        }

        public string Method => _backend.Method;
        public string Path => _backend.Path;
        public string Body => _backend.Body;

        public Task Answer(HttpStatusCode status, string json, string pathEnding = null) => _backend.Answer(status, json, pathEnding);

        /// <summary>
        /// This overload sets no OAuth access token on the client.
        /// </summary>
        public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction) where T : Response => requestAction(new ApiClient(_http));

        /// <summary>
        /// The claim's action is run directly and its response wrapped in a RequestResult.
        /// </summary>
        public async Task<RequestResult<T>> Request<T>(RequestClaim<T> requestClaim) where T : Response => new RequestResult<T>(await Request(requestClaim.RequestAction));

        /// <summary>
        /// The token owner is not consulted; a token valid for one hour is built here and passed to
        /// the token overload.
        /// </summary>
        public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner) where T : Response => Request(requestAction, new Token("eyJa.eyJb.sig", TimeSpan.FromHours(1)));

        public void Disable() { }

        public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, Token accessToken) where T : Response
        {
            var client = new ApiClient(_http) { OAuthAccessToken = accessToken.Value };
            return requestAction(client);
        }

        /// <summary>
        /// The client is released first, then the listener it points at.
        /// </summary>
        public void Dispose()
        {
            _http.Dispose();
            _backend.Dispose();
        }
    }

    /// <summary>
    /// Logger whose three methods do nothing, for services that need an ILogger.
    /// </summary>
    internal sealed class TestLogger : Melvimex.Common.Interfaces.ILogger
    {
        public void LogError(string message, Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
        public void LogException(Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
        public void LogMessage(string message, ELogLevel level, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
    }
}
