/*
 * Posts draft metadata for one conversation and wraps the raw HTTP reply. Post fills the
 * conversation id into the route and requires the shared client's OAuth token. It then adds the
 * caller's headers and reports a failed body check to the client's OnValidationError callback.
 * Finally it serializes the body as JSON and sends it with either the caller's cancellation token
 * or one made by the client's factory.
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
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata
{
    public class MetadataResourceType
    {
        private readonly ApiClient proxy;

        internal MetadataResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "conversations/{conversation_uuid}/draft/metadata";
            }
        }
        /// <summary>
        /// Returns status, reason, headers and unread content; a non-success status does not throw
        /// here, so callers must check StatusCode.
        /// </summary>
        public virtual async Task<PostResponse> Post(string conversationUuid, Metadata.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string requestUri = "conversations/{conversation_uuid}/draft/metadata";
            // A null, empty or whitespace id is rejected before any request is built; any other
            // text is put into the path as is, with no encoding done here.
            if (String.IsNullOrWhiteSpace(conversationUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }

            // For example, id "c-1" gives "conversations/c-1/draft/metadata".
            requestUri = requestUri.Replace("{conversation_uuid}", conversationUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), requestUri);

            // secured with OAuth2 password or application
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                // A missing token fails fast, before validation or any network call.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); 
            }


    

            // Caller headers are added after Authorization; HttpRequestHeaders.Add throws for
            // content headers such as Content-Type and for malformed values.
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders)
                {   
                    requestMessage.Headers.Add(h.Key, h.Value);
                }
            }
    

            

        // The callback only observes a failed check, and the request is still sent. Validate runs
        // only when a callback is set.
        if (this.proxy.OnValidationError != null && contentBody.Validate() == false)
        {
            this.proxy.OnValidationError(contentBody);
        }

        // set body
        requestMessage.Content = new ObjectContent(typeof(Metadata.PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            

            // send it
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            { 
                // The factory is asked only when the caller gave no token, and it receives the
                // finished request.
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            // The client's ConfigAwait flag decides whether continuations resume on the captured
            // context.
            var response = cancellationToken.HasValue
                ? await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new Metadata.PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

        }

    }
}
