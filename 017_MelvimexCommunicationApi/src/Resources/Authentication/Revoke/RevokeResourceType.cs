using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Revoke
{
    /// <summary>
    /// This posts a token to be revoked as a form-encoded body.
    /// </summary>
    public class RevokeResourceType
    {
        private readonly ApiClient proxy;

        internal RevokeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Create a resource URL
        /// </summary>
        public string Url => "authentication/revoke";

        /// <summary>
        /// Revoke an access token or refresh token.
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
            var compiledUri = "authentication/revoke";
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
            // A null contentBody throws here after the headers have been set. No request is sent
            // in that case.
            req.Content = contentBody.CreateFormUrlEncoded();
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
