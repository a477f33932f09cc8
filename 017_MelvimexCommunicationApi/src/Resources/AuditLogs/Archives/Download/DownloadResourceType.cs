/*
 * Fetches a download token for audit log archives and hosts the FileByName child that downloads a
 * named archive with it. Get sends an authenticated GET to "audit_logs/archives/download" through
 * the shared ApiClient. It wraps the reply in a GetResponse whose 200 body holds the token and its
 * expiry in seconds. That token is then passed as downloadToken to FileByName.Get.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download
{
    using Melvimex.Communication.Api.Base;

    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591
    public class DownloadResourceType
    {
    
        /// <summary>
        /// Read on every call for the token, HttpClient, defaults and callbacks.
        /// </summary>
        private readonly ApiClient proxy;
    
        public Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download.FileByName.FileByNameResourceType FileByName { get; private set; }
    
        internal DownloadResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
                // Built from the same client, so one OAuth token serves both the token request and
                // the file download.
                this.FileByName = new Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download.FileByName.FileByNameResourceType(proxy);
        }

    
        public string Url
        {
            get
            {
                return "audit_logs/archives/download";
            }
        }
         
    
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {        
            var url = "audit_logs/archives/download";
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // A null or empty token throws InvalidOperationException before sending.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            // Added after Authorization; content header names make Add throw.
            if (additionalHeaders != null)
            {
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // An explicit token wins; a null from the factory means the send uses no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // Returned for every status, so callers check StatusCode before reading ContentOK.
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
