/*
 * Fetches personal audit logs from audit_logs/personal and exposes the nested Categories resource
 * on the same ApiClient. Get turns the optional category and toDate filters into a query string,
 * then adds the bearer token or throws, and adds caller headers. It picks an explicit or
 * factory-made cancellation token, sends the GET and wraps the reply in GetResponse for lazy typed
 * decoding.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.AuditLogs.Personal.Categories;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Personal
{
    public class PersonalResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs/personal";

        /// <summary>
        /// Provides access to the Categories resource
        /// </summary>
        public CategoriesResourceType Categories { get; private set; }

        internal PersonalResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child shares this proxy, so both see the same token and client.
            Categories = new CategoriesResourceType(proxy);
        }

        /// <summary>
        /// Get personal audit logs
        /// </summary>
        public virtual async Task<global::Melvimex.Communication.Api.Resources.AuditLogs.Personal.GetResponse> Get(string category, string toDate, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            //--------------------  RESOURCE URI  --------------------
            string uri = "audit_logs/personal";

            string queryString = string.Empty;
            // A filter is skipped when its string form is null, empty or whitespace. An ampersand
            // precedes it only when an earlier filter was kept.
            queryString += string.IsNullOrWhiteSpace(category == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(category)) ? "" : (queryString.Any() ? "&" : "") + "category=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(category));
            // Example: category "login" with a blank toDate gives category=login; with toDate "a
            // b" as well, the query is category=login&toDate=a+b.
            queryString += string.IsNullOrWhiteSpace(toDate == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(toDate)) ? "" : (queryString.Any() ? "&" : "") + "toDate=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(toDate));

            // If no filter is kept, the path has no question mark.
            uri += queryString.Any() ? "?" + queryString : "";

            //--------------------  HTTP REQUEST  --------------------
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // Query building runs first, but the missing-token exception still fires before any
            // send.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            if (additionalHeaders != null)
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);

            // The caller's token wins, then the factory's, otherwise none.
            if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue)
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);

            HttpResponseMessage response;
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Non-success statuses come back normally; only OK bodies are decoded later.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
