/*
 * Uploads and removes an organizational unit's logo over HTTP. Both methods put the unit
 * identifier into the path, require the client's OAuth token and copy any extra headers. They then
 * pick an explicit or factory-made cancellation token, send through the shared HTTP client and
 * wrap the status, headers and raw content in a response object without checking the status. Post
 * streams the caller's data as an octet-stream body, and Delete sends no body. Neither method
 * reads the Url property.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

// ReSharper disable All

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Logo
{
    /// <summary>
    /// Carries the raw logo bytes for Post; unlike the JSON request types it has no Validate
    /// method, so the validation handler plays no part in this upload.
    /// </summary>
    public class PostRequestParameter
    {
        public System.IO.Stream DataStream { get; set; }
        /// <summary>
        /// Copied into the Content-Length header; null leaves the length unset.
        /// </summary>
        public long? ContentLength { get; set; }
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Logo
{
    public class PostResponse : Response
    {
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Logo
{
    public class LogoResourceType
    {
        private readonly ApiClient proxy;

        internal LogoResourceType (ApiClient proxy) {
            this.proxy = proxy;
        }

        /// <summary>
        /// Gets the uri of this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                return "organization/{organizational_unit_uuid}/logo";
            }
        }



        /// <summary>
        /// Upload the logo for an organizational unit
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<PostResponse> Post(string organizationalUnitUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/logo";
            // Null, empty or whitespace-only identifiers are rejected before any request is built;
            // for example, " " throws ArgumentException.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            // The identifier is inserted unchanged, so "ou-42" yields the relative path
            // organization/ou-42/logo.
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("POST"), _url);
            // A missing token throws here, before any header is added or anything is sent.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Add custom headers
            if (additionalHeaders != null)
            {
                // These go to the request headers, so HttpRequestHeaders rejects content header
                // names such as Content-Type with an exception.
                foreach (var item in additionalHeaders)
                {
                    _req.Headers.Add(item.Key, item.Value);
                }
            }
            // serialize request body parameter
            _req.Content = new StreamContent(contentBody.DataStream);
            // StreamContent reads from the stream's current position, so the caller must rewind
            // the stream first; a null contentBody already fails on the line above with a
            // NullReferenceException.
            _req.Content.Headers.ContentLength = contentBody.ContentLength;
            _req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // Register cancellation token factory
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory is asked only when the caller passed no token, and it receives the
                // finished request with its method, path, headers and body already set.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // Non-success statuses do not throw, so callers must inspect StatusCode. The raw
            // content is handed over unread, so with ResponseHeadersRead the body stream is still
            // open.
            return new PostResponse
            {
                StatusCode = _res.StatusCode,
                RawContent = _res.Content,
                RawHeaders = _res.Headers,
                ReasonPhrase = _res.ReasonPhrase,
            };
        }


        /// <summary>
        /// Remove the organizational unit logo
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<DeleteResponse> Delete(string organizationalUnitUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/logo";
            // Same guard and path building as Post; the DELETE carries no content, so there is no
            // body or Content-Type to set.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("DELETE"), _url);
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Add custom headers
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    _req.Headers.Add(item.Key, item.Value);
                }
            }
            // Register cancellation token factory
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // Placed after the headers, as in Post, so the factory sees the request as it will
                // be sent.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // DeleteResponse declares no members of its own, so it exposes only what Response
            // provides.
            return new DeleteResponse
            {
                StatusCode = _res.StatusCode,
                RawContent = _res.Content,
                RawHeaders = _res.Headers,
                ReasonPhrase = _res.ReasonPhrase,
            };
        }


    }
    public class DeleteResponse : Response
    {
    }

}
