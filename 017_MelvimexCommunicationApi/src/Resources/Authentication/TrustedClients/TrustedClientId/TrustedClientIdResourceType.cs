using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients.TrustedClientId
{
    /// <summary>
    /// This handles a single trusted client addressed by id within the trusted-clients path.
    /// </summary>
    public class TrustedClientIdResourceType
    {
        private readonly ApiClient proxy;

        internal TrustedClientIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Create a resource URL
        /// </summary>
        public string Url => "authentication/trusted-clients/{trusted_client_id}";

        /// <summary>
        /// Delete a trusted client
        /// </summary>
        /// <param name="trustedClientId">Trusted client identifier</param>
        /// <param name="cancellationToken">When provided, the request will be cancelled once the token is cancelled</param>
        /// <param name="completionOption">Defines when the operation should complete when reading a response</param>
        /// <param name="additionalHeaders">Defines additional HTTP headers to be added to this single request</param>
        /// <returns>A response object with possibly a typed response object that represents the response from the server</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Thrown when the server response is indicating a failure</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the caller didn't specify an OAuth access token</exception>
        public virtual async Task<DeleteResponse> Delete(String trustedClientId, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // The id is inserted as given without URL-escaping. Characters such as '/' or '?'
            // change the path that is sent.
            var compiledUri = "authentication/trusted-clients/{trusted_client_id}";
            // A null, empty or whitespace-only id throws ArgumentException before the token check,
            // so no request is built.
            if (string.IsNullOrWhiteSpace(trustedClientId)) throw new ArgumentException("Uri parameter trustedClientId cannot be null or empty!"); compiledUri = compiledUri.Replace("{trusted_client_id}", trustedClientId);
            var req = new HttpRequestMessage(new HttpMethod("DELETE"), compiledUri);
            // A missing token throws only after the id has passed validation.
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

            var responseObject = new DeleteResponse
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
