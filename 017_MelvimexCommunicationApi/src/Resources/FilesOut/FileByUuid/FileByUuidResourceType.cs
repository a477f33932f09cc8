/*
 * Sends GET and DELETE requests for one outgoing file, addressed by its uuid, and exposes the
 * Content and Multipart sub-resources, which are built on the same ApiClient. Each call fills the
 * uuid into a relative path and requires proxy.OAuthAccessToken to be set. It then adds a bearer
 * header and any caller headers, picks a cancellation token, and sends the request through
 * proxy.Client. Status, headers, reason phrase and raw content are wrapped in a typed response.
 * Nothing is parsed here: GetResponse reads the JSON body lazily, and DeleteResponse leaves it
 * raw.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Base;
using System.Net;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid
{
    public class FileByUuidResourceType
    {
        /// <summary>
        /// Shared client holding the HTTP client, access token, await setting and default
        /// cancellation factory; it is read on every call, so a token change takes effect on the
        /// next request.
        /// </summary>
        private readonly ApiClient proxy;
        public Content.ContentResourceType Content { get; private set; }
        public Multipart.MultipartResourceType Multipart { get; private set; }
        /// <summary>
        /// Builds the child resources with the same proxy, so all of them see one token and one
        /// HTTP client.
        /// </summary>
        internal FileByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Content = new Content.ContentResourceType(proxy);
            this.Multipart = new Multipart.MultipartResourceType(proxy);
        }

        /// <summary>
        /// Returns the template with its literal placeholder still in it; the methods below do
        /// their own substitution.
        /// </summary>
        public string Url
        {
            get { return "files_out/{file_uuid}"; }
        }

        public virtual async Task<GetResponse> Get(string fileUuid, CancellationToken? cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "files_out/{file_uuid}";
            // A null, empty or all-whitespace uuid throws ArgumentException before any request is
            // built; otherwise the uuid is substituted as given, so 'abc' gives 'files_out/abc'.
            if (string.IsNullOrWhiteSpace(fileUuid?.ToString())) throw new ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            url_ = url_.Replace("{file_uuid}", fileUuid.ToString());
            
            var httpRequestMessage_ = new HttpRequestMessage(new HttpMethod("GET"), url_);
            // The token check comes before sending, so a missing or empty token throws
            // InvalidOperationException without any network traffic.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            HttpResponseMessage httpResponseMessage_;
            // Caller headers are added after Authorization; content headers such as Content-Type
            // cannot be added to request headers and would throw here.
            if (additionalHeaders != null) foreach (var header_ in additionalHeaders) httpRequestMessage_.Headers.Add(header_.Key, header_.Value);
            // An explicit token always wins; the client's factory is used only when none is
            // passed, and it receives the request with all headers already on it.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage_); }
            if (cancellationToken.HasValue)
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Non-success codes do not throw; callers must inspect StatusCode, and the body stays
            // unread until GetResponse.Content is accessed.
            return new GetResponse { StatusCode = httpResponseMessage_.StatusCode, RawContent = httpResponseMessage_.Content, RawHeaders = httpResponseMessage_.Headers, ReasonPhrase = httpResponseMessage_.ReasonPhrase };
        }
        public virtual async Task<DeleteResponse> Delete(string fileUuid, CancellationToken? cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "files_out/{file_uuid}";
            if (string.IsNullOrWhiteSpace(fileUuid?.ToString())) throw new ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            url_ = url_.Replace("{file_uuid}", fileUuid.ToString());
            
            // Same flow as Get with the DELETE verb; no body is sent, and the result carries no
            // typed content.
            var httpRequestMessage_ = new HttpRequestMessage(new HttpMethod("DELETE"), url_);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            HttpResponseMessage httpResponseMessage_;
            if (additionalHeaders != null) foreach (var header_ in additionalHeaders) httpRequestMessage_.Headers.Add(header_.Key, header_.Value);
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage_); }
            if (cancellationToken.HasValue)
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new DeleteResponse { StatusCode = httpResponseMessage_.StatusCode, RawContent = httpResponseMessage_.Content, RawHeaders = httpResponseMessage_.Headers, ReasonPhrase = httpResponseMessage_.ReasonPhrase };
        }
    }
}
