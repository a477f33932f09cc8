/*
 * Manages the organization's network range restriction with GET, PUT, POST and DELETE requests
 * through a shared ApiClient. Every method follows the same path: build the relative URL, add a
 * bearer token and caller headers, attach a JSON body where one is sent, send it with the client's
 * HttpClient and copy the reply's status, headers, reason phrase and content into a typed
 * response. DELETE alone adds a query string, built from its range argument. The class keeps only
 * the client reference, so calls are independent, but each one needs the client's access token to
 * be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    public class NetworkRangeRestrictionResourceType
    {
        /// <summary>
        /// Shared client that supplies the HttpClient, access token, validation callback, default
        /// cancellation factory and ConfigureAwait flag for all four methods.
        /// </summary>
        readonly ApiClient proxy;

        /// <summary>
        /// Only code in this assembly can construct the resource; the client is kept by reference,
        /// so later changes to its token or callbacks affect subsequent calls.
        /// </summary>
        internal NetworkRangeRestrictionResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Base URL for the request, relative to common base 
        /// </summary>
        public string Url => @"organization/network_range_restriction";

		#region METHODS

		/// <summary>
		/// GET organization/network_range_restriction
		/// </summary>
		public virtual async Task<GetResponse> Get(
				 
			  
			CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/network_range_restriction";

			var request = new HttpRequestMessage(new HttpMethod("GET"), requestUrl);
			// Runs before any I/O: a null or empty token throws InvalidOperationException and
			// nothing is sent.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			    {
			      request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			    }
			    else
			    {
			      throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			    }
			    			// Caller headers are added to the request headers, not the content
			    			// headers, so HttpRequestHeaders.Add rejects content headers such as
			    			// Content-Type. They are added after Authorization.
			    			if (additionalHeaders != null)
			    	foreach (var header in additionalHeaders)
			    		request.Headers.Add(header.Key, header.Value);

			// The factory is consulted only when the caller passed no token, and it receives the
			// fully built request, so it can pick a timeout per URL or method.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			// With ResponseContentRead the task completes only after the whole body is buffered.
			// ResponseHeadersRead returns after the headers, leaving RawContent to be streamed
			// later.
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			// A reply with an error status does not throw. Only four members are copied, and the
			// content stays unread until the typed response parses it.
			var response = new GetResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		/// <summary>
		/// PUT organization/network_range_restriction
		/// </summary>
		public virtual async Task<PutResponse> Put(
					PutRequestParameter contentBody, 
		  
			CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/network_range_restriction";

			var request = new HttpRequestMessage(new HttpMethod("PUT"), requestUrl);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			    {
			      request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			    }
			    else
			    {
			      throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			    }
			    			if (additionalHeaders != null)
			    	foreach (var header in additionalHeaders)
			    		request.Headers.Add(header.Key, header.Value);

			// A failed Validate only calls the callback with the body, and the request is still
			// sent unless the callback throws. When the callback is set, the body must not be
			// null, because Validate is called on it.
			if (proxy.OnValidationError != null && ! contentBody.Validate())
				proxy.OnValidationError(contentBody);
			// JsonMediaTypeFormatter serializes with Json.NET, so JsonProperty names such as
			// allowNo2FAInRange become the JSON keys. Serialization happens when the content is
			// sent, not here.
			request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			var response = new PutResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		/// <summary>
		/// POST organization/network_range_restriction
		/// </summary>
		public virtual async Task<PostResponse> Post(
					PostRequestParameter contentBody, 
		  
			CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/network_range_restriction";

			var request = new HttpRequestMessage(new HttpMethod("POST"), requestUrl);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			    {
			      request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			    }
			    else
			    {
			      throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			    }
			    			if (additionalHeaders != null)
			    	foreach (var header in additionalHeaders)
			    		request.Headers.Add(header.Key, header.Value);

			if (proxy.OnValidationError != null && ! contentBody.Validate())
				proxy.OnValidationError(contentBody);
			// Same flow as PUT, but with the POST body type. Its Description and IpRange strings
			// go out under the keys description and ipRange.
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			var response = new PostResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		/// <summary>
		/// DELETE organization/network_range_restriction
		/// </summary>
		public virtual async Task<DeleteResponse> Delete(string range
				 
			, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/network_range_restriction";

			var requestUrlQueryString = string.Empty;
		    	requestUrlQueryString += (string.IsNullOrWhiteSpace(range == null ? null : ApiClient.GetAsString(range)) ? "" : (requestUrlQueryString.Any() ? "&" : "") + "range=" + HttpUtility.UrlEncode(ApiClient.GetAsString(range)));
			requestUrl += requestUrlQueryString.Any() ? "?" + requestUrlQueryString : "";

			var request = new HttpRequestMessage(new HttpMethod("DELETE"), requestUrl);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			    {
			      request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			    }
			    else
			    {
			      throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			    }
			    			if (additionalHeaders != null)
			    	foreach (var header in additionalHeaders)
			    		request.Headers.Add(header.Key, header.Value);

			// The DELETE request carries no body, so the factory sees only the URL and headers.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			var response = new DeleteResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		#endregion METHODS
    }
}
