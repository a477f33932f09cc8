/*
 * Sends the GET request for Melvimex message statistics. Get builds a relative path with optional
 * group_by, start and end query parameters and adds the bearer token from the shared ApiClient
 * plus any caller headers. It then picks a cancellation token, sends through the client's
 * HttpClient, and wraps status, content, headers and reason phrase in a GetResponse. The token
 * must be set on the client before Get is called, or it throws before anything is sent. The
 * Revoked child is built in the constructor over the same client.
 */
namespace Melvimex.Communication.Api.Resources.Insights.MelvimexMessages
{
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Melvimex.Communication.Api.Models;

    public class MelvimexMessagesResourceType
    {
        /// <summary>
        /// The Path used to reach this resource type, if necessary you could also access via HttpClient directly (relative to <![CDATA[<host>/api/v2/<tenant>/]]>).
        /// </summary>
        public string Url { get { return "insights/melvimex_messages"; } }

        /// <summary>
        /// Shared client supplying the token, HttpClient, default cancel-token factory and await
        /// setting. It is only read here.
        /// </summary>
        private readonly ApiClient proxy;
        public Revoked.RevokedResourceType Revoked { get; private set; }

        internal MelvimexMessagesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Revoked gets the same client, so it sees the same token and defaults.
            Revoked = new Revoked.RevokedResourceType(proxy);
        }

        /// <summary>
        /// Retrieves all Melvimex message statistics of the tenant.<para></para>
        ///  Optionally, this endpoint supports filters to narrow down search results.<para></para>
        /// Also, accounts with 'tenant.administration' role will be able to receive insights of the whole domain (compound of their tenant and it's child (delegated) tenants).
        /// </summary>
        public virtual async Task<GetResponse> Get(
              EGroupBy? groupBy
            , string start
            , string end
            , CancellationToken? cancellationToken = default
            , HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead
            , Dictionary<string, string> additionalHeaders = null)
        {
            // Same value as Url, repeated as a literal. A relative path like this is resolved
            // against the HttpClient's base address.
            var relativePath = "insights/melvimex_messages";

            var queryString = string.Empty;
            // A parameter is appended only when it is non-null and its ApiClient.GetAsString form
            // is not blank. The value is URL-encoded, and "&" is prefixed only once the query
            // already has text. Example: groupBy null, start "a", end "b" gives "start=a&end=b".
            queryString += String.IsNullOrWhiteSpace(groupBy == null ? null : ApiClient.GetAsString(groupBy)) ? "" : (queryString.Any() ? "&" : "") + "group_by=" + HttpUtility.UrlEncode(ApiClient.GetAsString(groupBy));
            queryString += String.IsNullOrWhiteSpace(start == null ? null : ApiClient.GetAsString(start)) ? "" : (queryString.Any() ? "&" : "") + "start=" + HttpUtility.UrlEncode(ApiClient.GetAsString(start));
            queryString += String.IsNullOrWhiteSpace(end == null ? null : ApiClient.GetAsString(end)) ? "" : (queryString.Any() ? "&" : "") + "end=" + HttpUtility.UrlEncode(ApiClient.GetAsString(end));
            // "?" is added only if at least one parameter survived; with all three empty the path
            // stays "insights/melvimex_messages".
            relativePath += queryString.Any() ? "?" + queryString : "";

            var request = new HttpRequestMessage(new HttpMethod("GET"), relativePath);

            // A missing or empty token throws InvalidOperationException here, after the request
            // object is built but before any network call.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Caller headers are added after Authorization, in dictionary order. A null dictionary
            // is skipped.
            if (additionalHeaders != null)
                foreach (KeyValuePair<string, string> i in additionalHeaders)
                    request.Headers.Add(i.Key, i.Value);

            // A caller-supplied token wins. The factory is called only when none was given, and it
            // receives the fully built request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            // With no token from either source, the SendAsync overload without one is used.
            var httpResponse = cancellationToken == null
                ? await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);

            // The status is not checked here, so error codes come back as a normal result for the
            // caller to inspect.
            return new GetResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
    }
}
