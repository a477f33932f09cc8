/*
 * Sends the GET request that fetches a message's downloadable content and returns the reply as an
 * unparsed GetResponse. The conversation id and message id are filled into a fixed path template.
 * Optional query values are then appended, caller headers are added, and a cancellation token is
 * resolved before the request goes through the shared ApiClient. Unlike the other message calls
 * here, it adds no Authorization header and never reads OAuthAccessToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Download.Content
{
	public class ContentResourceType
	{
		private readonly ApiClient proxy;

		/// <summary>
		/// Reference template only: Get builds from its own copy of the same literal, so editing
		/// this property does not change the request path.
		/// </summary>
		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/download/content";
		internal ContentResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		public virtual async Task<GetResponse> Get(String conversationUuid, Int64 messageId, String downloadToken, String fileType, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<String, String> additionalHeaders = null)
		{
			var reqUrl = "conversations/{conversation_uuid}/messages/{message_id}/download/content"; 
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
			// Each optional value is added only when it is non-blank after ApiClient.GetAsString,
			// URL-encoded, and preceded by & only if something is already in the query. With both
			// set, the query reads download_token=...&file_type=...; with both null or blank, no ?
			// is added.
			queryValues += string.IsNullOrWhiteSpace(downloadToken == null ? null : ApiClient.GetAsString(downloadToken)) ? "" : (queryValues.Any() ? "&" : "") + "download_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken));
			queryValues += string.IsNullOrWhiteSpace(fileType == null ? null : ApiClient.GetAsString(fileType)) ? "" : (queryValues.Any() ? "&" : "") + "file_type=" + HttpUtility.UrlEncode(ApiClient.GetAsString(fileType));
			reqUrl += queryValues.Any() ? "?" + queryValues : ""; ;
			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), reqUrl);

			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders)
				{
					requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			// A token passed by the caller is used as given. Otherwise the client's factory, if
			// set, receives the finished request and may supply one. With neither, the send runs
			// without a token.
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
			// The body is not read here; GetResponse.Content parses it from RawContent on first
			// access.
			var typedResponse = new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
			return typedResponse;
		}
	}			
}
