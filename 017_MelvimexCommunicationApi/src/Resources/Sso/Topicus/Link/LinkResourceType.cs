/*
 * Client wrapper for the OAuth-secured sso/topicus/link resource. Post fails fast without an
 * access token, sets the bearer Authorization header and adds any caller headers. It then reports
 * an invalid body to the ApiClient's validation callback if one is set, and sends the body as
 * JSON. The reply comes back as a PostResponse holding the unread content, headers, status code
 * and reason phrase.
 */
namespace Melvimex.Communication.Api.Resources.Sso.Topicus.Link
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Authentication;
    using Base.Serialization;
    
    /// <summary>
	/// Link
	/// </summary>
	public class LinkResourceType
    {
        private readonly ApiClient proxy;

        internal LinkResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

		public string Url
		{
			get
			{
				return "sso/topicus/link";
			}
		}

		public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
		{
			var requestUri = this.Url;
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), requestUri);
			// Checked before any header or content is set, so a null or empty access token throws
			// InvalidOperationException and nothing is sent.
			if (string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			// The token is read from the ApiClient at call time, so a token set on the client
			// after this resource was created is still used.
			request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
			if (additionalHeaders != null)
			{
				foreach (var header in additionalHeaders)
				{
					request.Headers.Add(header.Key, header.Value);
				}
			}
            // An invalid body is only reported; the request is still sent unless the callback
            // throws.
            if(this.proxy.OnValidationError != null && !contentBody.Validate())
            {
                this.proxy.OnValidationError(contentBody);
            }
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
			HttpResponseMessage responseMessage;
            // A caller-supplied cancellation token takes precedence over the ApiClient's default
            // factory.
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
			if(cancellationToken.HasValue)
			{
				responseMessage = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
			}
			else
			{
				responseMessage = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
			}
			// No status check: non-success replies are returned to the caller, not thrown.
			return new PostResponse
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase
			};
		}
		
    }
}
