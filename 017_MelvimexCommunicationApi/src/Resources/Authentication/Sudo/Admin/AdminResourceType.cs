using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Sudo.Admin
{
    /// <summary>
    /// This posts the admin password to obtain a token for critical operations.
    /// </summary>
    public class AdminResourceType
    {
        private readonly ApiClient proxy;

        internal AdminResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Create a resource URL
        /// </summary>
        public string Url => "authentication/sudo/admin";

        /// <summary>
        /// Create a provider token to perform critical operations.
        /// </summary>
        /// <param name="contentBody">PostRequestParameter content</param>
        /// <param name="cancellationToken">When provided, the request will be cancelled once the token is cancelled</param>
        /// <param name="completionOption">Defines when the operation should complete when reading a response</param>
        /// <param name="additionalHeaders">Defines additional HTTP headers to be added to this single request</param>
        /// <returns>A response object with possibly a typed response object that represents the response from the server</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Thrown when the server response is indicating a failure</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the caller didn't specify an OAuth access token</exception>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            var compiledUri = "authentication/sudo/admin";
            var req = new HttpRequestMessage(new HttpMethod("POST"), compiledUri);
            // A bearer token is still required, so the password only elevates an existing session.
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
            // A password that fails validation is still sent. The callback is the only signal.
            if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
            // The password travels as a JSON body with the property name "password".
            req.Content = new ObjectContent(typeof(Authentication.Sudo.Admin.PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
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

    }
}
