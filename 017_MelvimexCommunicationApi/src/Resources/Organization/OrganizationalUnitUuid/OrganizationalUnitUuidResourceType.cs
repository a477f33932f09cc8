/*
 * Sends the read, update and delete requests for one organizational unit and exposes the child
 * resources beneath it. The three methods and every child share one ApiClient, which supplies the
 * HTTP client, the OAuth token, the default cancellation factory, the await setting and the
 * validation callback. Each method fills the unit identifier into the path, adds the bearer header
 * and any extra headers, picks a cancellation token and sends. It then wraps the reply in a typed
 * response object without reading its body. Deserialization happens later, when the caller reads
 * the response's Content.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    /// <summary>
    /// Update an organizational unit
    ///
    /// Delete an organizational unit
    ///
    /// Return detailed information about an organizational unit
    /// </summary>
    public class OrganizationalUnitUuidResourceType
    {
        /// <summary>
        /// Read at each call rather than copied. A token set on the client after this object is
        /// built is used by the next request.
        /// </summary>
        private readonly ApiClient proxy;

        public Accounts.AccountsResourceType Accounts { get; private set; }

        public AssignableAccounts.AssignableAccountsResourceType AssignableAccounts { get; private set; }

        public EmailFooters.EmailFootersResourceType EmailFooters { get; private set; }

        public FunctionalAccounts.FunctionalAccountsResourceType FunctionalAccounts { get; private set; }

        public PreNotification.PreNotificationResourceType PreNotification { get; private set; }

        /// <summary>
        /// Configure guest portal related organizational unit settings
        /// </summary>
        public GuestPortal.GuestPortalResourceType GuestPortal { get; private set; }

        public Units.UnitsResourceType Units { get; private set; }

        public Logo.LogoResourceType Logo { get; private set; }

        /// <summary>
        /// Internal, so instances come from inside the library. Each child is handed this same
        /// client instance.
        /// </summary>
        internal OrganizationalUnitUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Accounts = new Accounts.AccountsResourceType(proxy);
            this.AssignableAccounts = new AssignableAccounts.AssignableAccountsResourceType(proxy);
            this.EmailFooters = new EmailFooters.EmailFootersResourceType(proxy);
            this.FunctionalAccounts = new FunctionalAccounts.FunctionalAccountsResourceType(proxy);
            this.PreNotification = new PreNotification.PreNotificationResourceType(proxy);
            this.GuestPortal = new GuestPortal.GuestPortalResourceType(proxy);
            this.Units = new Units.UnitsResourceType(proxy);
            this.Logo = new Logo.LogoResourceType(proxy);
        }

        /// <summary>
        /// /organization/{organizational_unit_uuid}
        /// </summary>
        public string Url { get { return "organization/{organizational_unit_uuid}"; } }

        /// <summary>
        /// Return detailed information about an organizational unit
        ///
        /// Operation: getOrganizationalUnit
        /// Produces: application/json
        ///
        /// API Permission: read:organization_organizational_units
        /// </summary>
        public virtual async Task<GetResponse> Get(
            string organizationalUnitUuid,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // The path is relative; its placeholder is filled with the identifier below.
            var path = "organization/{organizational_unit_uuid}";
            // Rejects null, empty and whitespace-only identifiers before any request is built. The
            // ?. lets a null reach IsNullOrWhiteSpace instead of throwing NullReferenceException.
            // On a string, ToString returns the same text.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString())) throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            // The identifier is inserted exactly as given. For example, "5f2c" yields
            // organization/5f2c.
            path = path.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            // GET carries no body, so no validation or content step follows.
            var request = new HttpRequestMessage(new HttpMethod("GET"), path);

            // A null or empty token throws InvalidOperationException before anything is sent. This
            // happens after the identifier check, so a blank identifier is reported first.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Extra headers are added after Authorization. HttpRequestHeaders.Add throws on
            // malformed names and on names .NET treats as content headers, such as Content-Type.
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders) request.Headers.Add(h.Key, h.Value);
            }


            // A token passed by the caller always wins. The client's factory is asked only when
            // none was passed, and it receives the finished request. With neither, the send runs
            // with no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage response;
            // The nullable token must be unwrapped, hence two overloads. ConfigureAwait follows
            // the client's setting for resuming on the captured context.
            if (cancellationToken.HasValue)
            {
                response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // An HTTP error status is returned here, not thrown, so callers must check StatusCode.
            // The body stays unread in RawContent, and the HttpResponseMessage itself is not kept.
            var responseObj = new GetResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

        /// <summary>
        /// Update an organizational unit
        ///
        /// Operation: patchOrganizationalUnit
        /// Consumes: application/json
        /// Produces: application/json
        ///
        /// API Permission: write:organization_organizational_units
        /// </summary>
        public virtual async Task<PatchResponse> Patch(
            string organizationalUnitUuid,
            PatchRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Same identifier, token and header steps as Get, in the same order.
            var path = "organization/{organizational_unit_uuid}";
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString())) throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            path = path.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), path);

            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders) request.Headers.Add(h.Key, h.Value);
            }

            // Validation runs only when a handler is registered. A failing body is handed to the
            // handler and, unless the handler throws, the request is still sent. With a handler
            // set, a null contentBody throws NullReferenceException here.
            if (proxy.OnValidationError != null)
            {
                if (!contentBody.Validate()) proxy.OnValidationError(contentBody);
            }

            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names apply and
            // null fields marked Ignore are left out. With only Name set to "Sales", the body is
            // {"name":"Sales"}. The content is sent as application/json.
            request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PatchRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // The factory runs after the body is attached, so it sees the complete request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage response;
            if (cancellationToken.HasValue)
            {
                response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // PatchResponse parses a typed body only for 409 Conflict; any other reply offers just
            // the raw content.
            var responseObj = new PatchResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

        /// <summary>
        /// Delete an organizational unit
        ///
        /// Operation: deleteOrganizationalUnit
        /// Consumes: application/json
        /// Produces: application/json
        ///
        /// API Permission: write:organization_organizational_units
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(
            string organizationalUnitUuid,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // The DELETE request is built like Get: identifier check, placeholder filled, then
            // token and extra headers. No body is attached.
            var path = "organization/{organizational_unit_uuid}";
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString())) throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            path = path.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var request = new HttpRequestMessage(new HttpMethod("DELETE"), path);

            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders) request.Headers.Add(h.Key, h.Value);
            }


            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage response;
            if (cancellationToken.HasValue)
            {
                response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // DeleteResponse adds no typed content, so callers read StatusCode and RawContent.
            var responseObj = new DeleteResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
