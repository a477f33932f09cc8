/*
 * Uploads one numbered part of an outgoing file as a raw byte stream with PUT, addressed by file
 * uuid and part id. PutRequestParameter carries the stream and an optional length, and Put wraps
 * them in the request body. The local PutResponse returns only status, headers and raw content.
 * The request goes through the same token, header and cancellation steps as the other resources.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.IO;
using Melvimex.Communication.Api.Base;
using System.Net;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart.PartById
{
    /// <summary>
    /// Body for a part upload; StreamContent reads the stream when the request is sent, not when
    /// this object is built.
    /// </summary>
    public class PutRequestParameter
    {
        public Stream DataStream { get; set; }
        /// <summary>
        /// Copied into the Content-Length header of the request body.
        /// </summary>
        public long? ContentLength { get; set; }
        public PutRequestParameter()
        {
        }
    }
    /// <summary>
    /// Separate from the Multipart PutResponse: this one adds no typed content, so a part upload
    /// yields only raw results.
    /// </summary>
    public class PutResponse : Response
    {
        public PutResponse()
        {
        }
    }

    public class PartByIdResourceType
    {
        private readonly ApiClient proxy;
        internal PartByIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "files_out/{file_uuid}/multipart/{part_id}"; }
        }

        public virtual async Task<PutResponse> Put(string fileUuid, long partId, PutRequestParameter contentBody, CancellationToken? cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "files_out/{file_uuid}/multipart/{part_id}";
            if (string.IsNullOrWhiteSpace(fileUuid?.ToString())) throw new ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            url_ = url_.Replace("{file_uuid}", fileUuid.ToString());
            if (string.IsNullOrWhiteSpace(partId.ToString())) throw new ArgumentException("Uri parameter partId cannot be null or empty!");
            // Example: uuid 'abc' and partId 3 give 'files_out/abc/multipart/3'.
            url_ = url_.Replace("{part_id}", partId.ToString());
            
            var httpRequestMessage_ = new HttpRequestMessage(new HttpMethod("PUT"), url_);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            HttpResponseMessage httpResponseMessage_;
            if (additionalHeaders != null) foreach (var header_ in additionalHeaders) httpRequestMessage_.Headers.Add(header_.Key, header_.Value);
            // A null contentBody throws NullReferenceException here, after the auth and header
            // steps have run.
            httpRequestMessage_.Content = new StreamContent(contentBody.DataStream);
            httpRequestMessage_.Content.Headers.ContentLength = contentBody.ContentLength;
            // Sent as application/octet-stream, whatever the stream holds.
            httpRequestMessage_.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            // The factory runs after the body is attached, so it sees the full request including
            // the stream content.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage_); }
            if (cancellationToken.HasValue)
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new PutResponse { StatusCode = httpResponseMessage_.StatusCode, RawContent = httpResponseMessage_.Content, RawHeaders = httpResponseMessage_.Headers, ReasonPhrase = httpResponseMessage_.ReasonPhrase };
        }
    }
}
