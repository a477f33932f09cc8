using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store
{
    /// <summary>
    /// Resource for the per-session token store; delete clears it and put fills it.
    /// </summary>
    public class StoreResourceType
    {
        private readonly ApiClient proxy;

        internal StoreResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// URI Path: sessions/{session_uuid}/store
        /// </summary>
        public string Url => "sessions/{session_uuid}/store";

        /// <summary>
        /// Delete removes the session and all cookies and headers from the storage.
        /// </summary>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        /// <param name="sessionUuid">The UUID of the session</param>
        public virtual async Task<DeleteResponse> Delete(string sessionUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Path building and id checks match the other session calls.
            var path = this.Url;

            if (string.IsNullOrWhiteSpace(sessionUuid?.ToString()))
                throw new ArgumentException("Uri parameter sessionUuid cannot be null or empty!");
            path = path.Replace("{session_uuid}", sessionUuid.ToString());

            var request = new HttpRequestMessage(new HttpMethod("DELETE"), path);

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

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            // A cancelled token surfaces as an exception from SendAsync, not as a response value.
            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new DeleteResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        /// <summary>
        /// Put stores the provided credentials object (usually a JWT) in the storage for a period of (when provided) the maximum age given in seconds. Tokens that are older are destroyed. After the transfer of the session to Outlook, the store is empty again.
        /// </summary>
        /// <param name="sessionUuid">The UUID of the session</param>
        /// <param name="contentBody">Request body for PUT</param>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        public virtual async Task<PutResponse> Put(string sessionUuid, Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store.PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // The session id goes into the path; the token itself travels only in the body.
            var path = this.Url;

            if (string.IsNullOrWhiteSpace(sessionUuid?.ToString()))
                throw new ArgumentException("Uri parameter sessionUuid cannot be null or empty!");
            path = path.Replace("{session_uuid}", sessionUuid.ToString());

            var request = new HttpRequestMessage(new HttpMethod("PUT"), path);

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

            // Validation only calls the handler; the request is still sent afterwards even when
            // validation fails. With no handler set, no validation runs at all.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            // The body is set before the cancel factory runs, so the factory sees the complete
            // request including content.
            request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store.PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new PutResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
