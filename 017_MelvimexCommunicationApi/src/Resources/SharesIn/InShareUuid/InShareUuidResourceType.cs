/*
 * Builds and sends the GET and DELETE requests for a single inbound share, and hands out child
 * resource objects for the paths beneath it. The constructor passes the same ApiClient to every
 * child, so the token, client and cancellation settings are shared across the whole subtree. Both
 * request methods follow the same steps: reject an empty share id, put it into the path, attach
 * the bearer token from the client, add caller headers, pick a cancellation token, send, and copy
 * status, body, headers and reason phrase into a response object without reading the body.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid {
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
    
    public class InShareUuidResourceType {
        
        /// <summary>
        /// Source of the HTTP client, the OAuth token, the cancellation-token factory and the await
        /// setting, all of which are read on every call.
        /// </summary>
        private readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GrantResourceType Grant {
            get; private set;
        }
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.AccessRightsAccessRightUuidResourceType AccessRightsAccessRightUuid {
            get; private set;
        }
        
        /// <summary>
        /// This Download is the one directly under shares_in/{in_share_uuid}; the Download reached
        /// through MessagesMessageId.Files is a different type in another namespace.
        /// </summary>
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download.DownloadResourceType Download {
            get; private set;
        }
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.FilesFileUuidResourceType FilesFileUuid {
            get; private set;
        }
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.MessagesMessageIdResourceType MessagesMessageId {
            get; private set;
        }
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.SupportContacts.SupportContactsResourceType SupportContacts {
            get; private set;
        }
        
        /// <summary>
        /// Internal, so instances come from a parent resource such as SharesInResourceType rather
        /// than from callers.
        /// </summary>
        internal InShareUuidResourceType(ApiClient proxy) {
            this.proxy = proxy;
            this.Grant = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GrantResourceType(proxy);
            this.AccessRightsAccessRightUuid = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.AccessRightsAccessRightUuidResourceType(proxy);
            this.Download = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download.DownloadResourceType(proxy);
            this.FilesFileUuid = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.FilesFileUuidResourceType(proxy);
            this.MessagesMessageId = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.MessagesMessageIdResourceType(proxy);
            this.SupportContacts = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.SupportContacts.SupportContactsResourceType(proxy);
        }
        
        /// <summary>
        /// Returns the template with its placeholder unfilled; Get and Delete keep their own copy
        /// of this string and do not read this property.
        /// </summary>
        public string Url {
            get {
                return "shares_in/{in_share_uuid}";
            }
        }
        
        /// <summary>
        /// Get the inbound share for the given uuid
        /// </summary>
        /// 200 OK  
        ///  
        /// 403 Forbidden
        public virtual async Task<GetResponse> Get(string inShareUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            // Operation Path
            string resourcePath = "shares_in/{in_share_uuid}";
            // Verify required parameters
            if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                // Thrown before any request is built, for a null or empty id or one made only of
                // whitespace, such as two spaces.
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            // Build path
            resourcePath = resourcePath.Replace("{in_share_uuid}", inShareUuid.ToString());
            // Create HTTP transport objects
            HttpRequestMessage transportRequest = new HttpRequestMessage(new HttpMethod("GET"), resourcePath);
            // Add OAuth token
            if ((string.IsNullOrEmpty(this.proxy.OAuthAccessToken) == false)) {
                // The token is read from the shared client at call time, so changing
                // OAuthAccessToken on the ApiClient affects later calls on every resource.
                transportRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else {
                // No request is sent without a token; the share id is checked first, so an empty
                // id is reported before a missing token.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Add additional headers
            if ((additionalHeaders != null)) {
                foreach (var additionalHeader in additionalHeaders) {
                    // Added after Authorization; HttpRequestHeaders.Add rejects content headers
                    // such as Content-Type, so those cannot be passed here.
                    transportRequest.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // Set cancellation token from default factory
            if ((cancellationToken.HasValue == false) 
                        && (this.proxy.DefaultCancelTokenFactory != null)) {
                // Consulted only when the caller gave no token, and it receives the fully built
                // request, headers included.
                cancellationToken = this.proxy.DefaultCancelTokenFactory(transportRequest);
            }
            // Make the request
            HttpResponseMessage transportResponse;
            // A token from either the caller or the factory selects the overload that observes
            // cancellation.
            if (cancellationToken.HasValue) {
                // With the default ResponseContentRead, the body is buffered before this await
                // completes; with ResponseHeadersRead, the body is read later, when
                // GetResponse.Content is first used.
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else {
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Handle response
            var methodResponse = new GetResponse();
            // Every status, including errors, is returned rather than thrown, so the caller must
            // check StatusCode.
            methodResponse.StatusCode = transportResponse.StatusCode;
            // The body stays unparsed here; GetResponse deserializes it later according to
            // StatusCode.
            methodResponse.RawContent = transportResponse.Content;
            methodResponse.RawHeaders = transportResponse.Headers;
            methodResponse.ReasonPhrase = transportResponse.ReasonPhrase;
            return methodResponse;
        }
        
        /// <summary>
        /// Delete this share for the current authenticated account
        /// </summary>
        /// 204 no response body
        public virtual async Task<DeleteResponse> Delete(string inShareUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            // Operation Path
            string resourcePath = "shares_in/{in_share_uuid}";
            // Verify required parameters
            if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                // Same check and order as in Get; only the HTTP method and the response type
                // differ.
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            // Build path
            resourcePath = resourcePath.Replace("{in_share_uuid}", inShareUuid.ToString());
            // Create HTTP transport objects
            HttpRequestMessage transportRequest = new HttpRequestMessage(new HttpMethod("DELETE"), resourcePath);
            // Add OAuth token
            if ((string.IsNullOrEmpty(this.proxy.OAuthAccessToken) == false)) {
                transportRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Add additional headers
            if ((additionalHeaders != null)) {
                foreach (var additionalHeader in additionalHeaders) {
                    transportRequest.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // Set cancellation token from default factory
            if ((cancellationToken.HasValue == false) 
                        && (this.proxy.DefaultCancelTokenFactory != null)) {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(transportRequest);
            }
            // Make the request
            HttpResponseMessage transportResponse;
            if (cancellationToken.HasValue) {
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else {
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Handle response
            var methodResponse = new DeleteResponse();
            // DeleteResponse adds no typed content, so a 204 reply is judged by StatusCode alone.
            methodResponse.StatusCode = transportResponse.StatusCode;
            methodResponse.RawContent = transportResponse.Content;
            methodResponse.RawHeaders = transportResponse.Headers;
            methodResponse.ReasonPhrase = transportResponse.ReasonPhrase;
            return methodResponse;
        }
    }
}
