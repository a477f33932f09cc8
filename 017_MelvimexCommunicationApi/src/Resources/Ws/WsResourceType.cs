using Melvimex.Communication.Api.Resources.Ws;
using Newtonsoft.Json; 
using Melvimex.Communication.Api.Base; 
using System.Net.Http; 
using System.Threading; 
using System.Threading.Tasks; 
using System;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Ws
{
    /// <summary>
    /// Service operations for ws
    /// </summary>
    public class WsResourceType 
    {
        private readonly ApiClient proxy;

        internal WsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "ws"; }
        }
		
		/// <summary>
		/// Authenticate with Signet identity to obtain LoginToken
		/// </summary>
		/// <param name="cancellationToken">A token that can be used by other objects or threads to receive notice of cancellation</param>
		/// <param name="completionOption">When set to <c>HttpCompletionOption.ResponseContentRead</c> the request is made, and the entire response is buffered, before the method returned. Setting it to <c>HttpCompletionOption.ResponseHeadersRead</c> on the other hand will cause this method to return once the response headers are read and can be inspected by the caller. The caller is then responsible to read the content from the 'RawContent' property or call ReadAsAsync().</param>
		/// <param name="additionalHeaders">An optional dictionary with additional headers to send along with the request. key should be the header name and the value should be the corresponding header value.</param>
		public virtual async Task<PostResponse> Post(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{ 
			var uri = "ws";
		    var method = new HttpMethod("POST");
		
			var httpRequest = new HttpRequestMessage(method, uri);
		
			// The call requires a bearer token and throws before any request is sent when
			// OAuthAccessToken is null or empty.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				httpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");			
			}

			// Extra headers go through Headers.Add, which throws for a header name that is already
			// present or that belongs on content.
			if (additionalHeaders != null)
			{
				foreach (var headerKvp in additionalHeaders)
					httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
			}		
			
			// The default factory is consulted only when the caller passed no token. An explicit
			// token always takes precedence.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
			
			HttpResponseMessage response;
			if (cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait); 
			}
			else
				response = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait); 
			
			// The response is not disposed here. RawContent stays readable and belongs to the
			// returned object.
			var result = new PostResponse
			{
			    StatusCode = response.StatusCode,
			    RawContent = response.Content,
			    RawHeaders = response.Headers,
			    ReasonPhrase = response.ReasonPhrase
			};		
			
			 
			return result;
		}
		
	}
}
