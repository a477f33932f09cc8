/*
 * Sends an authenticated GET for the organization contact list, optionally paged by offset and
 * limit, and wraps the raw HTTP reply in a GetResponse whose body is parsed only when read. The
 * ApiClient passed in at construction supplies the HttpClient, bearer token, default cancellation
 * factory and await setting, so changes made to it apply to later calls.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Contacts.Organization {
    public class OrganizationResourceType {
        private readonly ApiClient proxy;
        internal OrganizationResourceType(ApiClient proxy) {
            this.proxy = proxy;
        }
        public string Url { get { return "contacts/organization"; } }        
        public virtual async Task<GetResponse> Get(long? offset, long? limit,CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            
            string processedUrl = "contacts/organization" ;
            string queryString = string.Empty;            
            // Each parameter is appended only when it has a value, and the '&' separator is added
            // only when queryString already holds something. So with just limit set the path
            // becomes contacts/organization?limit=..., and with both set it becomes
            // ?offset=...&limit=....
            queryString += string.IsNullOrWhiteSpace(offset.HasValue ? ApiClient.GetAsString(offset) : null) ? "" : (queryString.Any() ? "&" : "") + "offset=" + HttpUtility.UrlEncode(ApiClient.GetAsString(offset));
            queryString += string.IsNullOrWhiteSpace(limit.HasValue ? ApiClient.GetAsString(limit) : null) ? "" : (queryString.Any() ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
            // The '?' is added only when at least one parameter was written, so with neither set
            // the bare path is requested.
            processedUrl += queryString.Any() ? "?" + queryString : "";            
            var request = new HttpRequestMessage(new HttpMethod("GET"), processedUrl);
            // The token is checked before anything is sent; a null or empty token raises
            // InvalidOperationException and no request goes out.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    // HttpRequestHeaders.Add appends to a header already present, including
                    // Authorization, and throws for content headers such as Content-Type, which
                    // cannot be set on the request itself.
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // An explicit token wins; otherwise the client's factory receives the fully built
            // request to derive one, and with neither the send has no cancellation.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // The status is not checked, so error codes come back in the same wrapper; with
            // ResponseHeadersRead, RawContent has not yet been read.
            return  new GetResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
