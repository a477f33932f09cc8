/*
 * Posts a self-delivery request for one message in a conversation. Post fills both path ids and
 * requires the shared client's OAuth token. It then adds caller headers, reports a failed body
 * check to OnValidationError, serializes the body as JSON and sends it. The reply is wrapped
 * without its body being read.
 */
using Newtonsoft.Json;

using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Self
{
    public class SelfResourceType
    {
        private readonly ApiClient proxy;

        internal SelfResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "conversations/{conversation_uuid}/messages/{message_id}/deliver/self";
            }
        }
        /// <summary>
        /// A non-success status does not throw; callers inspect StatusCode on the returned wrapper.
        /// </summary>
        public virtual async Task<PostResponse> Post(string conversationUuid, long messageId, Self.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string requestUri = "conversations/{conversation_uuid}/messages/{message_id}/deliver/self";
            // A null, empty or whitespace conversation id is rejected before the path is built.
            if (String.IsNullOrWhiteSpace(conversationUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }

            requestUri = requestUri.Replace("{conversation_uuid}", conversationUuid.ToString());
            if (String.IsNullOrWhiteSpace(messageId.ToString()))
            {
                throw new ArgumentException("Uri parameter messageId cannot be null or empty!");
            }

            // For example, "c-1" and 42 give "conversations/c-1/messages/42/deliver/self"; neither
            // value is encoded by this method.
            requestUri = requestUri.Replace("{message_id}", messageId.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), requestUri);

            // secured with OAuth2 password or application
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                // A missing token throws before validation or any send.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); 
            }


    

            // Added after Authorization; HttpRequestHeaders.Add throws for content headers such as
            // Content-Type and for malformed values.
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders)
                {   
                    requestMessage.Headers.Add(h.Key, h.Value);
                }
            }
    

            

        // The callback is told about a failing body, but the request still goes out; Validate is
        // not called at all when no callback is set.
        if (this.proxy.OnValidationError != null && contentBody.Validate() == false)
        {
            this.proxy.OnValidationError(contentBody);
        }

        // set body
        requestMessage.Content = new ObjectContent(typeof(Self.PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            

            // send it
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            { 
                // Used only when the caller gave no token; the factory receives the finished
                // request.
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            // The client's ConfigAwait flag is passed to ConfigureAwait when awaiting the send.
            var response = cancellationToken.HasValue
                ? await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new Self.PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

        }

    }
}
