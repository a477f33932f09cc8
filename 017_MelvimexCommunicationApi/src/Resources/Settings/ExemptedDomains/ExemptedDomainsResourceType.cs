/*
 * Sends an OAuth-authorized GET for the exempted email domains through the shared ApiClient and
 * wraps the raw reply in a GetResponse. The bearer header goes on first, then any caller headers,
 * then a cancellation token taken from the argument or from the client's factory. The body is left
 * unread so that GetResponse can parse it.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Linq;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Resources.Settings.ExemptedDomains;

namespace Melvimex.Communication.Api.Resources.Settings.ExemptedDomains
{
    public class ExemptedDomainsResourceType
    {
        /// <summary>
        /// Shared client whose access token, sender, token factory and await flag are read on each
        /// call.
        /// </summary>
        private readonly ApiClient proxy;

        internal ExemptedDomainsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "settings/exempted_domains"; }
        }
 
        /// <summary>
        /// Get a list containing all email domains which are allowed to communicate via email
        /// </summary>
        public virtual async Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var urlBuilder = new StringBuilder();
            urlBuilder.Append("settings/exempted_domains");

            var request_ = new HttpRequestMessage(new HttpMethod("GET"), urlBuilder.ToString());

            // A null or empty token throws before anything is sent, but a token of only whitespace
            // passes this check.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response_;

            // These are added after Authorization, so a second Authorization entry throws instead
            // of replacing the bearer token.
            if (additionalHeaders != null)
                foreach (var enclosure in additionalHeaders)
                    request_.Headers.Add(enclosure.Key, enclosure.Value);

            // A token passed in by the caller wins; the factory is asked only when none was
            // passed, and it receives the finished request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);

            if (cancellationToken != null)
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);

            var status_ = response_.StatusCode;

            // Every status, success or not, is returned here rather than thrown.
            return new GetResponse
            {
                StatusCode = status_,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }
 
    }
}
