/*
 * Posts a list of conversation ids to conversations/batch and returns a Batch.PostResponse. Post
 * builds the request in a fixed order: bearer token from the shared ApiClient, then caller
 * headers, optional validation through the client's callback, JSON body, cancellation token, and
 * finally the send. The reply is wrapped without parsing, and PostResponse.Content later turns a
 * 200 body into PostOKContent.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Melvimex.Communication.Api.Resources.Conversations.Batch
{
    public partial class BatchResourceType
    {
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal BatchResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "conversations/batch"; }
        }

        /// <summary>
        /// Returns the reply for any HTTP status; only a missing token, a bad header or a failed
        /// send raises an exception.
        /// </summary>
        public virtual async Task<Melvimex.Communication.Api.Resources.Conversations.Batch.PostResponse> Post(Melvimex.Communication.Api.Resources.Conversations.Batch.PostRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = default, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            var _url = "conversations/batch";
            
            var _request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), _url);
            // The token is checked before any header or body is built, so a null or empty
            // OAuthAccessToken fails at once with InvalidOperationException and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            
            // Caller headers are added after Authorization. Content headers are rejected by
            // HttpRequestHeaders.Add.
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    _request.Headers.Add(item.Key, item.Value);
                }
            }

            System.Net.Http.HttpResponseMessage _response;

            // When no callback is registered, the body is never validated. When one is registered,
            // a failed check reports the body but the post still goes out.
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                proxy.OnValidationError(contentBody);
            }

            // The declared type PostRequestParameter tells the JSON formatter which shape to
            // write, here {"ids": [...]}.
            _request.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // The factory is asked only when the caller passes no token, and it receives the
            // finished request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(_request);
            }

            if (cancellationToken.HasValue)
                _response = await proxy.Client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _response = await proxy.Client.SendAsync(_request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Error statuses come back here as data rather than exceptions.
            return new Melvimex.Communication.Api.Resources.Conversations.Batch.PostResponse { 
                      StatusCode = _response.StatusCode,
                      RawContent = _response.Content,
                      RawHeaders = _response.Headers,
                      ReasonPhrase = _response.ReasonPhrase,
            };
        }
    }
}
