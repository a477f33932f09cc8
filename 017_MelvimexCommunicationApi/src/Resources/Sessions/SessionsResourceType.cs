/*
 * Root of the sessions branch. The constructor builds the SessionByUuid and Current children with
 * the same ApiClient, and Get lists sessions. Get builds a request from the relative Url, requires
 * an OAuth token, adds caller headers, chooses a cancellation token and sends the request. It then
 * wraps the status, raw content, headers and reason phrase in a GetResponse without reading the
 * body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Sessions
{
    public class SessionsResourceType
    {
        /// <summary>
        /// Shared with all children; its token and factory are read on each call, not captured at
        /// construction.
        /// </summary>
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.SessionByUuidResourceType SessionByUuid { get; private set; }
        public Melvimex.Communication.Api.Resources.Sessions.Current.CurrentResourceType Current { get; private set; }

        internal SessionsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.SessionByUuid = new Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.SessionByUuidResourceType(proxy);
            this.Current = new Melvimex.Communication.Api.Resources.Sessions.Current.CurrentResourceType(proxy);
        }

        /// <summary>
        /// URI Path: sessions
        /// </summary>
        public string Url => "sessions";

        /// <summary>
        /// List of API sessions
        /// </summary>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // This path has no placeholders, so no parameter check or Replace is needed.
            var path = this.Url;

            var request = new HttpRequestMessage(new HttpMethod("GET"), path);

            // The token is checked before anything is sent; a null or empty token throws instead
            // of sending an unauthenticated request.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    // These are request headers only, so content headers such as Content-Type
                    // cannot be added through this dictionary.
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            // An explicitly passed token, even CancellationToken.None, wins. The factory runs only
            // when no token is passed, and it receives the finished request with all its headers.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            // ConfigAwait comes from the client and decides whether the continuation resumes on
            // the captured context.
            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Non-success statuses are returned rather than thrown, so callers must inspect
            // StatusCode.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
