/*
 * Sends the GET for the support contacts of one inbound share and returns the reply without
 * decoding it, leaving parsing to GetResponse.Content. The request goes through the same steps as
 * the other secured calls: check the id, fill in the path, attach the bearer token from the shared
 * ApiClient, add extra headers, choose a cancellation token, and send.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.SupportContacts {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    public class SupportContactsResourceType {
        
        private readonly ApiClient proxy;
        
        internal SupportContactsResourceType(ApiClient proxy) {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// Returns the template only; Get builds its path from its own literal copy.
        /// </summary>
        public string Url {
            get {
                return "shares_in/{in_share_uuid}/support_contacts";
            }
        }
        
        public virtual async Task<GetResponse> Get(string inShareUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            // Operation Path
            string resourcePath = "shares_in/{in_share_uuid}/support_contacts";
            // Verify required parameters
            if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                // Raised before the request exists, for an id that is null, empty or only
                // whitespace.
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            // Build path
            resourcePath = resourcePath.Replace("{in_share_uuid}", inShareUuid.ToString());
            // Create HTTP transport objects
            HttpRequestMessage transportRequest = new HttpRequestMessage(new HttpMethod("GET"), resourcePath);
            // Add OAuth token
            if ((string.IsNullOrEmpty(this.proxy.OAuthAccessToken) == false)) {
                // Read at call time from the shared ApiClient, so a token set after this object
                // was built is still used.
                transportRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else {
                // Nothing is sent when the client holds no token; this check comes after the id
                // check.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Add additional headers
            if ((additionalHeaders != null)) {
                foreach (var additionalHeader in additionalHeaders) {
                    // Added after the Authorization header; HttpRequestHeaders.Add rejects content
                    // header names such as Content-Type.
                    transportRequest.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // Set cancellation token from default factory
            if ((cancellationToken.HasValue == false) 
                        && (this.proxy.DefaultCancelTokenFactory != null)) {
                // Consulted only when the caller passed no token, and it sees the finished request
                // with all its headers.
                cancellationToken = this.proxy.DefaultCancelTokenFactory(transportRequest);
            }
            // Make the request
            HttpResponseMessage transportResponse;
            if (cancellationToken.HasValue) {
                // ConfigAwait on the shared client decides whether the rest of this method resumes
                // on the captured context.
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else {
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Handle response
            var methodResponse = new GetResponse();
            // Error statuses are returned, not thrown, so callers must check StatusCode before
            // reading ContentOK.
            methodResponse.StatusCode = transportResponse.StatusCode;
            methodResponse.RawContent = transportResponse.Content;
            methodResponse.RawHeaders = transportResponse.Headers;
            methodResponse.ReasonPhrase = transportResponse.ReasonPhrase;
            return methodResponse;
        }
    }
}
