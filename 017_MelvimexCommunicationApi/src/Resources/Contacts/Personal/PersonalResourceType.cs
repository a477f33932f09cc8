/*
 * Lists personal contacts page by page, creates new ones, and is the entry point to the
 * per-contact and upload sub-resources. The constructor hands its own ApiClient to both children,
 * so the token, HttpClient, cancellation factory and await setting are shared by every call below
 * it. Get builds an optional offset/limit query string. Post validates the body through the
 * client's optional callback, serializes it to JSON and sends it. Both attach the bearer token
 * first and return the status, headers and body unchecked.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Contacts.Personal {
    public class PersonalResourceType {
        private readonly ApiClient proxy;
        internal PersonalResourceType(ApiClient proxy) {
            this.proxy = proxy;
            // The children are built once here and can only be replaced from inside this class, so
            // they live as long as this object.
            ContactByUuid =  new Resources.Contacts.Personal.ContactByUuid.ContactByUuidResourceType(proxy);
            Upload = new Resources.Contacts.Personal.Upload.UploadResourceType(proxy);
        }

        public Resources.Contacts.Personal.ContactByUuid.ContactByUuidResourceType ContactByUuid { get; private set; }
        public Resources.Contacts.Personal.Upload.UploadResourceType Upload { get; private set; }
        public string Url { get { return "contacts/personal"; } }        
        public virtual async Task<GetResponse> Get(long? offset, long? limit,CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            
            string processedUrl = "contacts/personal" ;
            string queryString = string.Empty;            
            // Offset is added only when it has a value. The separator depends on whether
            // queryString already holds something, so offset always comes first when both are set.
            queryString += string.IsNullOrWhiteSpace(offset.HasValue ? ApiClient.GetAsString(offset) : null) ? "" : (queryString.Any() ? "&" : "") + "offset=" + HttpUtility.UrlEncode(ApiClient.GetAsString(offset));
            queryString += string.IsNullOrWhiteSpace(limit.HasValue ? ApiClient.GetAsString(limit) : null) ? "" : (queryString.Any() ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
            // Omitted entirely when neither value produced text, leaving the plain collection
            // path.
            processedUrl += queryString.Any() ? "?" + queryString : "";            
            var request = new HttpRequestMessage(new HttpMethod("GET"), processedUrl);
            // A null or empty token fails fast with InvalidOperationException, before any headers,
            // body or network traffic.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    // Only request-level headers belong here; content headers like Content-Type
                    // make Headers.Add throw.
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            return  new GetResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
        /// <summary>
        /// Creates a contact at contacts/personal; unlike the per-contact routes, there is no path
        /// parameter to check.
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            
            string processedUrl = "contacts/personal" ;
           
            var request = new HttpRequestMessage(new HttpMethod("POST"), processedUrl);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // Validate here checks Email. A failure only triggers the callback, and the request is
            // still sent.
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                proxy.OnValidationError(contentBody);
            }

            // Email has no null-handling override, so a null email is written as "email": null
            // while other null fields are dropped.
            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // The explicit token wins; the factory is asked only when none was passed, and it
            // receives the request with its body attached.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // This PostResponse is the one from this namespace, which carries no typed content,
            // not the upload variant.
            return  new PostResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
