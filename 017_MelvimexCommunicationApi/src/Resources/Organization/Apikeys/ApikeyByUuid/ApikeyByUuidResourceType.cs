/*
 * Sends GET, DELETE and PUT requests for a single API key, identified by the UUID passed to each
 * call, through the shared ApiClient held in proxy. Each method runs the same steps in order. It
 * fills the UUID into the path template, attaches a bearer token read from the client at call
 * time, and appends caller headers. For PUT only, it runs optional validation and attaches a JSON
 * body. It then resolves a cancellation token, sends, and wraps the status, body and headers in a
 * response type that parses the body only when asked. The class keeps no state between calls, so a
 * token or cancellation factory changed on the client applies to the next call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
{
    public class ApikeyByUuidResourceType
    {
        /// <summary>
        /// Client supplying the HttpClient, the OAuth token, the validation handler, the default
        /// cancellation factory and the ConfigureAwait setting for every method below.
        /// </summary>
        private readonly ApiClient proxy;

        /// <summary>
        /// Internal; ApikeysResourceType creates it and passes in its own client.
        /// </summary>
        internal ApikeyByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Returns the unfilled template. Each method builds its path from its own copy of this
        /// literal, so the two must be changed together.
        /// </summary>
        public string Url => "organization/apikeys/{apikey_uuid}";

        /// <summary>
        /// Fetches one key. A non-success status does not throw; it comes back in StatusCode. Only
        /// a 200 reply yields typed content through GetResponse.Content.
        /// </summary>
        public virtual async Task<GetResponse> Get(string apikeyUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string path = "organization/apikeys/{apikey_uuid}";
			// Null, empty and whitespace-only UUIDs are rejected before any request is built; for
			// example, " " throws ArgumentException. ToString on a string returns the same value.
			if(string.IsNullOrWhiteSpace(apikeyUuid == null ? (string)null : apikeyUuid.ToString())) throw new System.ArgumentException("Uri parameter apikeyUuid cannot be null or empty!");
			// The UUID is inserted verbatim: "abc" gives "organization/apikeys/abc". This is a
			// relative URI, resolved against the HttpClient's BaseAddress.
			path = path.Replace("{apikey_uuid}", apikeyUuid.ToString());
			            // The token is read at call time. A null or empty token throws
			            // InvalidOperationException after the request object is built but before
			            // anything is sent.
			            var request = new HttpRequestMessage(new HttpMethod("GET"), path);if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} 
			else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
            HttpResponseMessage response;
			if (additionalHeaders != null)
			{
				// These are added after Authorization and go into request headers only.
				// HttpRequestHeaders rejects content headers such as Content-Type with an
				// exception.
				foreach(var header in additionalHeaders) {
					request.Headers.Add(header.Key, header.Value);
				}
			}
            // The factory is consulted only when the caller passed null, and it receives the fully
            // built request. An explicit CancellationToken.None has a value, so it bypasses the
            // factory.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			// If neither the caller nor the factory supplied a token, the overload without one is
			// used.
			if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // The body is handed over unparsed, so GetResponse.Content can read it later.
            // HttpClient does not throw on 4xx or 5xx, so those statuses arrive here as well.
            return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
        }

        /// <summary>
        /// Deletes one key using the same UUID, token, header and cancellation steps as Get, with
        /// no body. DeleteResponse adds no typed content, so callers rely on StatusCode.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string apikeyUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string path = "organization/apikeys/{apikey_uuid}";
			if(string.IsNullOrWhiteSpace(apikeyUuid == null ? (string)null : apikeyUuid.ToString())) throw new System.ArgumentException("Uri parameter apikeyUuid cannot be null or empty!");
			path = path.Replace("{apikey_uuid}", apikeyUuid.ToString());
			            var request = new HttpRequestMessage(new HttpMethod("DELETE"), path);if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} 
			else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
            HttpResponseMessage response;
			if (additionalHeaders != null)
			{
				foreach(var header in additionalHeaders) {
					request.Headers.Add(header.Key, header.Value);
				}
			}
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new DeleteResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
        }

        /// <summary>
        /// Replaces one key's data with contentBody sent as JSON. The UUID and token checks run
        /// before validation, so their exceptions come first.
        /// </summary>
        public virtual async Task<PutResponse> Put(string apikeyUuid, PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string path = "organization/apikeys/{apikey_uuid}";
			if(string.IsNullOrWhiteSpace(apikeyUuid == null ? (string)null : apikeyUuid.ToString())) throw new System.ArgumentException("Uri parameter apikeyUuid cannot be null or empty!");
			path = path.Replace("{apikey_uuid}", apikeyUuid.ToString());
			            var request = new HttpRequestMessage(new HttpMethod("PUT"), path);if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} 
			else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
            HttpResponseMessage response;
			if (additionalHeaders != null)
			{
				foreach(var header in additionalHeaders) {
					request.Headers.Add(header.Key, header.Value);
				}
			}
			// Validation runs only when the client has an OnValidationError handler. A failing
			// body is passed to that handler, and the request is still built and sent afterwards.
			// With a handler set, a null contentBody throws here.
			if (proxy.OnValidationError != null && !contentBody.Validate())
            {
				proxy.OnValidationError(contentBody);
			}
			// Serialized by Json.NET through JsonMediaTypeFormatter, using the JsonProperty names.
			// The body is attached before the cancellation factory runs, so the factory sees it.
			request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new PutResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
    }
}
