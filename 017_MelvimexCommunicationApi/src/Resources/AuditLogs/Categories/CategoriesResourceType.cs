/*
 * Fetches the category list used by organization audit logs with a parameterless GET on
 * audit_logs/categories. The bearer token, HTTP client, cancellation default and await setting all
 * come from the shared ApiClient. The reply is wrapped unparsed in a GetResponse whose Content
 * decodes it on demand.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Categories
{
    public class CategoriesResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs/categories";


        /// <summary>
        /// Stores only the shared client; this resource has no children.
        /// </summary>
        internal CategoriesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Get list of audit log categories for organization audit logs
        /// </summary>
        public virtual async Task<global::Melvimex.Communication.Api.Resources.AuditLogs.Categories.GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            //--------------------  RESOURCE URI  --------------------
            string uri = "audit_logs/categories";

            //--------------------  HTTP REQUEST  --------------------
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // With no token this throws InvalidOperationException and no request is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            // Caller headers go on after Authorization and pass through HttpRequestHeaders.Add,
            // which checks each name and value.
            if (additionalHeaders != null)
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);

            // The factory's token is used only when the caller passed none. Any caller token, even
            // CancellationToken.None, overrides it.
            if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue)
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);

            HttpResponseMessage response;
            // The cast cannot fail here, since the nullable was just tested for a value.
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Returned for every status; the body stays undecoded until GetResponse.Content is
            // read.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
