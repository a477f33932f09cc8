/*
 * Represents the contact autocomplete endpoint and sends its GET. Get turns the optional term and
 * limit into a query string, appending each only when it has a non-blank value. It then attaches
 * the bearer token and caller headers, resolves a cancellation token and returns the unread reply
 * as GetResponse, which decodes the body lazily.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Contacts.Autocomplete
{
    public class AutocompleteResourceType
    {
        readonly ApiClient proxy;
        
        
        internal AutocompleteResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        public string Url
        {
            get
            {
                return "contacts/autocomplete";
            }
        }
        
        /// <summary>
        /// Get a summary of the name and email address of every contact for a tenant
        /// </summary>
        /// <param name="term"></param>
        /// <param name="limit"></param>
        /// <returns>Success</returns>
        public virtual async Task<GetResponse> Get(System.String term, System.Int64? limit, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var _url = "contacts/autocomplete";
            var query = string.Empty;
            // A null or whitespace term is left out; otherwise it is URL-encoded, with '&' put in
            // front only if the query already has text.
            query += (string.IsNullOrWhiteSpace((term == null) ? null : ApiClient.GetAsString(term))) ? "" : ((query.Any()) ? "&" : "") + "term=" + HttpUtility.UrlEncode(ApiClient.GetAsString(term));
            // A null limit is left out. For example, if GetAsString yields 'an b' and '5', the
            // query becomes 'term=an+b&limit=5', since UrlEncode writes a space as '+'.
            query += (string.IsNullOrWhiteSpace((!limit.HasValue) ? null : ApiClient.GetAsString(limit))) ? "" : ((query.Any()) ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
            // '?' is added only for a non-empty query, so with neither argument the URL stays
            // 'contacts/autocomplete'.
            _url += (query.Any()) ? "?" + query : "";
            
            // Prepare request
            var _req = new HttpRequestMessage(new HttpMethod("GET"), _url);
            
            
            // Add OAuth header, if we do OAuth.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // The query is built before this check, but nothing is sent when the token is null
                // or empty.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage _res;

            // Add additional headers
            if (additionalHeaders != null)
            {
                foreach (var _x in additionalHeaders)
                {
                    _req.Headers.Add(_x.Key, _x.Value);
                }
            }

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // Consulted only when the caller gave no token; it receives the finished request,
                // query string included.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Error statuses return normally inside GetResponse rather than throwing.
            if (cancellationToken != null)
                _res = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                _res = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // OK that's it, raw response coming out.
            return new GetResponse() { StatusCode = _res.StatusCode, RawContent = _res.Content, RawHeaders = _res.Headers, ReasonPhrase = _res.ReasonPhrase };
        }
    }
}
