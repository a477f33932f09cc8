/*
 * Reads and updates the FTP authentication setting at authentication/ftp through a shared
 * ApiClient. Both calls require the client's OAuth access token and fail before sending when it is
 * null or empty. Put also runs an optional validation hook and sends its body as JSON. After that
 * each follows the same path: caller headers, a cancellation token from the caller or the client's
 * default factory, the send, and a typed response that parses its body later.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Ftp
{
    public class FtpResourceType
    {
        /// <summary>
        /// Shared client holding the access token, HttpClient, ConfigureAwait setting and callbacks
        /// read on every call.
        /// </summary>
        private readonly ApiClient proxy;

        internal FtpResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Destination Url
        /// </summary>
        public string Url
        {
            get {
                return @"authentication/ftp";
            }
        }

        public virtual async Task<GetResponse> Get(
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/ftp";

            var req = new HttpRequestMessage(new HttpMethod("GET"), path);

            // The token is read at call time, not at construction. Because the method is async,
            // the exception lands in the returned task and appears when it is awaited.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
                // Set before the caller's headers, so an Authorization entry in additionalHeaders
                // cannot replace it; Headers.Add rejects a second value for this header.
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }

            // Runs after all headers are set, so the factory sees the request as it will be sent.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(req);
            }

            HttpResponseMessage response;
            if(cancellationToken.HasValue)
            {
                response = await proxy.
                    Client.SendAsync(req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.
                    Client.SendAsync(req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            return new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

        public virtual async Task<PutResponse> Put(
            PutRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/ftp";

            var req = new HttpRequestMessage(new HttpMethod("PUT"), path);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }

            // A failed check does not stop the request: the callback is told and the body is still
            // sent. With no callback, Validate is not run at all, because && short-circuits.
            if(proxy.OnValidationError != null && !contentBody.Validate())
            {
              proxy.OnValidationError(contentBody);
            }

            // Serialized with Json.NET through JsonMediaTypeFormatter, so the JsonProperty names
            // on PutRequestParameter, such as "enabled", are used.
            req.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(req);
            }

            HttpResponseMessage response;
            if(cancellationToken.HasValue)
            {
                response = await proxy.
                    Client.SendAsync(req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.
                    Client.SendAsync(req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The reply is wrapped unread; PutResponse parses it on first access to Content.
            return new PutResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

    }
}
