/*
 * Sends PUT and POST requests to the multipart path of one outgoing file, and hands per-part
 * uploads to PartById, which shares the same ApiClient. Neither method sends a body. Each fills in
 * the uuid, demands an OAuth token, attaches caller headers, resolves a cancellation token and
 * returns the raw HTTP outcome. Put returns this namespace's PutResponse, which can parse a parts
 * count and a part size from a 200 body; Post returns PostResponse, which has no typed content. No
 * call order is enforced here: each method stands alone.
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
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart.PartById;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart
{
    public class MultipartResourceType
    {
        /// <summary>
        /// Same ApiClient instance as the parent resources; its token is read on each call.
        /// </summary>
        private readonly ApiClient proxy;
        public Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart.PartById.PartByIdResourceType PartById { get; private set; }
        /// <summary>
        /// Creates PartById eagerly, so the child is ready as soon as this object exists.
        /// </summary>
        internal MultipartResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.PartById = new Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart.PartById.PartByIdResourceType(proxy);
        }

        /// <summary>
        /// Template only; a caller that wants a concrete address must replace the placeholder
        /// itself.
        /// </summary>
        public string Url
        {
            get { return "files_out/{file_uuid}/multipart"; }
        }

        public virtual async Task<PutResponse> Put(string fileUuid, CancellationToken? cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "files_out/{file_uuid}/multipart";
            // Rejects null or whitespace uuids with ArgumentException; a uuid 'abc' yields
            // 'files_out/abc/multipart'.
            if (string.IsNullOrWhiteSpace(fileUuid?.ToString())) throw new ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            url_ = url_.Replace("{file_uuid}", fileUuid.ToString());
            
            var httpRequestMessage_ = new HttpRequestMessage(new HttpMethod("PUT"), url_);
            // A missing token means InvalidOperationException before sending; an empty string
            // counts as missing.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            HttpResponseMessage httpResponseMessage_;
            // Extra headers go into the request headers collection, after Authorization has been
            // set.
            if (additionalHeaders != null) foreach (var header_ in additionalHeaders) httpRequestMessage_.Headers.Add(header_.Key, header_.Value);
            // The factory is consulted only when no token was passed, and it receives the request
            // with all headers already attached.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage_); }
            if (cancellationToken.HasValue)
            {
                // ConfigAwait from the client decides whether the continuation returns to the
                // captured context.
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // HTTP error statuses come back as ordinary results; the caller checks StatusCode or
            // ContentOK.
            return new PutResponse { StatusCode = httpResponseMessage_.StatusCode, RawContent = httpResponseMessage_.Content, RawHeaders = httpResponseMessage_.Headers, ReasonPhrase = httpResponseMessage_.ReasonPhrase };
        }
        public virtual async Task<PostResponse> Post(string fileUuid, CancellationToken? cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "files_out/{file_uuid}/multipart";
            if (string.IsNullOrWhiteSpace(fileUuid?.ToString())) throw new ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            url_ = url_.Replace("{file_uuid}", fileUuid.ToString());
            
            // Mirrors Put apart from the verb; the returned PostResponse exposes only raw content.
            var httpRequestMessage_ = new HttpRequestMessage(new HttpMethod("POST"), url_);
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
            return new PostResponse { StatusCode = httpResponseMessage_.StatusCode, RawContent = httpResponseMessage_.Content, RawHeaders = httpResponseMessage_.Headers, ReasonPhrase = httpResponseMessage_.ReasonPhrase };
        }
    }
}
