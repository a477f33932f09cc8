/*
 * Submits a conversation draft for finalisation at
 * conversations/{conversation_uuid}/draft/finalize. Post fills the uuid into the path, requires
 * the client's OAuth token, adds caller headers, optionally validates the draft through the
 * client's callback, writes it as JSON and sends it with a caller or factory cancellation token
 * when one exists. The returned PostResponse keeps the raw reply; its Content later chooses
 * between the 200 and 409 body types.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize
{
    public partial class FinalizeResourceType
    {
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal FinalizeResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Holds the template form; Post fills in the placeholder on its own copy of the string.
        /// </summary>
        public string Url
        {
            get { return "conversations/{conversation_uuid}/draft/finalize"; }
        }

        /// <summary>
        /// Both conversationUuid and the token must be present before any request is built; the
        /// HTTP status of the reply never causes an exception here.
        /// </summary>
        public virtual async Task<Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize.PostResponse> Post(string conversationUuid, Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize.PostRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = default, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            var _url = "conversations/{conversation_uuid}/draft/finalize";
            // The uuid is checked before the token, so a null, empty or whitespace-only uuid such
            // as " " raises ArgumentException even when no token is set.
            if (string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }

            // The value is inserted as given: "abc-123" yields
            // conversations/abc-123/draft/finalize.
            _url = _url.Replace("{conversation_uuid}", conversationUuid?.ToString());
            var _request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), _url);
            // A null or empty OAuthAccessToken throws InvalidOperationException, and nothing is
            // sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            
            // Caller headers are added after Authorization, and a content header here makes
            // HttpRequestHeaders.Add throw.
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    _request.Headers.Add(item.Key, item.Value);
                }
            }

            System.Net.Http.HttpResponseMessage _response;

            // Validation runs only when OnValidationError is set. Because
            // PostRequestParameter.Validate checks only Draft, a missing draft is reported but the
            // request is still sent.
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                proxy.OnValidationError(contentBody);
            }

            // Written through the declared PostRequestParameter type, so its OnSerializing step
            // copies AdditionalProperties into the JSON.
            _request.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // Without a token from the caller, the client's factory may build one from this
            // request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(_request);
            }

            if (cancellationToken.HasValue)
                _response = await proxy.Client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _response = await proxy.Client.SendAsync(_request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The reply is wrapped without reading the body; PostResponse parses it later.
            return new Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize.PostResponse { 
                      StatusCode = _response.StatusCode,
                      RawContent = _response.Content,
                      RawHeaders = _response.Headers,
                      ReasonPhrase = _response.ReasonPhrase,
            };
        }
    }
}
