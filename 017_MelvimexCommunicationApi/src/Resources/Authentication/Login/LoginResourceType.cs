/*
 * Calls authentication/login through a shared ApiClient. Post sends the login fields as a
 * form-encoded body with no Authorization header, and Delete sends a bodyless request that needs
 * the client's OAuth access token. Each builds the request, adds caller headers and picks the
 * caller's cancellation token or one from the client's default factory. It then sends the request
 * and wraps the unread reply, so PostResponse parses a 200 or 400 body only when its Content is
 * read.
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

namespace Melvimex.Communication.Api.Resources.Authentication.Login
{
    public class LoginResourceType
    {
        /// <summary>
        /// Shared client supplying the HttpClient, access token, ConfigureAwait choice and default
        /// cancellation factory.
        /// </summary>
        private readonly ApiClient proxy;

        internal LoginResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Destination Url
        /// </summary>
        public string Url
        {
            get {
                return @"authentication/login";
            }
        }

        /// <summary>
        /// Sends no Authorization header; a 200 reply carries the access and refresh tokens in
        /// PostOKContent.
        /// </summary>
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/login";

            var req = new HttpRequestMessage(new HttpMethod("POST"), path);

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }

            // Fields whose string form is blank are left out of the form, so a request with
            // Username null sends no username key; contentBody must not be null.
            req.Content = contentBody.CreateFormUrlEncoded();

            // The factory runs after the body is attached, and only when the caller gave no token.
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

            return new PostResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

        /// <summary>
        /// Unlike Post, requires a non-empty OAuthAccessToken on the client.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/login";

            var req = new HttpRequestMessage(new HttpMethod("DELETE"), path);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
                // Added before the caller's headers, which therefore cannot override it.
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                // Thrown inside the async method, so it surfaces when the returned task is
                // awaited, and no request is sent.
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }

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

            // DeleteResponse has no members of its own, so the caller reads the raw status,
            // headers and content set here.
            return new DeleteResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

    }
}
