/*
 * Posts a SAML response to the consumer endpoint as a form-encoded body, without an Authorization
 * header. It returns the raw reply in a PostResponse, which defines no typed content.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.Consumer
{
	public class ConsumerResourceType
	{
		private readonly ApiClient proxy;
		
		internal ConsumerResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		
		public string Url
		{
		    get { return $"sso/saml/consumer"; } 
		}
		
		public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default(Dictionary<string, string>))
		{
			var uri_builder = $"sso/saml/consumer";
			
			
			// This is a relative path, so the final address depends on the HttpClient's base
			// address.
			HttpRequestMessage request_message = new HttpRequestMessage(new HttpMethod("POST"), uri_builder);
			
			
			
			if(additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					request_message.Headers.Add(header.Key, header.Value);
				}
			}
			
			// Blank fields are dropped when the form is built, so a null or whitespace
			// SAMLResponse sends an empty form instead of failing here.
			request_message.Content = contentBody.CreateFormUrlEncoded();
			
			// Falls back to the client's factory only when no token was given, and the factory
			// sees the request with its form body attached.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request_message);
			
			HttpResponseMessage response_message;
			if (cancellationToken != null)
				response_message = await proxy.Client.SendAsync(request_message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			else
				response_message = await proxy.Client.SendAsync(request_message, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			return new PostResponse()
			{
				StatusCode = response_message.StatusCode,
				RawContent = response_message.Content,
				RawHeaders = response_message.Headers,
				ReasonPhrase = response_message.ReasonPhrase
			};
		}
	}
}
