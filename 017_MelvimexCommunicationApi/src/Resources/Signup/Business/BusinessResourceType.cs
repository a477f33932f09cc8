/*
 * Client wrapper for the signup/business resource. Post serializes the given body as JSON, sends
 * it as a POST through the shared ApiClient's HttpClient, and wraps the raw reply in a
 * PostResponse without reading or checking it. The nested Create resource is built from the same
 * ApiClient, so both share its client, cancellation factory and validation callback.
 */
namespace Melvimex.Communication.Api.Resources.Signup.Business
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Serialization;
    
    /// <summary>
	/// Business
	/// </summary>
	public class BusinessResourceType
    {
        private readonly ApiClient proxy;

		public Create.CreateResourceType Create { get; private set; }

        internal BusinessResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			this.Create = new Create.CreateResourceType(proxy);
        }

		public string Url
		{
			get
			{
				// Relative path, resolved against the base address of the ApiClient's HttpClient.
				return "signup/business";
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
            // The callback runs only when one is set. The request is still built and sent
            // afterwards whether or not the body is valid, unless the callback throws.
            if(this.proxy.OnValidationError != null && !contentBody.Validate())
            {
                this.proxy.OnValidationError(contentBody);
            }
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
			HttpResponseMessage responseMessage;
            // A token passed by the caller wins; otherwise the ApiClient's factory may supply one
            // for this request, and with neither the send runs without a token.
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
			// The status code is not checked here, so error replies come back as an ordinary
			// PostResponse for the caller to inspect.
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
