/*
 * Fetches communication audit logs for one account from audit_logs/communication/{account_uuid}.
 * Get first fills the account id into the path, then appends the optional category and toDate
 * filters. It then follows the shared request path: bearer token from ApiClient or an exception,
 * caller headers, an explicit or factory cancellation token, send, and wrap the reply in
 * GetResponse. Url keeps the unfilled template; only Get substitutes it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Communication.AccountByUuid
{
    public class AccountByUuidResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs/communication/{account_uuid}";


        internal AccountByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Get communication audit logs for a specific account
        /// </summary>
        public virtual async Task<global::Melvimex.Communication.Api.Resources.AuditLogs.Communication.AccountByUuid.GetResponse> Get(string accountUuid, string category, string toDate, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            //--------------------  RESOURCE URI  --------------------
            string uri = "audit_logs/communication/{account_uuid}";

            // A null, empty or whitespace id is rejected with ArgumentException before any other
            // work, so the placeholder never reaches the server.
            if (string.IsNullOrWhiteSpace(accountUuid == null ? null : accountUuid.ToString())) throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            // Example: id "abc" gives audit_logs/communication/abc.
            uri = uri.Replace("{account_uuid}", accountUuid.ToString());

            string queryString = string.Empty;
            // Each filter is added only when non-blank, joined by an ampersand after the first,
            // and URL-encoded.
            queryString += string.IsNullOrWhiteSpace(category == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(category)) ? "" : (queryString.Any() ? "&" : "") + "category=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(category));
            // Example: a blank category and toDate "a b" append ?toDate=a+b to the path. With both
            // blank, no question mark is added.
            queryString += string.IsNullOrWhiteSpace(toDate == null ? null : global::Melvimex.Communication.Api.ApiClient.GetAsString(toDate)) ? "" : (queryString.Any() ? "&" : "") + "toDate=" + System.Web.HttpUtility.UrlEncode(global::Melvimex.Communication.Api.ApiClient.GetAsString(toDate));

            uri += queryString.Any() ? "?" + queryString : "";

            //--------------------  HTTP REQUEST  --------------------
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // The id is checked before the token, so a missing id throws ArgumentException even
            // when no token is set.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            if (additionalHeaders != null)
                foreach (var header in additionalHeaders)
                    request.Headers.Add(header.Key, header.Value);

            // The caller's token comes first, otherwise the factory's token for this request,
            // otherwise none.
            if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue)
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);

            HttpResponseMessage response;
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Returned whatever the status; only an OK body is decoded later.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
