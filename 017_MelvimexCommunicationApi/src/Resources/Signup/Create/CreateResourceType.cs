/*
 * Sends the two signup calls: a GET that looks up a signup reference by token, and a POST that
 * creates an account from a PostRequestParameter body. Unlike the share resources, neither call
 * attaches an Authorization header or checks OAuthAccessToken. Both return the raw reply wrapped
 * in a response object, and only GetResponse parses a body.
 */
namespace Melvimex.Communication.Api.Resources.Signup.Create {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    public class CreateResourceType {
        
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Internal; instances are created with the ApiClient whose Client, handlers and settings
        /// every call uses.
        /// </summary>
        internal CreateResourceType(ApiClient proxy) {
            this.proxy = proxy;
        }
        
        public string Url {
            get {
                return "signup/create";
            }
        }
        
        /// <summary>
        /// Create an account
        /// </summary>
        /// 201 no response body  
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            // Operation Path
            string resourcePath = "signup/create";
            // Create HTTP transport objects
            HttpRequestMessage transportRequest = new HttpRequestMessage(new HttpMethod("POST"), resourcePath);
            // Add additional headers
            if ((additionalHeaders != null)) {
                // Added before the body is attached, so only request headers are accepted here;
                // content headers such as Content-Type come from the ObjectContent set below.
                foreach (var additionalHeader in additionalHeaders) {
                    transportRequest.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // Validation
            if ((this.proxy.OnValidationError != null)) {
                // Validation runs only when the client has an OnValidationError handler; if
                // contentBody is null, this line then throws NullReferenceException.
                if ((contentBody.Validate() == false)) {
                    // The handler is told about the invalid body, but the request is still built
                    // and sent afterwards unless the handler throws.
                    this.proxy.OnValidationError(contentBody);
                }
            }
            // Serialize Body
            transportRequest.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // Set cancellation token from default factory
            if ((cancellationToken.HasValue == false) 
                        && (this.proxy.DefaultCancelTokenFactory != null)) {
                // The factory sees the request with its serialized body already attached.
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
            var methodResponse = new PostResponse();
            // A 201 reply has no body to parse, so StatusCode is what a caller checks.
            methodResponse.StatusCode = transportResponse.StatusCode;
            methodResponse.RawContent = transportResponse.Content;
            methodResponse.RawHeaders = transportResponse.Headers;
            methodResponse.ReasonPhrase = transportResponse.ReasonPhrase;
            return methodResponse;
        }
        
        /// <summary>
        /// Get a reference to allow creating an account
        /// </summary>
        /// 200 OK  
        public virtual async Task<GetResponse> Get(string token, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            // Operation Path
            string resourcePath = "signup/create";
            // Build query string
            string queryString = string.Empty;
            // Appends token= followed by the URL-encoded value only when the token's string form
            // is not blank; queryString is still empty here, so no & is added. For example, a
            // string form of "a b" gives token=a+b, because HttpUtility.UrlEncode writes spaces as
            // plus signs.
            queryString += string.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token)) ? "" : (queryString.Any() ? "&" : "") + "token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(token));
            // With no usable token, the path stays signup/create with no question mark; otherwise
            // it becomes, for example, signup/create?token=a+b.
            resourcePath += queryString.Any() ? "?" + queryString : "";
            // Create HTTP transport objects
            HttpRequestMessage transportRequest = new HttpRequestMessage(new HttpMethod("GET"), resourcePath);
            // Add additional headers
            if ((additionalHeaders != null)) {
                foreach (var additionalHeader in additionalHeaders) {
                    transportRequest.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // Set cancellation token from default factory
            if ((cancellationToken.HasValue == false) 
                        && (this.proxy.DefaultCancelTokenFactory != null)) {
                // Consulted only when the caller supplied no cancellation token.
                cancellationToken = this.proxy.DefaultCancelTokenFactory(transportRequest);
            }
            // Make the request
            HttpResponseMessage transportResponse;
            if (cancellationToken.HasValue) {
                // ConfigAwait on the shared client decides whether the method resumes on the
                // captured context.
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else {
                transportResponse = await this.proxy.Client.SendAsync(transportRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Handle response
            var methodResponse = new GetResponse();
            // The body is not read here; GetResponse.Content parses it when the status is 200.
            methodResponse.StatusCode = transportResponse.StatusCode;
            methodResponse.RawContent = transportResponse.Content;
            methodResponse.RawHeaders = transportResponse.Headers;
            methodResponse.ReasonPhrase = transportResponse.ReasonPhrase;
            return methodResponse;
        }
    }
}
