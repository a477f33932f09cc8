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

namespace Melvimex.Communication.Api.Resources.Conversations.Search
{
    /// <summary>
    /// Search resource under conversations. Its "search" name is a fixed path segment, not a
    /// placeholder.
    /// </summary>
    public class SearchResourceType
    {
        /// <summary>
        /// The proxy for calls
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Initializes a new instance of the SEARCHResourceType class.
        /// This should only be instantiated by the ApiClient, not by the user
        /// itself.
        /// </summary>
        /// <param name="proxy">The ApiClient call proxy instance.</param>
        internal SearchResourceType(ApiClient proxy)
        {
            // Shares the parent's ApiClient.
            this.proxy = proxy;
        }
        
        /// <summary>
        /// Gets the URL bound to this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Fixed path, with no placeholder to replace.
                return "conversations/search";
            }
        }
        
        /// <summary>
        /// Calls GET /conversations/search with the specified query parameters. 
        /// </summary>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<GetResponse> Get(string label, string search, string special, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // Parameters are appended in the order label, search, special, each only when
              // non-blank.
              string url = "conversations/search";
              string queryParams=string.Empty;
              // The "&" separator is added only after the first parameter actually present.
              queryParams += !string.IsNullOrWhiteSpace(label) ? 
                  (queryParams.Any() ? "&":"") + "label=" + HttpUtility.UrlEncode(ApiClient.GetAsString(label)) : "";
              // The search text is UrlEncoded. "a&b" is sent as "search=a%26b", so it cannot split
              // into two parameters.
              queryParams += !string.IsNullOrWhiteSpace(search) ? 
                  (queryParams.Any() ? "&":"") + "search=" + HttpUtility.UrlEncode(ApiClient.GetAsString(search)) : "";
              queryParams += !string.IsNullOrWhiteSpace(special) ? 
                  (queryParams.Any() ? "&":"") + "special=" + HttpUtility.UrlEncode(ApiClient.GetAsString(special)) : "";
              // With every argument blank, the request goes to bare "conversations/search" with no
              // "?".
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
              // The factory sees the final URL including the query.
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
            // Non-success statuses are returned, not thrown.
            return new GetResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
    }
}
