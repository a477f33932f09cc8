/*
 * Root of the audit-log resources. The constructor builds the Archives, Categories, Communication
 * and Personal children on one shared ApiClient, and Get fetches organization audit logs from
 * audit_logs. Get turns its three optional filters into a query string and then follows the same
 * path as its children: bearer token from the client or an exception, caller headers, an explicit
 * or factory-made cancellation token, send, and wrap the raw reply in GetResponse for later typed
 * decoding.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.AuditLogs.Archives;
using Melvimex.Communication.Api.Resources.AuditLogs.Categories;
using Melvimex.Communication.Api.Resources.AuditLogs.Communication;
using Melvimex.Communication.Api.Resources.AuditLogs.Personal;

namespace Melvimex.Communication.Api.Resources.AuditLogs
{
    public class AuditLogsResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs";

        /// <summary>
        /// Provides access to the Archives resource
        /// </summary>
        public ArchivesResourceType Archives { get; private set; }
        /// <summary>
        /// Provides access to the Categories resource
        /// </summary>
        public CategoriesResourceType Categories { get; private set; }
        /// <summary>
        /// Provides access to the Communication resource
        /// </summary>
        public CommunicationResourceType Communication { get; private set; }
        /// <summary>
        /// Provides access to the Personal resource
        /// </summary>
        public PersonalResourceType Personal { get; private set; }


        /// <summary>
        /// Each child receives the same proxy instance, so a token set on it later is seen by every
        /// resource in the tree.
        /// </summary>
        internal AuditLogsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            Archives = new ArchivesResourceType(proxy);
            Categories = new CategoriesResourceType(proxy);
            Communication = new CommunicationResourceType(proxy);
            Personal = new PersonalResourceType(proxy);
        }

        /// <summary>
        /// Get organization audit logs
        /// </summary>
        public virtual async Task<global::Melvimex.Communication.Api.Resources.AuditLogs.GetResponse> Get(string category, string actor, string toDate, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            //--------------------  RESOURCE URI  --------------------
            string uri = "audit_logs";

            string queryString = string.Empty;
            // A filter is appended only when its string form is non-blank. The ampersand goes in
            // only if something is already there, so the first kept filter never starts with one.
            // Values are URL-encoded, which turns a space into a plus sign.
            queryString += string.IsNullOrWhiteSpace(category == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(category)) ? "" : (queryString.Any() ? "&" : "") + "category=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(category));
            queryString += string.IsNullOrWhiteSpace(actor == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(actor)) ? "" : (queryString.Any() ? "&" : "") + "actor=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(actor));
            // Example: if category gives "login", actor is blank and toDate is "a b", the query is
            // category=login&toDate=a+b, and the blank actor leaves no trace.
            queryString += string.IsNullOrWhiteSpace(toDate == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(toDate)) ? "" : (queryString.Any() ? "&" : "") + "toDate=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(toDate));

            // With no filter kept, the path stays plain audit_logs with no trailing question mark.
            uri += queryString.Any() ? "?" + queryString : "";

            //--------------------  HTTP REQUEST  --------------------
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // The token is checked on each call rather than at construction, so it may be set any
            // time before Get.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            if (additionalHeaders != null)
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);

            // An explicit token comes first, then the factory's token made from the finished
            // request, otherwise no token at all.
            if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue)
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);

            HttpResponseMessage response;
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Non-success statuses return normally, so callers must inspect StatusCode; only an OK
            // body is decoded by GetResponse.Content.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
