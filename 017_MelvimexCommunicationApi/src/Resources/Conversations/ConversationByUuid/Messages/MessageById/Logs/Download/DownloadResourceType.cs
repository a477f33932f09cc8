/*
 * Represents the logs download resource of a message. It builds its own GET request with an
 * optional recipient filter and also exposes a Content child for the nested content path. Both
 * share the ApiClient passed in, which supplies the HttpClient, access token, cancellation factory
 * and await setting. The reply is returned unparsed; its GetResponse reads a token and an
 * expiration time from a 200 body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download.Content;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download
{
	public class DownloadResourceType
	{
		private readonly ApiClient proxy;

		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/logs/download";
		internal DownloadResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			Content = new ContentResourceType(proxy);
		}

		public ContentResourceType Content { get; private set; }

		public virtual async Task<GetResponse> Get(String conversationUuid, Int64 messageId, String recipient, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<String, String> additionalHeaders = null)
		{
			var reqUrl = "conversations/{conversation_uuid}/messages/{message_id}/logs/download"; 
			// Both path values are checked and substituted in order. A null, empty or whitespace
			// conversation id throws ArgumentException before any request is built.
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
			// The recipient is added as recipient=<encoded value> only when non-blank, so a null
			// recipient requests the bare path with no query string.
			queryValues += string.IsNullOrWhiteSpace(recipient == null ? null : ApiClient.GetAsString(recipient)) ? "" : (queryValues.Any() ? "&" : "") + "recipient=" + HttpUtility.UrlEncode(ApiClient.GetAsString(recipient));
			reqUrl += queryValues.Any() ? "?" + queryValues : ""; ;
			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), reqUrl);
			// A missing OAuthAccessToken throws InvalidOperationException here, after the URL is
			// built but before any headers are added or anything is sent.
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
			// Awaiting with proxy.ConfigAwait lets the client decide whether the continuation
			// resumes on the caller's context.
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
