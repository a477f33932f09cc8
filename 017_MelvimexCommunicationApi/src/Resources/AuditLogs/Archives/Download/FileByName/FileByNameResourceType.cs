/*
 * Downloads one audit log archive by name. Get first validates the name, fills it into the route
 * template and appends the download token as a query parameter when one is given. It then follows
 * the same authenticated send path as the other resources on the shared ApiClient. The returned
 * GetResponse leaves a 200 body unparsed, so the archive itself stays in the response's raw
 * content for the caller.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download.FileByName
{
    using Melvimex.Communication.Api.Base;

    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591
    public class FileByNameResourceType
    {
    
        private readonly ApiClient proxy;
    
    
        internal FileByNameResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

    
        /// <summary>
        /// Template form with the {file_name} placeholder that Get substitutes.
        /// </summary>
        public string Url
        {
            get
            {
                return "audit_logs/archives/download/{file_name}";
            }
        }
         
    
        /// <summary>
        /// Get an archive with the given name
        /// </summary>
        /// <param name="fileName">The name of the archive to download</param>
        /// <param name="downloadToken">Token returned by GET /api/v1/audit_logs/archives/download</param>
        /// <returns>
        /// OK
        /// </returns>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string fileName, string downloadToken, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            // Null, empty and whitespace-only names throw ArgumentException before the token check
            // or any request is built.
            if (string.IsNullOrWhiteSpace(fileName?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter fileName cannot be null or empty!");
            }
        
            var url = "audit_logs/archives/download/{file_name}";
            // Every occurrence of the placeholder is replaced with the name as given, e.g.
            // "log1.zip" gives "audit_logs/archives/download/log1.zip".
            url = url.Replace("{file_name}", fileName.ToString());
            
            var queryFirstAppender = string.Empty;
            // The builder starts empty, so no "&" is ever prefixed here. A null or whitespace
            // token adds nothing; otherwise the GetAsString form is URL-encoded, e.g. token "ab+c"
            // gives "download_token=ab%2bc".
            queryFirstAppender +=  string.IsNullOrWhiteSpace(downloadToken == null ? null : ApiClient.GetAsString(downloadToken)) ? "" : (queryFirstAppender.Any() ? "&" : "") + "download_token=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken));
            // The "?" is added only when a parameter was appended, so a missing token leaves the
            // path without a query.
            url += queryFirstAppender.Any() ? "?" + queryFirstAppender : string.Empty;
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // Checked after the URL is built, so a bad fileName is reported first even when no
            // OAuth token is set.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            if (additionalHeaders != null)
            {
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // An explicit token wins; otherwise the factory sees the request with its final URL
            // and headers.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // For a large archive, passing ResponseHeadersRead makes the send return once headers
            // arrive, leaving the body to be streamed from RawContent.
            return new GetResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
        
    }
    #pragma warning restore 1591
}
