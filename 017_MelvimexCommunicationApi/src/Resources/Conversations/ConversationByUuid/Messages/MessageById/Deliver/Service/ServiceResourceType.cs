/*
 * Posts a service-delivery request for one message. Post fills both path ids and adds an optional
 * token query parameter. It requires the shared client's OAuth token and appends the caller's
 * headers. It then reports a failed body check without stopping, sends the JSON body and wraps the
 * unread reply.
 */
using Newtonsoft.Json;

using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service
{
    public class ServiceResourceType
    {
        private readonly ApiClient proxy;

        internal ServiceResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "conversations/{conversation_uuid}/messages/{message_id}/deliver/service";
            }
        }
        /// <summary>
        /// The token argument goes into the query string, not a header; a non-success status does
        /// not throw, so StatusCode must be checked.
        /// </summary>
        public virtual async Task<PostResponse> Post(string conversationUuid, long messageId, string token, Service.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string requestUri = "conversations/{conversation_uuid}/messages/{message_id}/deliver/service";
            // A null, empty or whitespace conversation id throws before any request is built.
            if (String.IsNullOrWhiteSpace(conversationUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }

            requestUri = requestUri.Replace("{conversation_uuid}", conversationUuid.ToString());
            if (String.IsNullOrWhiteSpace(messageId.ToString()))
            {
                throw new ArgumentException("Uri parameter messageId cannot be null or empty!");
            }

            // For example, "c-1" and 42 give "conversations/c-1/messages/42/deliver/service".
            requestUri = requestUri.Replace("{message_id}", messageId.ToString());
            var additionalQueryParameters = string.Empty;
            // A null or whitespace token adds nothing. Otherwise "token=" plus the URL-encoded
            // text is appended; HttpUtility.UrlEncode turns a space into '+', so "a b" becomes
            // "token=a+b". No '&' is added, because the string is empty when this line runs.
            additionalQueryParameters += String.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token)) ? "" : (additionalQueryParameters.Any() ? "&" : "") + "token=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(token));
            // The '?' is added only when a parameter was written, so the path has no trailing '?'
            // when the token is absent.
            requestUri += additionalQueryParameters.Any() ? "?" + additionalQueryParameters : "";

            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), requestUri);

            // secured with OAuth2 password or application
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                // Without a token, nothing is validated or sent.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); 
            }


    

            // Added after Authorization; HttpRequestHeaders.Add throws on content headers such as
            // Content-Type and on malformed values.
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders)
                {   
                    requestMessage.Headers.Add(h.Key, h.Value);
                }
            }
    

            

        // A failed check is only reported through the callback, and the body is still sent; with
        // no callback set, Validate is skipped.
        if (this.proxy.OnValidationError != null && contentBody.Validate() == false)
        {
            this.proxy.OnValidationError(contentBody);
        }

        // set body
        requestMessage.Content = new ObjectContent(typeof(Service.PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            

            // send it
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            { 
                // The factory is used only when no token was passed, and it sees the full request,
                // query string included.
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            var response = cancellationToken.HasValue
                ? await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Only status, content, headers and reason are copied; the content is left for the
            // caller to read.
            return new Service.PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

        }

    }
}
