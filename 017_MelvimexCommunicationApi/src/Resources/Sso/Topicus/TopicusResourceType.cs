/*
 * Client wrapper for the sso/topicus resource. Post sends the SAML response as a form-encoded POST
 * with no Authorization header and no validation step, then wraps the unread reply in a
 * PostResponse. Its Link child shares the same ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.Sso.Topicus
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Serialization;
    
    /// <summary>
	/// Topicus
	/// </summary>
	public class TopicusResourceType
    {
        private readonly ApiClient proxy;

		public Link.LinkResourceType Link { get; private set; }

        internal TopicusResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			// Link is created once here, and this resource and Link share the same ApiClient.
			this.Link = new Link.LinkResourceType(proxy);
        }

		public string Url
		{
			get
			{
				return "sso/topicus";
			}
		}

		public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
		{
			var requestUri = this.Url;
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), requestUri);
			if (additionalHeaders != null)
			{
				foreach (var header in additionalHeaders)
				{
					request.Headers.Add(header.Key, header.Value);
				}
			}
			// Unlike the JSON resources, the body comes from the parameter's own form encoding. An
			// empty SAMLResponse still sends a POST, with an empty form.
			request.Content = contentBody.CreateFormUrlEncoded();
			HttpResponseMessage responseMessage;
            // Explicit token first, then the ApiClient's factory, else no token.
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
			// Non-success replies are returned here, not thrown.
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
