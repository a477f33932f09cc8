/*
 * Requests the category list for the personal audit log with a parameterless GET on
 * audit_logs/personal/categories. Authorization, HTTP client, default cancellation and await
 * behaviour come from the shared ApiClient. The raw reply is returned inside a GetResponse that
 * parses it only when Content is read.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Personal.Categories
{
    public class CategoriesResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs/personal/categories";


        /// <summary>
        /// Stores only the shared client; this resource has no children.
        /// </summary>
        internal CategoriesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Get list of audit log categories for the personal audit log
        /// </summary>
        public virtual async Task<global::Melvimex.Communication.Api.Resources.AuditLogs.Personal.Categories.GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            //--------------------  RESOURCE URI  --------------------
            string uri = "audit_logs/personal/categories";

            //--------------------  HTTP REQUEST  --------------------
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // A null or empty token raises InvalidOperationException and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            // Caller headers are added after Authorization, each through HttpRequestHeaders.Add,
            // which validates it.
            if (additionalHeaders != null)
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);

            // The factory supplies a default token only when the caller passed none.
            if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue)
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);

            HttpResponseMessage response;
            // Without any token, the send cannot be cancelled from here.
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Returned for every status, including errors, without throwing.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
