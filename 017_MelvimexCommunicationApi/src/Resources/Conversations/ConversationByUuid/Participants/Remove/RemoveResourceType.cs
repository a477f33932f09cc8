/*
 * Sends a POST that removes one participant, named in the body by email, from a conversation. The
 * conversation id fills the path. The ApiClient supplies the bearer token, the HttpClient and
 * optional validation and cancellation hooks. The result comes back as a bare PostResponse holding
 * status, headers and raw content.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Remove
{
    public class RemoveResourceType
    {
        private readonly ApiClient proxy;
        internal RemoveResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url { get { return "conversations/{conversation_uuid}/participants/remove"; } }

        /// <summary>
        /// Remove a conversation participant
        /// </summary>
        public virtual async Task<PostResponse> Post(string conversationUuid, PostRequestParameter contentBody, System.Nullable<CancellationToken> cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var path = "conversations/{conversation_uuid}/participants/remove";
            // ToString on a string returns the same text. The check rejects null, "" and "  " with
            // ArgumentException.
            if(string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            path = path.Replace("{conversation_uuid}", conversationUuid.ToString());
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), path);
            // A null or empty token throws InvalidOperationException, so no request is sent
            // without a bearer header.
            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if(additionalHeaders != null)
            {
                foreach(KeyValuePair<string, string> item in additionalHeaders)
                {
                    request.Headers.Add(item.Key, item.Value);
                }
            }

            // This check never blocks the call: an email that fails its validator is passed to the
            // handler and then posted anyway.
            if(proxy.OnValidationError != null && !contentBody.Validate()) { proxy.OnValidationError(contentBody); }

            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // The factory receives the complete request, with headers and content attached, so it
            // sees the final method, path and headers.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage responseMessage;
            if(cancellationToken.HasValue)
            {
                // The client's ConfigAwait flag decides whether the continuation returns to the
                // captured context.
                responseMessage = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Non-success statuses are not turned into exceptions, so callers must inspect
            // StatusCode.
            PostResponse response = new PostResponse()
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase
            };
            return response;
        }
    }
}
