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

namespace Melvimex.Communication.Api.Resources.Delegations.Delegates.AccountByUuid
{
    /// <summary>
    /// Per-account resource under delegations/delegates. It revokes a delegate given the account
    /// uuid.
    /// </summary>
    public class AccountByUuidResourceType
    {
        /// <summary>
        /// The proxy for calls
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Initializes a new instance of the ACCOUNTBYUUIDResourceType class.
        /// This should only be instantiated by the ApiClient, not by the user
        /// itself.
        /// </summary>
        /// <param name="proxy">The ApiClient call proxy instance.</param>
        internal AccountByUuidResourceType(ApiClient proxy)
        {
            // Holds the same ApiClient as the parent resource, so token and client changes are
            // shared.
            this.proxy = proxy;
        }
        
        /// <summary>
        /// Gets the URL bound to this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Template only. Methods substitute the placeholder, so this string is never sent
                // as is.
                return "delegations/delegates/{account_uuid}";
            }
        }
        
        /// <summary>
        /// Calls DELETE /delegations/delegates/{account_uuid} with the specified query parameters. 
        /// </summary>
        /// <param name="cancellationToken">Optional task cancellation token.</param>
        /// <param name="completionOption">An optional completion option used
        /// for async requests. By default, the Rest client only returns after
        /// fully reading the response. Use the HttpCompletionOption.ResponseHeadersRead value to
        /// only wait for receiving the response headers.</param>
        /// <param name="additionalHeaders">Additional headers to include in the HTTP call.</param>
        /// <returns>Task for asynchronous execution</returns>
        public virtual async Task<DeleteResponse> Delete(string accountUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
              // The placeholder name must match the Replace call below exactly, or the literal
              // braces end up in the URL.
              string url = "delegations/delegates/{account_uuid}";
              // Null, empty or whitespace-only uuids throw before any request is built. Without
              // this check the request would go to "delegations/delegates/", the listing path.
              if (string.IsNullOrWhiteSpace(accountUuid))
              {
                  throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
              }
              // The value is inserted as given, with no escaping. For "a1b2" the path becomes
              // delegations/delegates/a1b2.
              url = url.Replace("{account_uuid}",(accountUuid).ToString());
              var request = new HttpRequestMessage(new HttpMethod("DELETE"), url);
              // Authorization is checked after the uuid, so a bad uuid is reported before a
              // missing token.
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
              // The factory sees the final URL with the uuid already substituted.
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
            // The status is returned without being checked. A failed revoke does not throw.
            return new DeleteResponse
                 {StatusCode=response.StatusCode,RawContent=response.Content,RawHeaders=response.Headers, ReasonPhrase = response.ReasonPhrase};
        }
    }
}
