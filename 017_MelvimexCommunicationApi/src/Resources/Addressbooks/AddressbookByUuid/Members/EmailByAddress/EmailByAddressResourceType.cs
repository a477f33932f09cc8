/*
 * Fetches one member of an address book by e-mail address with a bearer-token GET and wraps the
 * reply in a GetResponse parsed on demand. Both path values are checked and escaped in turn before
 * the token check. Caller headers and the cancellation choice are then applied as in the other
 * resource types of this client.
 */
namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Members.EmailByAddress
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

    public class EmailByAddressResourceType
    {
        private readonly ApiClient proxy;

        internal EmailByAddressResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "addressbooks/{addressbook_uuid}/members/{email_address}"; }
        }

        /// <summary>
        /// Both ids are required; the e-mail is checked here only for being blank, not against any
        /// format.
        /// </summary>
        public virtual async Task<GetResponse> Get(string addressbookUuid, string emailAddress, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = "addressbooks/{addressbook_uuid}/members/{email_address}";

            // The uuid is checked and substituted first, so when both values are blank the uuid
            // error is thrown.
            if (string.IsNullOrWhiteSpace(addressbookUuid == null ? null : addressbookUuid.ToString()))
            {
                throw new ArgumentException("Uri parameter addressbookUuid cannot be null or empty!");
            }
            path = path.Replace("{addressbook_uuid}", Uri.EscapeDataString(addressbookUuid.ToString()));

            // EscapeDataString encodes braces, so an escaped uuid cannot contain the text
            // {email_address}, and the next Replace touches only the template placeholder.
            if (string.IsNullOrWhiteSpace(emailAddress == null ? null : emailAddress.ToString()))
            {
                throw new ArgumentException("Uri parameter emailAddress cannot be null or empty!");
            }
            // Escaped as a single path segment, so characters such as "+", "/" or "#" reach the
            // server as they are.
            path = path.Replace("{email_address}", Uri.EscapeDataString(emailAddress.ToString()));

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
            // The caller's token comes first, then the client's factory; with neither, SendAsync
            // gets no token.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The status is not checked; any non-200 reply yields a GetResponse whose Content is
            // null.
            return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
