/*
 * Wraps the audit_logs/archives endpoint. Get builds a GET on that relative path, adds the bearer
 * token held by the shared ApiClient and any caller headers, and sends the request through
 * proxy.Client. It returns a GetResponse that holds the status, headers and undecoded body. The
 * constructor builds the nested Download resource on the same client, so both use one token and
 * one HTTP client.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Archives
{
    public class ArchivesResourceType
    {
        /// <summary>
        /// Shared client that supplies the token, HTTP client, cancel-token factory and await
        /// setting. These are read on each call, so later changes to the client apply to later
        /// requests.
        /// </summary>
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs/archives";

        /// <summary>
        /// Provides access to the Download resource
        /// </summary>
        public DownloadResourceType Download { get; private set; }

        internal ArchivesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            Download = new DownloadResourceType(proxy);
        }

        /// <summary>
        /// Get list of audit log archives
        /// </summary>
        public virtual async Task<global::Melvimex.Communication.Api.Resources.AuditLogs.Archives.GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            //--------------------  RESOURCE URI  --------------------
            string uri = "audit_logs/archives";

            //--------------------  HTTP REQUEST  --------------------
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // Throws before anything is sent when no token is set, and the request object built
            // above is dropped.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            if (additionalHeaders != null)
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);

            // A token passed by the caller wins. The factory runs only when none was given, and it
            // receives the finished request with all headers on it.
            if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue)
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);

            HttpResponseMessage response;
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // A non-success status comes back here without an exception, and decoding the body is
            // left to GetResponse.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
