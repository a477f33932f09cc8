using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using Melvimex;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid
{
    /// <summary>
    /// A single conversation addressed by uuid. It supports GET, DELETE and PATCH, and owns the
    /// Draft, Participants and Messages children.
    /// </summary>
    public class ConversationByUuidResourceType
    {
        /// <summary>
        /// The proxy for calls
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Initializes a new instance of the CONVERSATIONBYUUIDResourceType class.
        /// This should only be instantiated by the ApiClient, not by the user
        /// itself.
        /// </summary>
        /// <param name="proxy">The ApiClient call proxy instance.</param>
        internal ConversationByUuidResourceType(ApiClient proxy)
        {
            // The same proxy is passed to every child below, so all of them share token and
            // client.
            this.proxy = proxy;
            
            this.Draft = new Draft.DraftResourceType(proxy);
            this.Participants = new Participants.ParticipantsResourceType(proxy);
            this.Messages = new Messages.MessagesResourceType(proxy);
        }

        public Draft.DraftResourceType Draft { get; private set; }

        public Participants.ParticipantsResourceType Participants { get; private set; }

        public Messages.MessagesResourceType Messages { get; private set; }
        
        /// <summary>
        /// Gets the URL bound to this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Template only. Each method substitutes the uuid before sending.
                return "conversations/{conversation_uuid}";
            }
        }
        
        /// <summary>
        /// Calls GET /conversations/{conversation_uuid} with the specified query parameters. 
        /// </summary>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<GetResponse> Get(string conversationUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // The placeholder text must match the Replace call exactly.
              string url = "conversations/{conversation_uuid}";
              // Blank uuids throw here. Otherwise the request would go to "conversations/", the
              // listing path.
              if (string.IsNullOrWhiteSpace(conversationUuid))
              {
                  throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
              }
              // The uuid is substituted as given, without escaping.
              url = url.Replace("{conversation_uuid}",(conversationUuid).ToString());
              var request = new HttpRequestMessage(new HttpMethod("GET"), url);
              // The uuid is checked before the token, so an ArgumentException wins over an
              // InvalidOperationException.
              if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
              {
                   request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
              }
              else
              {
                   throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
              }
              if (additionalHeaders != null)
              {
                  foreach (var header in additionalHeaders)
                  {
                      request.Headers.Add(header.Key, header.Value);
                  }
              }
              // The factory sees the URL with the uuid already filled in.
              if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
              {
                  cancellationToken = proxy.DefaultCancelTokenFactory(request);
              }
              HttpResponseMessage response;
              if (cancellationToken.HasValue)
              {
                  response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
              }
              else
              {
                  response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
              }
            // The status is not checked. ContentOK on the returned object is null unless the
            // status was 200.
            return new GetResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
        
        /// <summary>
        /// Calls DELETE /conversations/{conversation_uuid} with the specified query parameters. 
        /// </summary>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<DeleteResponse> Delete(string conversationUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // Same template and checks as Get. Only the HTTP method differs.
              string url = "conversations/{conversation_uuid}";
              // A blank uuid throws before anything is sent. Without this check a DELETE would go
              // to the collection path "conversations/".
              if (string.IsNullOrWhiteSpace(conversationUuid))
              {
                  throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
              }
              // The value is used as given. "c9" gives conversations/c9.
              url = url.Replace("{conversation_uuid}",(conversationUuid).ToString());
              var request = new HttpRequestMessage(new HttpMethod("DELETE"), url);
              if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
              {
                   request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
              }
              else
              {
                   throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
              }
              if (additionalHeaders != null)
              {
                  foreach (var header in additionalHeaders)
                  {
                      request.Headers.Add(header.Key, header.Value);
                  }
              }
              // The factory runs after all headers are set.
              if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
              {
                  cancellationToken = proxy.DefaultCancelTokenFactory(request);
              }
              HttpResponseMessage response;
              if (cancellationToken.HasValue)
              {
                  response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
              }
              else
              {
                  response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
              }
            // A failed delete does not throw. Callers must check StatusCode.
            return new DeleteResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
        
        /// <summary>
        /// Calls PATCH /conversations/{conversation_uuid} with the specified query parameters. 
        /// </summary>
        /// <param name="contentBody">.
        /// Body parameter will be JSON serialized, and sent with content type application/json
        /// </param>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<PatchResponse> Patch(string conversationUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // Both the uuid and the body are needed. The uuid is checked first.
              string url = "conversations/{conversation_uuid}";
              // A blank uuid throws before the body is validated or serialized.
              if (string.IsNullOrWhiteSpace(conversationUuid))
              {
                  throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
              }
              url = url.Replace("{conversation_uuid}",(conversationUuid).ToString());
              var request = new HttpRequestMessage(new HttpMethod("PATCH"), url);
              if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
              {
                   request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
              }
              else
              {
                   throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
              }
              // Extra headers go on the request. A content header such as Content-Type would throw
              // here, because the body's type is set by the formatter below.
              if (additionalHeaders != null)
              {
                  foreach (var header in additionalHeaders)
                  {
                      request.Headers.Add(header.Key, header.Value);
                  }
              }
             // The request goes out whether or not validation passes. OnValidationError is only
             // notified, and only when a handler is set.
             if (proxy.OnValidationError != null && !contentBody.Validate())
             {
                proxy.OnValidationError(contentBody);
             }
             // Serialized with Newtonsoft.Json through JsonMediaTypeFormatter, so JsonProperty
             // names decide the JSON sent.
             request.Content = new ObjectContent<PatchRequestParameter>(contentBody, new JsonMediaTypeFormatter());
              // The factory runs after the body is attached.
              if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
              {
                  cancellationToken = proxy.DefaultCancelTokenFactory(request);
              }
              HttpResponseMessage response;
              if (cancellationToken.HasValue)
              {
                  response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
              }
              else
              {
                  response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
              }
            // There is no typed body. Only status and raw content come back.
            return new PatchResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
    }
}
