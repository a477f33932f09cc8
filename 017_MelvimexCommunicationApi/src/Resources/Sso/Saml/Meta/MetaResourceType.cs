/*
 * Requests SAML metadata with an optional organization identifier in the query string, without an
 * Authorization header. It wraps the reply in GetResponse, which parses a 200 body into an empty
 * content type.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.Meta
{
	public class MetaResourceType
	{
		private readonly ApiClient proxy;
		
		internal MetaResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		
		public string Url
		{
		    get { return $"sso/saml/meta"; } 
		}
		
		public virtual async Task<GetResponse> Get(string organizationUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default(Dictionary<string, string>))
		{
			var uri_builder = $"sso/saml/meta";
			var urlquery_builder = string.Empty;
			// The parameter is added only when its string form is not blank. HttpUtility.UrlEncode
			// escapes it: when GetAsString yields org 1, the query becomes
			// organization_uuid=org+1.
			if(string.IsNullOrWhiteSpace(organizationUuid == null ? null : ApiClient.GetAsString(organizationUuid)) == false)
				urlquery_builder += (urlquery_builder.Any() ? "&" : string.Empty) + $"organization_uuid={HttpUtility.UrlEncode(ApiClient.GetAsString(organizationUuid))}";
			
			// The ? is added only when a parameter was written, so a blank organizationUuid leaves
			// the path as sso/saml/meta. With a single parameter, the & prefix above is never
			// emitted.
			uri_builder += urlquery_builder.Any() ? $"?{urlquery_builder}" : string.Empty;
			
			HttpRequestMessage request_message = new HttpRequestMessage(new HttpMethod("GET"), uri_builder);
			
			
			
			if(additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					request_message.Headers.Add(header.Key, header.Value);
				}
			}
			
			// The factory supplies a token only when the caller gave none.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request_message);
			
			HttpResponseMessage response_message;
			if (cancellationToken != null)
				response_message = await proxy.Client.SendAsync(request_message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			else
				response_message = await proxy.Client.SendAsync(request_message, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			return new GetResponse()
			{
				StatusCode = response_message.StatusCode,
				RawContent = response_message.Content,
				RawHeaders = response_message.Headers,
				ReasonPhrase = response_message.ReasonPhrase
			};
		}
	}
}
