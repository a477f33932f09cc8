using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore
{
    /// <summary>
    /// Resource for fetching a stored token once for a session.
    /// </summary>
    public class RestoreResourceType
    {
        private readonly ApiClient proxy;

        internal RestoreResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// URI Path: sessions/{session_uuid}/restore
        /// </summary>
        public string Url => "sessions/{session_uuid}/restore";

        /// <summary>
        /// Get retrieves the provided credentials object (usually a JWT) from the storage and marks it as the destroy state, thus after the call only once could be fetched. Response generates a external error code if the object is non-existing.
        /// </summary>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        /// <param name="sessionUuid">The UUID of the session</param>
        public virtual async Task<GetResponse> Get(string sessionUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // The session id is substituted into the template in the same way as for store.
            var path = this.Url;

            if (string.IsNullOrWhiteSpace(sessionUuid?.ToString()))
                throw new ArgumentException("Uri parameter sessionUuid cannot be null or empty!");
            path = path.Replace("{session_uuid}", sessionUuid.ToString());

            // No Authorization header is added here, unlike the other calls, so this request is
            // sent without the bearer token.
            var request = new HttpRequestMessage(new HttpMethod("GET"), path);

            // Custom headers are the only headers this request carries.
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            // The factory fallback matches the other calls.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
