using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    /// <summary>
    /// This wraps the trusted-clients collection endpoint. It shares the ApiClient with the nested
    /// per-id resource built in the constructor.
    /// </summary>
    public class TrustedClientsResourceType
    {
        private readonly ApiClient proxy;

        public Authentication.TrustedClients.TrustedClientId.TrustedClientIdResourceType TrustedClientId { get; private set; }

        internal TrustedClientsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            TrustedClientId = new Authentication.TrustedClients.TrustedClientId.TrustedClientIdResourceType(proxy);
        }

        /// <summary>
        /// Create a resource URL
        /// </summary>
        public string Url => "authentication/trusted-clients";

        /// <summary>
        /// Get all trusted client
        /// </summary>
        /// <param name="cancellationToken">When provided, the request will be cancelled once the token is cancelled</param>
        /// <param name="completionOption">Defines when the operation should complete when reading a response</param>
        /// <param name="additionalHeaders">Defines additional HTTP headers to be added to this single request</param>
        /// <returns>A response object with possibly a typed response object that represents the response from the server</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Thrown when the server response is indicating a failure</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the caller didn't specify an OAuth access token</exception>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // The path is relative, so the client's base address must be set for the request to
            // resolve.
            var compiledUri = "authentication/trusted-clients";
            var req = new HttpRequestMessage(new HttpMethod("GET"), compiledUri);
            // The token is checked before anything is sent. A null or empty token throws instead
            // of sending an unauthenticated request.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response;
            if (additionalHeaders != null)
            {
                // Headers are added with Add, so a key already present on the request, such as
                // Authorization, can throw or gain a second value.
                foreach (var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }
            // The factory only supplies a token when the caller passed none. It receives the
            // finished request, so it can base the choice on it.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(req);
            }
            if (cancellationToken.HasValue)
            {
                // The response is returned without checking the status. Callers must inspect
                // StatusCode themselves.
                response = await proxy.Client.SendAsync(req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The raw content is handed over undisposed. The response object's Content getter
            // reads it later.
            var responseObject = new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
            return responseObject;
        }

        /// <summary>
        /// Create a trusted client
        /// </summary>
        /// <param name="cancellationToken">When provided, the request will be cancelled once the token is cancelled</param>
        /// <param name="completionOption">Defines when the operation should complete when reading a response</param>
        /// <param name="additionalHeaders">Defines additional HTTP headers to be added to this single request</param>
        /// <returns>A response object with possibly a typed response object that represents the response from the server</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Thrown when the server response is indicating a failure</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the caller didn't specify an OAuth access token</exception>
        public virtual async Task<PostResponse> Post(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // This sends a POST with no body.
            var compiledUri = "authentication/trusted-clients";
            var req = new HttpRequestMessage(new HttpMethod("POST"), compiledUri);
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response;
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(req);
            }
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            var responseObject = new PostResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
            return responseObject;
        }

        /// <summary>
        /// Put a trusted client
        /// </summary>
        /// <param name="contentBody">PutRequestParameter content</param>
        /// <param name="cancellationToken">When provided, the request will be cancelled once the token is cancelled</param>
        /// <param name="completionOption">Defines when the operation should complete when reading a response</param>
        /// <param name="additionalHeaders">Defines additional HTTP headers to be added to this single request</param>
        /// <returns>A response object with possibly a typed response object that represents the response from the server</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Thrown when the server response is indicating a failure</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the caller didn't specify an OAuth access token</exception>
        public virtual async Task<PutResponse> Put(PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            var compiledUri = "authentication/trusted-clients";
            var req = new HttpRequestMessage(new HttpMethod("PUT"), compiledUri);
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response;
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }
            // Validation only reports through the callback and never stops the request. With no
            // callback set, Validate is not called at all. A null contentBody throws here whenever
            // a callback is set.
            if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
            // The body is attached before the cancel-token factory runs, so the factory sees the
            // complete request.
            req.Content = new ObjectContent(typeof(Authentication.TrustedClients.PutRequestParameter), contentBody, new JsonMediaTypeFormatter());
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(req);
            }
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            var responseObject = new PutResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
            return responseObject;
        }

    }
}
