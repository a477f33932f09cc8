/*
 * Sends a PATCH that changes the verification settings of one participant in one conversation.
 * Both ids are checked and substituted into the path template before the request exists. The
 * request then gets the bearer token from the shared ApiClient, any extra headers, the JSON body
 * and a cancellation token. The reply is wrapped in a PatchResponse whose body is parsed only when
 * read.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification
{
    public class ParticipantUuidVerificationResourceType
    {
        private readonly ApiClient proxy;
        internal ParticipantUuidVerificationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Shows both placeholders. Patch fills its own local copy and does not read this property.
        /// </summary>
        public string Url { get { return "conversations/{conversation_uuid}/participants/{participant_uuid}/verification"; } }

        /// <summary>
        /// Update conversation participant verification settings
        /// </summary>
        public virtual async Task<PatchResponse> Patch(string conversationUuid, string participantUuid, PatchRequestParameter contentBody, System.Nullable<CancellationToken> cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var path = "conversations/{conversation_uuid}/participants/{participant_uuid}/verification";
            // Each id is checked just before its own replacement, so a bad conversationUuid throws
            // before participantUuid is looked at. Example: ("c1", " ") replaces the first
            // placeholder, then throws ArgumentException for participantUuid.
            if(string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            path = path.Replace("{conversation_uuid}", conversationUuid.ToString());
            if(string.IsNullOrWhiteSpace(participantUuid?.ToString()))
                throw new ArgumentException("Uri parameter participantUuid cannot be null or empty!");
            path = path.Replace("{participant_uuid}", participantUuid.ToString());
            // The path is relative, so the HttpClient must have a base address for the send to
            // succeed.
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PATCH"), path);
            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Names must be request headers. HttpRequestHeaders.Add throws for content headers
            // such as Content-Type, and that exception escapes before anything is sent.
            if(additionalHeaders != null)
            {
                foreach(KeyValuePair<string, string> item in additionalHeaders)
                {
                    request.Headers.Add(item.Key, item.Value);
                }
            }

            if(proxy.OnValidationError != null && !contentBody.Validate()) { proxy.OnValidationError(contentBody); }

            request.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage responseMessage;
            // With no token, the overload without one is called, so the send ends only on
            // completion, timeout or failure.
            if(cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The HttpResponseMessage is not disposed here. Its Content lives on as RawContent for
            // PatchResponse to parse later.
            PatchResponse response = new PatchResponse()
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
