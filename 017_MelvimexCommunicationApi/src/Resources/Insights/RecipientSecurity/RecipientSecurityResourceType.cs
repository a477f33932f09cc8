/*
 * Sends the GET request for recipient-security statistics and exposes the nested domains resource.
 * Get builds a query from an optional group-by type and start and end values. It attaches the
 * ApiClient's bearer token and any caller headers, then sends with an explicit or factory-made
 * cancellation token. It returns the raw reply as GetResponse. The Domains child shares the same
 * ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.Insights.RecipientSecurity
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
	using Melvimex.Communication.Api.Resources.Insights.RecipientSecurity;
    using Melvimex.Communication.Api.Resources.Insights.RecipientSecurity.Domains;
    using Melvimex.Communication.Api.Models;

    public class RecipientSecurityResourceType
    {
        /// <summary>
        /// The Path used to reach this resource type, if necessary you could also access via HttpClient directly (relative to <![CDATA[<host>/api/v2/<tenant>/]]>).
        /// </summary>
        public string Url { get { return "insights/recipient_security"; } }

        /// <summary>
        /// Owned ApiClient; it is also handed to Domains, so both resources see the same token and
        /// settings.
        /// </summary>
        private readonly ApiClient proxy;
        /// <summary>
        /// Set once, in the constructor; the private setter keeps callers from replacing it.
        /// </summary>
        public Domains.DomainsResourceType Domains { get; private set; }

        internal RecipientSecurityResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Built eagerly with the same proxy, so changes to the token or cancellation factory
            // on the ApiClient apply to both resources.
            Domains = new Domains.DomainsResourceType(proxy);
        }

        /// <summary>
        /// Retrieves how many times a recipient answered the security questions correctly (among other things).
        /// </summary>
        public virtual async Task<GetResponse> Get(
              EGroupByType? groupByType
            , string start
            , string end
            , CancellationToken? cancellationToken = default
            , HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead
            , Dictionary<string, string> additionalHeaders = null)
        {
            // Must stay equal to Url.
            var relativePath = "insights/recipient_security";

            var queryString = string.Empty;
            // groupByType is a nullable enum: null skips it, otherwise its GetAsString text is
            // encoded as group_by_type. Because it is appended first, it never takes a '&'.
            queryString += String.IsNullOrWhiteSpace(groupByType == null ? null : ApiClient.GetAsString(groupByType)) ? "" : (queryString.Any() ? "&" : "") + "group_by_type=" + HttpUtility.UrlEncode(ApiClient.GetAsString(groupByType));
            queryString += String.IsNullOrWhiteSpace(start == null ? null : ApiClient.GetAsString(start)) ? "" : (queryString.Any() ? "&" : "") + "start=" + HttpUtility.UrlEncode(ApiClient.GetAsString(start));
            // For example, with groupByType null and both dates set, the path becomes
            // insights/recipient_security?start=<encoded start>&end=<encoded end>.
            queryString += String.IsNullOrWhiteSpace(end == null ? null : ApiClient.GetAsString(end)) ? "" : (queryString.Any() ? "&" : "") + "end=" + HttpUtility.UrlEncode(ApiClient.GetAsString(end));
            relativePath += queryString.Any() ? "?" + queryString : "";

            var request = new HttpRequestMessage(new HttpMethod("GET"), relativePath);

            // A missing token throws InvalidOperationException through the returned task, before
            // any request is built into a send.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Caller headers are added after Authorization; content-only header names make Add
            // throw.
            if (additionalHeaders != null)
                foreach (KeyValuePair<string, string> i in additionalHeaders)
                    request.Headers.Add(i.Key, i.Value);

            // The factory is only a fallback for callers that pass no token, and it sees the
            // finished request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            // The await honours the client's ConfigAwait flag for context capture.
            var httpResponse = cancellationToken == null
                ? await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);

            // Failure statuses come back as ordinary results, so callers must check StatusCode
            // before using ContentOK.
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
