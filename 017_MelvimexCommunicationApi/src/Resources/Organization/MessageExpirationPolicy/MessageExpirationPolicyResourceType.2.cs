/*
 * Sends PUT and GET requests for the organization's message expiration policy through a shared
 * ApiClient. Each method builds the same relative URL, adds a bearer token and any extra headers,
 * attaches a JSON body on PUT, sends the request with the client's HttpClient and wraps status,
 * headers, reason phrase and raw content in a typed response. The class keeps no state beyond the
 * client reference, so the calls can be made in any order, but the client's access token must be
 * set before each one.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.MessageExpirationPolicy
{
    public class MessageExpirationPolicyResourceType
    {
        /// <summary>
        /// Shared client supplying the HttpClient, access token, validation callback, default
        /// cancellation factory and await setting used by every call.
        /// </summary>
        readonly ApiClient proxy;

        /// <summary>
        /// Internal, so only code in this assembly can create the resource; the client is stored as
        /// given, and a null one would fail at the first member access inside a call.
        /// </summary>
        internal MessageExpirationPolicyResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Base URL for the request, relative to common base 
        /// </summary>
        public string Url => @"organization/message_expiration_policy";

		#region METHODS

		/// <summary>
		/// PUT organization/message_expiration_policy
		/// </summary>
		public virtual async Task<PutResponse> Put(
					PutRequestParameter contentBody, 
		  
			CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/message_expiration_policy";

			var request = new HttpRequestMessage(new HttpMethod("PUT"), requestUrl);
			// The token check runs before anything is sent: a null or empty token throws
			// InvalidOperationException, so a request never leaves without an Authorization
			// header.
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

			// Validation only reports. When the callback is set and Validate returns false, the
			// body is handed to it and the request is still sent unless the callback throws.
			// Without a callback, Validate is not called at all.
			if (proxy.OnValidationError != null && ! contentBody.Validate())
				proxy.OnValidationError(contentBody);
			request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			// A caller token wins over the factory. The ConfigureAwait setting comes from the
			// client and decides whether the rest of the method resumes on the captured context.
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			var response = new PutResponse();
			// Non-success statuses do not throw. The status code, headers and reason phrase are
			// copied, and the content is passed on unread for the typed response to parse later.
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		/// <summary>
		/// GET organization/message_expiration_policy
		/// </summary>
		public virtual async Task<GetResponse> Get(
				 
			  
			CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var requestUrl = $@"organization/message_expiration_policy";

			var request = new HttpRequestMessage(new HttpMethod("GET"), requestUrl);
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

			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			var t = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			var response = new GetResponse();
			response.StatusCode = t.StatusCode;
			response.RawContent = t.Content;
			response.RawHeaders = t.Headers;
			response.ReasonPhrase = t.ReasonPhrase;

					return response;
		}

		#endregion METHODS
    }
}
