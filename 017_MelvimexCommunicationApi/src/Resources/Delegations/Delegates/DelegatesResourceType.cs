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

namespace Melvimex.Communication.Api.Resources.Delegations.Delegates
{
    /// <summary>
    /// Entry point for the delegations/delegates endpoint. It sends GET and POST itself and exposes
    /// the per-account DELETE through AccountByUuid. All calls share the one ApiClient passed in.
    /// </summary>
    public class DelegatesResourceType
    {
        /// <summary>
        /// The proxy for calls
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Initializes a new instance of the DELEGATESResourceType class.
        /// This should only be instantiated by the ApiClient, not by the user
        /// itself.
        /// </summary>
        /// <param name="proxy">The ApiClient call proxy instance.</param>
        internal DelegatesResourceType(ApiClient proxy)
        {
            // Token, HttpClient, cancel factory and ConfigureAwait setting are read from the proxy
            // on every call, not copied here. Changing them on the ApiClient affects later calls
            // from this instance too.
            this.proxy = proxy;
            
            // The child resource gets the same proxy, so both levels authenticate and send with
            // identical settings.
            this.AccountByUuid = new AccountByUuid.AccountByUuidResourceType(proxy);
        }
        
        /// <summary>
        /// Gets the URL bound to this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Relative path. It only resolves if the proxy's HttpClient has a BaseAddress
                // ending in a slash. Without that slash the last segment of the base path would be
                // replaced.
                return "delegations/delegates";
            }
        }
        
        /// <summary>
        /// Calls GET /delegations/delegates with the specified query parameters. 
        /// </summary>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // No query string and no path parameters. The URL is used exactly as written.
              string url = "delegations/delegates";
              var request = new HttpRequestMessage(new HttpMethod("GET"), url);
              // The token check runs before anything is sent. A null or empty token throws here,
              // so no unauthenticated request ever leaves this method.
              if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
              {
                   // The scheme prefix is "Bearer " with one space. The token string is appended
                   // unchanged.
                   request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
              }
              else
              {
                   throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
              }
              // Headers are added after Authorization. Passing another Authorization key makes
              // Headers.Add throw, because that header allows only one value. Content headers such
              // as Content-Type also throw here, since these are request headers.
              if (additionalHeaders != null)
              {
                  foreach (var header in additionalHeaders)
                  {
                      request.Headers.Add(header.Key, header.Value);
                  }
              }
              // The factory only runs when the caller passed no token. It receives the fully built
              // request, so it can base a timeout on the URL or headers.
              if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
              {
                  cancellationToken = proxy.DefaultCancelTokenFactory(request);
              }
              HttpResponseMessage response;
              // A factory returning null leaves HasValue false, and the call falls through to the
              // overload without a token.
              if (cancellationToken.HasValue)
              {
                  response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
              }
              else
              {
                  response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
              }
            // Status, content and headers are copied as they arrive. A non-success status does not
            // throw, so callers must check StatusCode themselves.
            return new GetResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
        
        /// <summary>
        /// Calls POST /delegations/delegates with the specified query parameters. 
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
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // Same path as Get. The HTTP method alone selects between listing and granting
              // delegates.
              string url = "delegations/delegates";
              var request = new HttpRequestMessage(new HttpMethod("POST"), url);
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
             // Validate is only called when a handler is set. The handler is only told about
             // invalid bodies. The request below is built and sent whether validation passed or
             // not.
             if (proxy.OnValidationError != null && !contentBody.Validate())
             {
                proxy.OnValidationError(contentBody);
             }
             // The body is serialized with a fresh JsonMediaTypeFormatter, which uses
             // Newtonsoft.Json, so the JsonProperty names on PostRequestParameter decide the wire
             // field names.
             request.Content = new ObjectContent<PostRequestParameter>(contentBody, new JsonMediaTypeFormatter());
              // The factory runs after Content is set, so it sees the body as well.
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
            // The response carries no typed content. Only the status and raw fields are available
            // to the caller.
            return new PostResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
        
        /// <summary>
        /// Gets the {account_uuid} resource
        /// </summary>
        public AccountByUuid.AccountByUuidResourceType AccountByUuid { get; private set; }
    }
}
