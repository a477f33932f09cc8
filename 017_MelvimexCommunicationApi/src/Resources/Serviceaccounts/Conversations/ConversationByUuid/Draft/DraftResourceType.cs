/*
 * Posts a conversation draft so that it is sent as a new message, under the path of one
 * conversation. The method fills the conversation id into the path template, then follows the same
 * steps as the other resource calls: bearer token or throw, extra headers, optional validation
 * callback, JSON body and default cancellation token. Finally it sends the request and wraps the
 * raw reply in a PostResponse, whose Content parses only a 200 body.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;

namespace Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.Draft
{
    public class DraftResourceType
    {
        private readonly ApiClient proxy;
        
        internal DraftResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// Doubled braces in the interpolated string yield a literal {conversation_uuid}, so this
        /// returns the unfilled template.
        /// </summary>
        public string Url { get { return $"serviceaccounts/conversations/{{conversation_uuid}}/draft"; } }


        public virtual async Task<PostResponse> Post(string conversationUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            String urlPath = $"serviceaccounts/conversations/{{conversation_uuid}}/draft";
            
            // Interpolating null gives an empty string, so null, empty and all-whitespace ids all
            // throw ArgumentException before any request is built.
            if (string.IsNullOrWhiteSpace($"{conversationUuid}"))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }
            // The id is inserted as given, so an id of abc yields
            // serviceaccounts/conversations/abc/draft.
            urlPath = urlPath.Replace("{conversation_uuid}", $"{conversationUuid}");
 
            HttpRequestMessage requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), urlPath);
    
            // A missing or empty access token throws before the body is built or anything is sent.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null)
            {
                foreach(KeyValuePair<string,string> kvp in additionalHeaders)
                {
                    requestMessage.Headers.Add(kvp.Key, kvp.Value);
                }
            }
            
	        // The body is validated only when a handler is set. A failing body is handed to the
	        // handler and then still sent, and a null body throws here only in that case.
	        if (this.proxy.OnValidationError != null && !contentBody.Validate())
		        this.proxy.OnValidationError(contentBody);
            // Json.NET, through this formatter, writes the declared properties and, via the
            // serializing callback, any AdditionalProperties entries.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            HttpResponseMessage responseMessage;
            if (cancellationToken.HasValue)
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value)
                    .ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption)
                    .ConfigureAwait(this.proxy.ConfigAwait);
            }

            // The status is not checked, so a failed send returns normally, and the caller reads
            // StatusCode or ContentOK.
            return new PostResponse() {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase
            };
        }
    }
}
