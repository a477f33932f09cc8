/*
 * Sends the GET request for a message's opened-by data and returns the raw reply wrapped in a
 * GetResponse for lazy parsing. The call takes only the two path values, so no query string is
 * built, and it requires an OAuth access token on the shared ApiClient. Cancellation follows the
 * same order as the other resource calls: explicit token first, then the client's factory, then
 * none.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy
{
	public class OpenedByResourceType
	{
		private readonly ApiClient proxy;

		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/opened_by";
		internal OpenedByResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		public virtual async Task<GetResponse> Get(String conversationUuid, Int64 messageId, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<String, String> additionalHeaders = null)
		{
			var reqUrl = "conversations/{conversation_uuid}/messages/{message_id}/opened_by"; 
			// Validation comes before substitution, so a null id throws ArgumentException instead
			// of reaching Replace; the ?. keeps the null check itself from throwing.
			if (string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
			{
				throw new System.ArgumentException($"Uri parameter {nameof(conversationUuid)} cannot be null or empty!");
			}
			reqUrl = reqUrl.Replace ("{conversation_uuid}", conversationUuid.ToString());
			if (string.IsNullOrWhiteSpace(messageId.ToString()))
			{
				throw new System.ArgumentException($"Uri parameter {nameof(messageId)} cannot be null or empty!");
			}
			reqUrl = reqUrl.Replace ("{message_id}", messageId.ToString());
			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), reqUrl);
			// No access token means InvalidOperationException before the request is sent. Caller
			// headers are applied only after the bearer header.
			if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders)
				{
					requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			HttpResponseMessage response;
			if (cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}
			// Status, headers and reason phrase are copied as received; a non-success status is
			// not turned into an exception.
			var typedResponse = new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
			return typedResponse;
		}
	}			
}
