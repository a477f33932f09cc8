/*
 * Sends GET, PUT and DELETE requests for one draft, addressed by its id, through the HttpClient
 * held by the shared ApiClient. Each method follows the same order: put the id into the relative
 * path, require a non-empty OAuth token and set it as a Bearer header, copy the caller's headers,
 * choose a cancellation token, send, and wrap status, headers, reason phrase and unread content in
 * a response object. Parsing the body is left to the Content getter of that response type, so send
 * failures surface here but JSON errors surface only when Content is read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Drafts.DraftByUuid {
    public class DraftByUuidResourceType {
        /// <summary>
        /// Shared client state read on every call (access token, HttpClient, default cancellation
        /// factory, ConfigureAwait flag, validation callback), so changes made on it affect the
        /// next call.
        /// </summary>
        readonly ApiClient proxy;
        /// <summary>
        /// Internal, so instances are created only inside this assembly, each bound to one client.
        /// </summary>
        internal DraftByUuidResourceType(ApiClient proxy) {
            this.proxy = proxy;
        }

        /// <summary>
        /// Url path parameters: draft_uuid*
        /// </summary>
        public string Url => "drafts/{draft_uuid}";

        /// <param name="draftUuid">
        ///
        /// Type "null" is not allowed.
        ///
        /// </param>
        public virtual async Task<GetResponse> Get(string draftUuid, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string target_uri = "drafts/{draft_uuid}";
            // The null-conditional call turns a null id into a null string, so null, empty and
            // whitespace-only ids such as "  " all throw before any request is built.
            if (string.IsNullOrWhiteSpace(draftUuid?.ToString())) {
                throw new ArgumentException("Uri parameter draftUuid cannot be null or empty!");
            }
            // The id is inserted verbatim, so "abc-123" gives "drafts/abc-123".
            target_uri = target_uri.Replace("{draft_uuid}", draftUuid.ToString());


            // The URI is relative, so it resolves only against the BaseAddress of proxy.Client.
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), target_uri);
            // The token is read at call time, so it can be set or refreshed between calls; a null
            // or empty token throws before anything is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }



            // Entries go through HttpRequestHeaders.Add, which throws for content headers such as
            // Content-Type.
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> entry in additionalHeaders) {
                    request.Headers.Add(entry.Key, entry.Value);
                }
            }
            // The factory is consulted only when the caller passed no token; passing
            // CancellationToken.None counts as a token and bypasses it. The factory receives the
            // fully built request.
            if ((cancellationToken == null) && (proxy.DefaultCancelTokenFactory != null)) {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            HttpResponseMessage response;
            // Without a token the overload without cancellation is used, so the request cannot be
            // cancelled from this call.
            if (cancellationToken.HasValue) {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The HttpResponseMessage itself is not kept; only its content, headers, status and
            // reason are passed on, and the content stays unparsed until the response's Content
            // getter reads it.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }


        /// <param name="draftUuid">
        ///
        /// Type "null" is not allowed.
        ///
        /// </param>
        /// <param name="contentBody">
        ///
        /// Type "null" is not allowed.
        ///
        /// </param>
        public virtual async Task<PutResponse> Put(string draftUuid, PutRequestParameter contentBody, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string target_uri = "drafts/{draft_uuid}";
            if (string.IsNullOrWhiteSpace(draftUuid?.ToString())) {
                throw new ArgumentException("Uri parameter draftUuid cannot be null or empty!");
            }
            target_uri = target_uri.Replace("{draft_uuid}", draftUuid.ToString());


            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PUT"), target_uri);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }



            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> entry in additionalHeaders) {
                    request.Headers.Add(entry.Key, entry.Value);
                }
            }
            // Validation runs only when OnValidationError is set, and a failed check only invokes
            // that callback; the request is still sent. With the callback set, a null contentBody
            // throws NullReferenceException here.
            if (proxy.OnValidationError != null) {
                if (!contentBody.Validate()) {
                    proxy.OnValidationError(contentBody);
                }
            }
            // JsonMediaTypeFormatter uses Json.NET, so the JsonProperty names and null-omission
            // rules on PutRequestParameter shape the body.
            JsonMediaTypeFormatter formatter_put = new JsonMediaTypeFormatter();
            // Content is attached before the cancellation factory runs, so the factory sees the
            // complete request including its body.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, formatter_put);
            if ((cancellationToken == null) && (proxy.DefaultCancelTokenFactory != null)) {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            HttpResponseMessage response;
            if (cancellationToken.HasValue) {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            return new PutResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }


        /// <param name="draftUuid">
        ///
        /// Type "null" is not allowed.
        ///
        /// </param>
        public virtual async Task<DeleteResponse> Delete(string draftUuid, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Same steps as Get; DELETE carries no body.
            string target_uri = "drafts/{draft_uuid}";
            if (string.IsNullOrWhiteSpace(draftUuid?.ToString())) {
                throw new ArgumentException("Uri parameter draftUuid cannot be null or empty!");
            }
            target_uri = target_uri.Replace("{draft_uuid}", draftUuid.ToString());


            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("DELETE"), target_uri);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }



            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> entry in additionalHeaders) {
                    request.Headers.Add(entry.Key, entry.Value);
                }
            }
            if ((cancellationToken == null) && (proxy.DefaultCancelTokenFactory != null)) {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            HttpResponseMessage response;
            if (cancellationToken.HasValue) {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            return new DeleteResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
