using System;
using System.Collections.Generic;
using System.Linq;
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

namespace Melvimex.Communication.Api.Resources.Conversations
{
    /// <summary>
    /// Root of the conversations endpoints. It lists conversations itself and creates the Batch,
    /// BatchByNestId, Search and per-uuid child resources with the same proxy.
    /// </summary>
    public class ConversationsResourceType
    {
        /// <summary>
        /// The proxy for calls
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Initializes a new instance of the CONVERSATIONSResourceType class.
        /// This should only be instantiated by the ApiClient, not by the user
        /// itself.
        /// </summary>
        /// <param name="proxy">The ApiClient call proxy instance.</param>
        internal ConversationsResourceType(ApiClient proxy)
        {
            // Every child resource built below receives this same proxy.
            this.proxy = proxy;
            
            this.Batch = new Batch.BatchResourceType(proxy);
            this.BatchByNestId = new BatchByNestId.BatchByNestIdResourceType(proxy);
            this.Search = new Search.SearchResourceType(proxy);
            this.ConversationByUuid = new ConversationByUuid.ConversationByUuidResourceType(proxy);
        }
        
        /// <summary>
        /// Gets the URL bound to this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Base path for listing. The children build their own paths under it.
                return "conversations";
            }
        }
        
        /// <summary>
        /// Calls GET /conversations with the specified query parameters. 
        /// </summary>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<GetResponse> Get(string start, EOrder? order, long? offset, long? limit, string label, string special, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // The query string is assembled by hand. Only non-blank values are appended, in a
              // fixed order: start, order, offset, limit, label, special.
              string url = "conversations";
              string queryParams=string.Empty;
              // A whitespace-only start is dropped rather than sent. The "&" is added only when
              // something was already appended.
              queryParams += !string.IsNullOrWhiteSpace(start) ? 
                  (queryParams.Any() ? "&":"") + "start=" + HttpUtility.UrlEncode(ApiClient.GetAsString(start)) : "";
              // A null order is skipped. Otherwise its GetAsString form is sent and must be
              // non-blank.
              queryParams += !string.IsNullOrWhiteSpace(order.HasValue ? ApiClient.GetAsString(order) : null) ? 
                  (queryParams.Any() ? "&":"") + "order=" + HttpUtility.UrlEncode(ApiClient.GetAsString(order)) : "";
              // offset and limit are sent when they have a value, including zero. With offset 0
              // and limit 20 the query becomes "offset=0&limit=20".
              queryParams += !string.IsNullOrWhiteSpace(offset.HasValue ? ApiClient.GetAsString(offset) : null) ? 
                  (queryParams.Any() ? "&":"") + "offset=" + HttpUtility.UrlEncode(ApiClient.GetAsString(offset)) : "";
              queryParams += !string.IsNullOrWhiteSpace(limit.HasValue ? ApiClient.GetAsString(limit) : null) ? 
                  (queryParams.Any() ? "&":"") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit)) : "";
              // Values are UrlEncoded, so spaces become "+". A label of "a b" is sent as
              // "label=a+b".
              queryParams += !string.IsNullOrWhiteSpace(label) ? 
                  (queryParams.Any() ? "&":"") + "label=" + HttpUtility.UrlEncode(ApiClient.GetAsString(label)) : "";
              queryParams += !string.IsNullOrWhiteSpace(special) ? 
                  (queryParams.Any() ? "&":"") + "special=" + HttpUtility.UrlEncode(ApiClient.GetAsString(special)) : "";
              // The "?" is added only when at least one parameter survived, so a call with all
              // nulls goes to bare "conversations".
              url+=queryParams.Any() ? "?" + queryParams : ""; 
              var request = new HttpRequestMessage(new HttpMethod("GET"), url);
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
              // The factory sees the URL with the query string already attached.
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
            // The status is not checked here. Callers read ContentOK, which is null unless the
            // status was 200.
            return new GetResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
        
        /// <summary>
        /// Gets the Batch resource
        /// </summary>
        public Batch.BatchResourceType Batch { get; private set; }
        
        /// <summary>
        /// Gets the BatchByNestId resource
        /// </summary>
        public BatchByNestId.BatchByNestIdResourceType BatchByNestId { get; private set; }
        
        /// <summary>
        /// Gets the {search} resource
        /// </summary>
        public Search.SearchResourceType Search { get; private set; }
        
        /// <summary>
        /// Gets the {conversation_uuid} resource
        /// </summary>
        public ConversationByUuid.ConversationByUuidResourceType ConversationByUuid { get; private set; }
    }
}
