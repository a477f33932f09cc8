/*
 * Lists and creates API keys at a fixed collection path, and exposes a child resource for one key
 * by UUID; both share one ApiClient. Get and Post run the same steps in order. They build the
 * request, attach a bearer token read from the client at call time, and append caller headers. For
 * Post only, they run optional validation and attach a JSON body. They then resolve a cancellation
 * token, send, and wrap status, body and headers in a response whose body is parsed only when
 * read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
    public class ApikeysResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Created once in the constructor with the same client, so token and setting changes reach
        /// both resources.
        /// </summary>
        public Apikeys.ApikeyByUuid.ApikeyByUuidResourceType ApikeyByUuid { get; private set; }

        internal ApikeysResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.ApikeyByUuid = new Apikeys.ApikeyByUuid.ApikeyByUuidResourceType(proxy);
        }

        /// <summary>
        /// Same literal as the path that each method builds for itself.
        /// </summary>
        public string Url => "organization/apikeys";

        /// <summary>
        /// Lists keys. There is no path parameter, so no argument check precedes the token check. A
        /// non-success status is returned, not thrown.
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string path = "organization/apikeys";
						            // A null or empty token throws InvalidOperationException
						            // before anything is sent.
						            var request = new HttpRequestMessage(new HttpMethod("GET"), path);if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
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
            // The factory is used only when the caller passed null. An explicit token, even
            // CancellationToken.None, skips it.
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
            return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
        }

        /// <summary>
        /// Creates a key from contentBody. Only a 200 reply gets typed content, parsed as
        /// PostOKContent.
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string path = "organization/apikeys";
						            var request = new HttpRequestMessage(new HttpMethod("POST"), path);if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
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
			// Validation runs only if OnValidationError is set. A failing body goes to the handler
			// and is still sent. A null contentBody throws here when a handler is set.
			if (proxy.OnValidationError != null && !contentBody.Validate())
            {
				proxy.OnValidationError(contentBody);
			}
			// Serialized as JSON by Json.NET, with property names from JsonProperty. It is
			// attached before the factory runs, so the factory sees the full request.
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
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
            return new PostResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
    }
}
