/*
 * Sends requests to the authentication/authorize endpoint through a shared ApiClient. Get carries
 * its inputs as URL query parameters plus an optional refresh-token header, while Post sends a
 * form-encoded body. Both follow the same order: build a request on a relative path, add headers,
 * and take the caller's cancellation token or else ask the client's default factory for one. They
 * then send through proxy.Client and copy status, content, headers and reason phrase into a typed
 * response. Neither method attaches an Authorization header, reads the body or throws on an error
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

namespace Melvimex.Communication.Api.Resources.Authentication.Authorize
{
    public class AuthorizeResourceType
    {
        /// <summary>
        /// Supplies the HttpClient, the ConfigureAwait choice and the default cancellation factory
        /// used by every call; only code in this assembly can pass it in, since the constructor is
        /// internal.
        /// </summary>
        private readonly ApiClient proxy;

        internal AuthorizeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Destination Url
        /// </summary>
        public string Url
        {
            get {
                return @"authentication/authorize";
            }
        }

        public virtual async Task<GetResponse> Get(
            EResponseType? responseType,
            System.String clientId,
            System.String redirectUri,
            System.String scope,
            System.String state,
            System.String xMelvimexRefreshToken,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/authorize";

            var queryArgs = string.Empty;
            // Each parameter is appended only when its string form is not null, empty or
            // whitespace, and gets a leading '&' only if something precedes it. For example,
            // responseType null, clientId "abc" and redirectUri "a b" give
            // "client_id=abc&redirect_uri=a+b", since HttpUtility.UrlEncode turns a space into
            // '+'.
            queryArgs += string.IsNullOrWhiteSpace(!responseType.HasValue? null : ApiClient.GetAsString(responseType))? ("") : (queryArgs.Any()? "&" : "") + "response_type=" + HttpUtility.UrlEncode(ApiClient.GetAsString(responseType));
            queryArgs += string.IsNullOrWhiteSpace(clientId == null ? null : ApiClient.GetAsString(clientId))? ("") : (queryArgs.Any()? "&" : "") + "client_id=" + HttpUtility.UrlEncode(ApiClient.GetAsString(clientId));
            queryArgs += string.IsNullOrWhiteSpace(redirectUri == null ? null : ApiClient.GetAsString(redirectUri))? ("") : (queryArgs.Any()? "&" : "") + "redirect_uri=" + HttpUtility.UrlEncode(ApiClient.GetAsString(redirectUri));
            queryArgs += string.IsNullOrWhiteSpace(scope == null ? null : ApiClient.GetAsString(scope))? ("") : (queryArgs.Any()? "&" : "") + "scope=" + HttpUtility.UrlEncode(ApiClient.GetAsString(scope));
            queryArgs += string.IsNullOrWhiteSpace(state == null ? null : ApiClient.GetAsString(state))? ("") : (queryArgs.Any()? "&" : "") + "state=" + HttpUtility.UrlEncode(ApiClient.GetAsString(state));
            // The '?' is added only when at least one parameter survived, so an all-blank call
            // requests the bare path.
            path += queryArgs.Any()? "?" + queryArgs : "";
            // The path is relative, so it is resolved against the HttpClient's BaseAddress when
            // sent.
            var req = new HttpRequestMessage(new HttpMethod("GET"), path);

            // Only null skips the header; an empty string is still added.
            if(xMelvimexRefreshToken != null)
            {
                req.Headers.Add("X-Melvimex-Refresh-Token", xMelvimexRefreshToken);
            }

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    // Caller headers go in after the built-in ones; HttpRequestHeaders.Add rejects
                    // content headers such as Content-Type.
                    req.Headers.Add(header.Key, header.Value);
                }
            }

            // An explicit token always wins; the factory runs only when none was given, and it
            // receives the finished request, headers included.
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

            // The body is left unread in RawContent for the response type to parse; an error
            // status comes back here as a normal result.
            return new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/authorize";

            var req = new HttpRequestMessage(new HttpMethod("POST"), path);

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    req.Headers.Add(header.Key, header.Value);
                }
            }

            // contentBody must not be null; it is turned into form content before the factory
            // call, so the factory sees the body too.
            req.Content = contentBody.CreateFormUrlEncoded();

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

    }
}
