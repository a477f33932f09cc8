using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Sessions.Current
{
    /// <summary>
    /// Resource for the session that belongs to the current access token.
    /// </summary>
    public class CurrentResourceType
    {
        private readonly ApiClient proxy;

        internal CurrentResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// URI Path: sessions/current
        /// </summary>
        public string Url => "sessions/current";

        /// <summary>
        /// Details of the current session
        /// </summary>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // The path has no placeholders, so no argument check is needed.
            var path = this.Url;

            var request = new HttpRequestMessage(new HttpMethod("GET"), path);

            // Requires the access token; without it the call throws before sending.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            // Explicit token first, factory second, otherwise no cancellation.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Returns the raw response wrapper; details are read from ContentOK.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
