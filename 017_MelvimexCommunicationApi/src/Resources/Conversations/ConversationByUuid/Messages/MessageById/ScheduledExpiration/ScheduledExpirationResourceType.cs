/*
 * Sends DELETE and PUT requests to a message's scheduled-expiration path; the PUT carries a JSON
 * PutRequestParameter body. Both calls fill the same path template, demand an OAuth access token
 * from the shared ApiClient and add caller headers. Both also resolve cancellation from the
 * argument or the client's factory before sending. Each returns the reply unparsed in its own
 * response type, and a non-success status does not throw, so the caller must check StatusCode.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration
{
	public class ScheduledExpirationResourceType
	{
		private readonly ApiClient proxy;

		public String Url => "conversations/{conversation_uuid}/messages/{message_id}/scheduled_expiration";
		internal ScheduledExpirationResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		/// <summary>
		/// Has no body and no query string; the reply is returned as a DeleteResponse without its
		/// content being read.
		/// </summary>
		public virtual async Task<DeleteResponse> Delete(String conversationUuid, Int64 messageId, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<String, String> additionalHeaders = null)
		{
			var reqUrl = "conversations/{conversation_uuid}/messages/{message_id}/scheduled_expiration"; 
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
			var requestMessage = new HttpRequestMessage(new HttpMethod("DELETE"), reqUrl);
			// Without OAuthAccessToken on the client, this throws InvalidOperationException before
			// sending.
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
			var typedResponse = new DeleteResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
			return typedResponse;
		}
		
		/// <summary>
		/// Follows the same steps as Delete, plus validating and serializing contentBody between
		/// adding headers and resolving the cancellation token.
		/// </summary>
		public virtual async Task<PutResponse> Put(String conversationUuid, Int64 messageId, PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<String, String> additionalHeaders = null)
		{
			var reqUrl = "conversations/{conversation_uuid}/messages/{message_id}/scheduled_expiration"; 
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
			var requestMessage = new HttpRequestMessage(new HttpMethod("PUT"), reqUrl);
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
			// Validate runs only when an OnValidationError handler is set. If validation fails,
			// the handler receives the body and, unless it throws, the request is still sent
			// unchanged. When a handler is set, a null contentBody throws NullReferenceException
			// here.
			if (proxy.OnValidationError != null && !contentBody.Validate())
			{
				proxy.OnValidationError(contentBody);
			}
			// The body is serialized as JSON against the declared PutRequestParameter type.
			// Because it is set before the cancellation step, a token factory sees the request
			// complete with its content.
			requestMessage.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			// An explicit token is used as given. Otherwise the factory, if any, supplies one, and
			// with neither the send has no token.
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
			// The typed reply keeps the raw content; PutResponse.Content reads it only when first
			// asked and only for a 200 status.
			var typedResponse = new PutResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
			return typedResponse;
		}
	}			
}
