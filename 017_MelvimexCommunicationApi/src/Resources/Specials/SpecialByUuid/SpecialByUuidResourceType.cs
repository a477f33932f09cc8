/*
 * Sends authenticated GET and DELETE requests for one special addressed by its identifier, and
 * exposes the nested user-information resource built on the same ApiClient. Both methods fill the
 * {special_uuid} placeholder and require a non-empty OAuth access token on the client. They then
 * add caller headers, pick a cancellation token and send through the client's HttpClient. The
 * reply comes back wrapped with its status, unread body, headers and reason phrase, and a
 * non-success status is returned rather than thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Specials.SpecialByUuid.UserInformation;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid
{
	public class SpecialByUuidResourceType
	{
		private readonly ApiClient proxy;
		
		public UserInformationResourceType UserInformation
		{
		    get;
		    private set;
		}
		
		internal SpecialByUuidResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			
			// The child resource receives the same ApiClient instance rather than its own.
			this.UserInformation = new UserInformationResourceType(proxy);
		}
		
		
		public string Url
		{
		    // The doubled braces in the interpolated string produce literal braces, so Url returns
		    // the template with the placeholder unfilled.
		    get { return $"specials/{{special_uuid}}"; } 
		}
		
		public virtual async Task<GetResponse> Get(string specialUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default(Dictionary<string, string>))
		{
			var uri_builder = $"specials/{{special_uuid}}";
			// Null, empty or whitespace-only identifiers are rejected before any request is built.
			if(string.IsNullOrWhiteSpace(specialUuid == null ? null : specialUuid.ToString()))
			{
				throw new ArgumentException("Uri parameter specialUuid cannot be null or empty!");
			}
			// Example: specialUuid "abc" turns the template into the relative path specials/abc.
			// The value is inserted as given, without URL encoding.
			uri_builder = uri_builder.Replace("{special_uuid}", specialUuid == null ? null : specialUuid.ToString());
			
			HttpRequestMessage request_message = new HttpRequestMessage(new HttpMethod("GET"), uri_builder);
			
			
			// The token check runs before any caller header is added and before sending, so a
			// missing token fails at once with InvalidOperationException.
			if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
				request_message.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
			else throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			
			if(additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					request_message.Headers.Add(header.Key, header.Value);
				}
			}
			
			// A caller-supplied token always wins. The client's factory is consulted only when
			// none is passed, and it sees the fully built request.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request_message);
			
			HttpResponseMessage response_message;
			if (cancellationToken != null)
				response_message = await proxy.Client.SendAsync(request_message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			else
				response_message = await proxy.Client.SendAsync(request_message, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			// The body is handed over unread as RawContent; typed parsing happens later, in
			// GetResponse.Content.
			return new GetResponse()
			{
				StatusCode = response_message.StatusCode,
				RawContent = response_message.Content,
				RawHeaders = response_message.Headers,
				ReasonPhrase = response_message.ReasonPhrase
			};
		}
		
		public virtual async Task<DeleteResponse> Delete(string specialUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default(Dictionary<string, string>))
		{
			var uri_builder = $"specials/{{special_uuid}}";
			// Same validation, placeholder substitution and OAuth rule as Get; only the HTTP
			// method and the response type differ.
			if(string.IsNullOrWhiteSpace(specialUuid == null ? null : specialUuid.ToString()))
			{
				throw new ArgumentException("Uri parameter specialUuid cannot be null or empty!");
			}
			uri_builder = uri_builder.Replace("{special_uuid}", specialUuid == null ? null : specialUuid.ToString());
			
			HttpRequestMessage request_message = new HttpRequestMessage(new HttpMethod("DELETE"), uri_builder);
			
			
			if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
				request_message.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
			else throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			
			if(additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					request_message.Headers.Add(header.Key, header.Value);
				}
			}
			
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request_message);
			
			HttpResponseMessage response_message;
			if (cancellationToken != null)
				response_message = await proxy.Client.SendAsync(request_message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			else
				response_message = await proxy.Client.SendAsync(request_message, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			return new DeleteResponse()
			{
				StatusCode = response_message.StatusCode,
				RawContent = response_message.Content,
				RawHeaders = response_message.Headers,
				ReasonPhrase = response_message.ReasonPhrase
			};
		}
	}
}
