/*
 * Wraps the conversation_starters endpoint. Put serialises a PutRequestParameter to JSON, sends it
 * with HTTP PUT through the HttpClient of the shared ApiClient, and returns a PutResponse that
 * holds the raw status, headers, reason phrase and unread body. The ApiClient also supplies the
 * validation callback, the default cancellation-token factory and the ConfigureAwait setting. The
 * constructor builds the nested ConversationStarterUuid resource over the same client.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Melvimex.Communication.Api.Resources.ConversationStarters
{
    public partial class ConversationStartersResourceType
    {
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal ConversationStartersResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
            // The child resource gets the same proxy, so both resources send through one
            // HttpClient with the same settings.
            ConversationStarterUuid = new Melvimex.Communication.Api.Resources.ConversationStarters.ConversationStarterUuid.ConversationStarterUuidResourceType(proxy);
        }

        public Melvimex.Communication.Api.Resources.ConversationStarters.ConversationStarterUuid.ConversationStarterUuidResourceType ConversationStarterUuid { get; private set; }

        public string Url
        {
            get { return "conversation_starters"; }
        }

        /// <summary>
        /// This method adds no Authorization header of its own; the only extra headers are those
        /// passed in additionalHeaders.
        /// </summary>
        public virtual async Task<Melvimex.Communication.Api.Resources.ConversationStarters.PutResponse> Put(Melvimex.Communication.Api.Resources.ConversationStarters.PutRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = default, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            var _url = "conversation_starters";
            
            // The URL is relative, so the HttpClient resolves it against its base address.
            var _request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), _url);
            
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    // HttpRequestHeaders.Add throws for content headers such as Content-Type,
                    // which belong on the body rather than the request.
                    _request.Headers.Add(item.Key, item.Value);
                }
            }

            System.Net.Http.HttpResponseMessage _response;

            // Validation runs only when OnValidationError is set, and a failed check passes the
            // body to the callback without stopping the request.
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                proxy.OnValidationError(contentBody);
            }

            _request.Content = new System.Net.Http.ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // A token from the caller takes priority. Otherwise the factory may derive one from
            // the built request, and if it gives none the send goes ahead without a token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(_request);
            }

            if (cancellationToken.HasValue)
                _response = await proxy.Client.SendAsync(_request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _response = await proxy.Client.SendAsync(_request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // SendAsync does not throw for error statuses, so callers must check StatusCode. The
            // body is left unread for PutResponse to parse later.
            return new Melvimex.Communication.Api.Resources.ConversationStarters.PutResponse { 
                      StatusCode = _response.StatusCode,
                      RawContent = _response.Content,
                      RawHeaders = _response.Headers,
                      ReasonPhrase = _response.ReasonPhrase,
            };
        }
    }
}
