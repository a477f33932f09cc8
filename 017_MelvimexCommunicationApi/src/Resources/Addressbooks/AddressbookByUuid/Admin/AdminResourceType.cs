/*
 * Sends authenticated GET, PATCH and DELETE requests for one address book's admin endpoint, and
 * exposes the nested members resource built on the same ApiClient. Each call validates the id,
 * escapes it into the path template and requires a bearer token from the client. It then appends
 * caller headers, picks a cancellation token and wraps the HttpResponseMessage in a typed response
 * without checking the status. The only shared state is the ApiClient, so changing its token,
 * HttpClient or defaults affects this class and Members alike.
 */
namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Admin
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

    public class AdminResourceType
    {
        /// <summary>
        /// Shared client that supplies the HttpClient, access token, cancellation factory,
        /// validation callback and ConfigureAwait flag read on every call.
        /// </summary>
        private readonly ApiClient proxy;

        public Members.MembersResourceType Members { get; private set; }

        internal AdminResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            // Members receives the same ApiClient, so both resources send through one HttpClient
            // and one token.
            Members = new Members.MembersResourceType(proxy);
        }

        /// <summary>
        /// Returns the unfilled template; each method builds its path from its own literal, so
        /// editing this string alone changes no request.
        /// </summary>
        public string Url
        {
            get { return "addressbooks/{addressbook_uuid}/admin"; }
        }

        /// <summary>
        /// Returns a GetResponse for any HTTP status; failures surface only as exceptions from the
        /// argument checks, a missing token or SendAsync itself.
        /// </summary>
        public virtual async Task<GetResponse> Get(string addressbookUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = "addressbooks/{addressbook_uuid}/admin";

            // Null, empty and whitespace-only ids all throw ArgumentException before any request
            // is built; ToString on a string returns the same text.
            if (string.IsNullOrWhiteSpace(addressbookUuid == null ? null : addressbookUuid.ToString()))
            {
                throw new ArgumentException("Uri parameter addressbookUuid cannot be null or empty!");
            }
            // Escaped as a single path segment, so "/" or "?" in the id cannot alter the request path.
            path = path.Replace("{addressbook_uuid}", Uri.EscapeDataString(addressbookUuid.ToString()));

            // When sent, the relative path is resolved against proxy.Client.BaseAddress; without
            // one, HttpClient rejects the relative URI.
            var request = new HttpRequestMessage(new HttpMethod("GET"), path);
            // The token check comes after the id check, so a bad id is reported first; an empty
            // token throws instead of sending an anonymous request.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Caller headers are added to the request headers after Authorization; a content
            // header such as Content-Type would be rejected by HttpRequestHeaders.Add.
            HttpResponseMessage response;

            // tweaks on request
            if (additionalHeaders != null)
                foreach (var h in additionalHeaders)
                    request.Headers.Add(h.Key, h.Value);
            // An explicit token wins; otherwise the factory, if set, derives one from the fully
            // built request; with neither, SendAsync runs without cancellation.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The response body is neither read nor disposed here; RawContent keeps it so that
            // GetResponse.Content can deserialize it on first access.
            return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        /// <summary>
        /// Same flow as Get, plus a JSON body; the returned PatchResponse also ignores the status
        /// code.
        /// </summary>
        public virtual async Task<PatchResponse> Patch(string addressbookUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = "addressbooks/{addressbook_uuid}/admin";

            if (string.IsNullOrWhiteSpace(addressbookUuid == null ? null : addressbookUuid.ToString()))
            {
                throw new ArgumentException("Uri parameter addressbookUuid cannot be null or empty!");
            }
            path = path.Replace("{addressbook_uuid}", Uri.EscapeDataString(addressbookUuid.ToString()));

            var request = new HttpRequestMessage(new HttpMethod("PATCH"), path);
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
            // Validation runs only when OnValidationError is set, and a failing body is still sent
            // after the callback; with the callback set, a null contentBody throws
            // NullReferenceException here.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);
            // A new JsonMediaTypeFormatter serializes the body as PatchRequestParameter JSON; the
            // body is attached before the cancellation factory sees the request.
            request.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter());
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            if (cancellationToken != null)
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            return new PatchResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        /// <summary>
        /// Same flow as Get with the DELETE verb and no body; the result carries only status,
        /// headers, reason and raw content.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string addressbookUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = "addressbooks/{addressbook_uuid}/admin";

            if (string.IsNullOrWhiteSpace(addressbookUuid == null ? null : addressbookUuid.ToString()))
            {
                throw new ArgumentException("Uri parameter addressbookUuid cannot be null or empty!");
            }
            // Escaped insertion, so a reserved character in the id cannot send the DELETE to another
            // path.
            path = path.Replace("{addressbook_uuid}", Uri.EscapeDataString(addressbookUuid.ToString()));

            var request = new HttpRequestMessage(new HttpMethod("DELETE"), path);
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
            return new DeleteResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
