/*
 * Sends a PUT with a JSON body to adopt a SAML key, without adding an Authorization header. It
 * wraps the reply in PutResponse, which parses bodies only for 404 and 409.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.AdoptSamlKey
{
	public class AdoptSamlKeyResourceType
	{
		private readonly ApiClient proxy;
		
		internal AdoptSamlKeyResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		
		public string Url
		{
		    get { return $"sso/saml/adopt_saml_key"; } 
		}
		
		public virtual async Task<PutResponse> Put(PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default(Dictionary<string, string>))
		{
			var uri_builder = $"sso/saml/adopt_saml_key";
			
			
			HttpRequestMessage request_message = new HttpRequestMessage(new HttpMethod("PUT"), uri_builder);
			
			
			
			if(additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					request_message.Headers.Add(header.Key, header.Value);
				}
			}
			
			// Validate runs only when the client has an OnValidationError handler. A body that
			// fails is reported to that handler but is still serialized and sent.
			if(proxy.OnValidationError != null && !contentBody.Validate())
				proxy.OnValidationError(contentBody);
			// JsonMediaTypeFormatter serializes through Json.NET, so the JsonProperty names apply
			// and a null Password is left out of the body.
			request_message.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());
			
			// The cancellation factory runs after the content is attached, so it sees the complete
			// request.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request_message);
			
			HttpResponseMessage response_message;
			if (cancellationToken != null)
				response_message = await proxy.Client.SendAsync(request_message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			else
				response_message = await proxy.Client.SendAsync(request_message, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			return new PutResponse()
			{
				StatusCode = response_message.StatusCode,
				RawContent = response_message.Content,
				RawHeaders = response_message.Headers,
				ReasonPhrase = response_message.ReasonPhrase
			};
		}
	}
}
