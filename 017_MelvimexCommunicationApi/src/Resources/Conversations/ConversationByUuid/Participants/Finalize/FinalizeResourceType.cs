/*
 * Sends a POST that commits a conversation's draft participants and returns the raw outcome.
 * ParticipantsResourceType creates the instance and hands it the shared ApiClient. Post builds the
 * path and requires an OAuth token from that client. It then reports an invalid body to the
 * client's validation callback if one is set, picks a cancellation token and sends through the
 * client's HttpClient.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Finalize;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Finalize
{
    public class FinalizeResourceType
    {
        private readonly ApiClient proxy;
        internal FinalizeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Template only. Post keeps its own copy of the path and does not read this property.
        /// </summary>
        public string Url { get { return "conversations/{conversation_uuid}/participants/finalize"; } }

        /// <summary>
        /// Update conversation participants using the draft participants
        /// </summary>
        public virtual async Task<PostResponse> Post(string conversationUuid, PostRequestParameter contentBody, System.Nullable<CancellationToken> cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var path = "conversations/{conversation_uuid}/participants/finalize";
            // A null, empty or whitespace id is rejected before any request is built, so no raw
            // placeholder can reach the path.
            if(string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            path = path.Replace("{conversation_uuid}", conversationUuid.ToString());
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), path);
            // The token check throws before extra headers or a body are attached, so no network
            // call is made without credentials.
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

            // Validation runs only when a handler is set, and a failing body is still sent
            // afterwards. A null contentBody throws NullReferenceException here only in that case.
            if(proxy.OnValidationError != null && !contentBody.Validate()) { proxy.OnValidationError(contentBody); }

            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // A token passed by the caller wins. Otherwise the client's factory may supply one,
            // and it receives the finished request.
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

            // The status is not checked, so error replies also come back as a PostResponse. The
            // content is left unread for the caller.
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
