/*
 * Sends the GET request for the content of a message's downloadable logs and hands back the
 * unparsed reply as a GetResponse. The path template is filled from the conversation id and
 * message id, and an optional download_token query is appended. An OAuth bearer header from the
 * shared ApiClient is required before anything is sent. Caller headers, the cancellation token and
 * the await setting come from the arguments or the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download.Content
{
	public class ContentResourceType
	{
		private readonly ApiClient proxy;

		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/logs/download/content";
		internal ContentResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		public virtual async Task<GetResponse> Get(String conversationUuid, Int64 messageId, String downloadToken, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<String, String> additionalHeaders = null)
		{
			var reqUrl = "conversations/{conversation_uuid}/messages/{message_id}/logs/download/content"; 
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
			string queryValues = string.Empty;
			// The query is added only for a token that is non-blank after ApiClient.GetAsString,
			// and it is URL-encoded. A null or whitespace token leaves the URL without a ?.
			queryValues += string.IsNullOrWhiteSpace(downloadToken == null ? null : ApiClient.GetAsString(downloadToken)) ? "" : (queryValues.Any() ? "&" : "") + "download_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken));
			reqUrl += queryValues.Any() ? "?" + queryValues : ""; ;
			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), reqUrl);
			// With no access token, the call throws before any network traffic, so
			// OAuthAccessToken must be set on the client first. The bearer header goes in ahead of
			// the caller's headers.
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
			// An explicit token is used as given. Only when none is passed does the client's
			// factory get the built request to supply one.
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
			var typedResponse = new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
			return typedResponse;
		}
	}			
}
