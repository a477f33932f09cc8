/*
 * Calls the "signup/subscription/create" endpoint in two ways through the shared ApiClient. Get
 * sends an optional token as a query parameter, and Post sends a PostRequestParameter as a JSON
 * body. Both methods add any extra headers and take a cancellation token from the caller or from
 * the client's factory. They send with the client's HttpClient and wrap the status, headers,
 * reason phrase and unread content in a response object, without throwing on error statuses.
 * Neither method adds an Authorization header.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Signup.Subscription.Create
{
    /// <summary>
    /// Create resource type
    /// </summary>
    public class CreateResourceType
    {
        /// <summary>
        /// This client is shared with the parent resource and read on each call, so changes to its
        /// settings apply to the next request.
        /// </summary>
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal CreateResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// "signup/subscription/create"
        /// </summary>
        public string Url {
            get {
                return "signup/subscription/create";
            }
        }
        /// <summary>
        /// Get the optional token to start the create flow on the main website.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string token, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "signup/subscription/create";
            string queryString = string.Empty;
            // The token is added only when its GetAsString form is not null, empty or whitespace.
            // queryString is still empty at this point, so no "&" is put in front. UrlEncode
            // escapes the value, so a token "a b&c" becomes "token=a+b%26c".
            queryString += string.IsNullOrWhiteSpace(token == null ? null : Melvimex.Communication.Api.ApiClient.GetAsString(token)) ? "" : (queryString.Any() ? "&" : "") + "token=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(token));
            // With a query, the path becomes something like
            // "signup/subscription/create?token=abc"; without one, it stays as the bare path.
            resourceUrl += queryString.Any() ? "?" + queryString : "";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), resourceUrl);
            // The extra headers go into the request headers, where content headers such as
            // Content-Type are rejected with an exception; a null dictionary adds nothing.
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // A token from the caller wins. The factory is asked only when none is passed, and it
            // receives the request with the query already in its URI.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // When no token comes from either source, the send cannot be cancelled.
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // The content is handed over unread, so reading it is up to whoever receives the
            // result.
            var result = new GetResponse {
                StatusCode = response.StatusCode, 
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

            return result;
        }
        /// <summary>
        /// Create a signup-process
        /// </summary>
        /// <param name="contentBody">
        /// object containing data to send
        /// </param>
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(
        PostRequestParameter contentBody,
        System.Nullable<System.Threading.CancellationToken> cancellationToken = null,
        System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
        System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "signup/subscription/create";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), resourceUrl);
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // Without an OnValidationError callback, no check runs at all. With one, a failed
            // check only notifies the callback, and the POST still goes out.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // Json.NET serializes the body when it is sent, using the JsonProperty names declared
            // on PostRequestParameter.
            httpRequestMessage.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // Without a token from the caller or the factory, this send has no cancellation.
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Error statuses end up here as ordinary results; the caller tells them apart by
            // StatusCode.
            var result = new PostResponse {
                StatusCode = response.StatusCode, 
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

            return result;
        }
    }
}
#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore 1573
#pragma warning restore 1591
