/*
 * Lists the members of one address book through an authenticated GET and exposes the per-e-mail
 * member resource, which shares this ApiClient. Get rejects blank ids and the dot segments . and
 * .., escapes the id into the path and demands an access token. It then adds caller headers,
 * chooses a cancellation token and returns the unchecked reply wrapped in a GetResponse.
 */
namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Members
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

    public class MembersResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Built once in the constructor and never replaced, since its setter is private.
        /// </summary>
        public EmailByAddress.EmailByAddressResourceType EmailByAddress { get; private set; }

        internal MembersResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            EmailByAddress = new EmailByAddress.EmailByAddressResourceType(proxy);
        }

        /// <summary>
        /// Template only; Get keeps its own copy of the path.
        /// </summary>
        public string Url
        {
            get { return "addressbooks/{addressbook_uuid}/members"; }
        }

        public virtual async Task<GetResponse> Get(string addressbookUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = "addressbooks/{addressbook_uuid}/members";

            if (string.IsNullOrWhiteSpace(addressbookUuid == null ? null : addressbookUuid.ToString()))
            {
                throw new ArgumentException("Uri parameter addressbookUuid cannot be null or empty!");
            }
            // The uuid is escaped as a single path segment, so reserved URL characters cannot change the
            // target.
            if (addressbookUuid == "." || addressbookUuid == "..")
            {
                // Example: .. would yield addressbooks/../members, which URI resolution collapses
                // to members, because EscapeDataString leaves dots as they are; only the exact
                // strings . and .. are refused, so ... passes.
                throw new ArgumentException("Uri parameter addressbookUuid cannot be a dot segment!");
            }
            path = path.Replace("{addressbook_uuid}", Uri.EscapeDataString(addressbookUuid.ToString()));

            var request = new HttpRequestMessage(new HttpMethod("GET"), path);
            // This check runs after both id checks, so id errors take priority over a missing
            // token.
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
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The body stays unread here; GetResponse.Content parses it on first access.
            return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
