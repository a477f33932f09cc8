/*
 * Fetches, with a bearer token, the current caller's entry in a given address book and returns it
 * as a GetResponse whose body is parsed lazily. The single Get method validates and escapes the id
 * and requires ApiClient.OAuthAccessToken. It then merges caller headers and lets the client's
 * cancellation factory supply a token when none is passed.
 */
namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Me
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;

    using Melvimex.Communication.Api.Base;

    public class MeResourceType
    {
        /// <summary>
        /// Only the constructor assigns this field, so a resource instance stays bound to one
        /// ApiClient for its lifetime.
        /// </summary>
        private readonly ApiClient proxy;

        internal MeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "addressbooks/{addressbook_uuid}/me"; }
        }

        /// <summary>
        /// Non-success statuses do not throw; check StatusCode on the result before reading
        /// ContentOK.
        /// </summary>
        public virtual async Task<GetResponse> Get(string addressbookUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = "addressbooks/{addressbook_uuid}/me";

            // Example: " " throws ArgumentException; "a b" passes and becomes a%20b in the path.
            if (string.IsNullOrWhiteSpace(addressbookUuid == null ? null : addressbookUuid.ToString()))
            {
                throw new ArgumentException("Uri parameter addressbookUuid cannot be null or empty!");
            }
            // The id is escaped, so characters such as "/" or "?" cannot change the request
            // path.
            path = path.Replace("{addressbook_uuid}", Uri.EscapeDataString(addressbookUuid.ToString()));

            var request = new HttpRequestMessage(new HttpMethod("GET"), path);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response;

            // tweaks on request
            if (additionalHeaders != null)
                foreach (var h in additionalHeaders)
                    request.Headers.Add(h.Key, h.Value);
            // The factory receives the request after all headers are set, so it can base its token
            // on them.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The response body stays unread; parsing happens only when Content or ContentOK is
            // first read.
            return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
