/*
 * Sends a PUT that checks a conversation's recipients and returns the outcome in a PutResponse. It
 * first checks the conversation id and builds the path, then requires the ApiClient's OAuth token
 * and adds caller headers. It optionally reports an invalid body, serializes the body as JSON,
 * settles on a cancellation token and sends through the shared HttpClient.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Validation;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Validation
{
    public class ValidationResourceType
    {
        private readonly ApiClient proxy;
        internal ValidationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Same template that Put fills locally. Changing one does not change the other.
        /// </summary>
        public string Url { get { return "conversations/{conversation_uuid}/participants/validation"; } }

        /// <summary>
        /// Validates conversation recipients and returns any violations or classifications. In example, a recipient has an expired certificate, requires a message or certificate exchange, or must submit credentials to receive the message. The received violations and                    classifications can be handled during sending and do not prevent the message from being sent.
        /// </summary>
        public virtual async Task<PutResponse> Put(string conversationUuid, PutRequestParameter contentBody, System.Nullable<CancellationToken> cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var path = "conversations/{conversation_uuid}/participants/validation";
            // Example: conversationUuid "abc" gives conversations/abc/participants/validation. A
            // null, empty or whitespace value throws ArgumentException before any request exists.
            if(string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            path = path.Replace("{conversation_uuid}", conversationUuid.ToString());
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PUT"), path);
            // A missing token throws after the path is built but before anything is sent.
            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Null skips this step. Content header names such as Content-Type throw here because
            // they are not request headers.
            if(additionalHeaders != null)
            {
                foreach(KeyValuePair<string, string> item in additionalHeaders)
                {
                    request.Headers.Add(item.Key, item.Value);
                }
            }

            // Needs a handler, and a failure does not stop the call: the handler gets the body,
            // then the request proceeds.
            if(proxy.OnValidationError != null && !contentBody.Validate()) { proxy.OnValidationError(contentBody); }

            // Passing PutRequestParameter explicitly makes the formatter serialize that declared
            // type.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // Example: if no token is passed and a factory is set, the factory's result is used.
            // With neither, the send below runs without a token.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage responseMessage;
            if(cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The reply body is not read here. PutResponse parses it only when Content is read.
            PutResponse response = new PutResponse()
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
