using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid
{
    /// <summary>
    /// Resource for a single session, addressed by UUID; it also owns the store and restore
    /// sub-resources.
    /// </summary>
    public class SessionByUuidResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store.StoreResourceType Store { get; private set; }
        public Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore.RestoreResourceType Restore { get; private set; }

        internal SessionByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Store = new Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store.StoreResourceType(proxy);
            this.Restore = new Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore.RestoreResourceType(proxy);
        }

        /// <summary>
        /// URI Path: sessions/{session_uuid}
        /// </summary>
        public string Url => "sessions/{session_uuid}";

        /// <summary>
        /// Details of this session
        /// </summary>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        /// <param name="sessionUuid">The UUID of the session</param>
        public virtual async Task<GetResponse> Get(string sessionUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // The template placeholder must match the Replace below exactly, or the literal braces
            // would be sent in the path.
            var path = this.Url;

            // Whitespace-only and null identifiers are rejected before any request is built, so no
            // call reaches the service without a session id.
            if (string.IsNullOrWhiteSpace(sessionUuid?.ToString()))
                throw new ArgumentException("Uri parameter sessionUuid cannot be null or empty!");
            // The value is inserted as is, without escaping; characters such as a slash would
            // change the path.
            path = path.Replace("{session_uuid}", sessionUuid.ToString());

            var request = new HttpRequestMessage(new HttpMethod("GET"), path);

            // Throws when no access token is set, so the request is never sent unauthenticated.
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

            // The factory runs after all headers are set, so it sees the final request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The body is not read here; parsing happens later through the Content property.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        /// <summary>
        /// Delete deletes a specified API session.
        /// </summary>
        /// <param name="cancellationToken">Cancel the (async) execution of the method call</param>
        /// <param name="completionOption">Should we wait for the response to be completely loaded, or can we return early when the headers are available?</param>
        /// <param name="additionalHeaders">Dictionary of custom headers to be added to the request</param>
        /// <param name="sessionUuid">The UUID of the API session</param>
        public virtual async Task<DeleteResponse> Delete(string sessionUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Same path building and checks as Get, but the verb is DELETE.
            var path = this.Url;

            if (string.IsNullOrWhiteSpace(sessionUuid?.ToString()))
                throw new ArgumentException("Uri parameter sessionUuid cannot be null or empty!");
            path = path.Replace("{session_uuid}", sessionUuid.ToString());

            // The method is built from a string rather than the HttpMethod.Delete constant; both
            // give the same verb.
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

            var response = (cancellationToken != null)
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Deletion outcome is reported only through StatusCode; the caller must check it.
            return new DeleteResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
