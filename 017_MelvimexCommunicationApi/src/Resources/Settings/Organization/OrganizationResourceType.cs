/*
 * Reads, replaces and deletes organization settings through the shared ApiClient, with one HTTP
 * call per method. Each call returns a wrapper that keeps the raw status, headers and body. Every
 * method builds its request in the same order: path and optional query, a bearer header from
 * proxy.OAuthAccessToken, caller headers, a JSON body for Put only, then a cancellation token,
 * then the send. No method checks the status code, and only the Get and Put wrappers can parse a
 * typed body.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Linq;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Resources.Settings.Organization;

namespace Melvimex.Communication.Api.Resources.Settings.Organization
{
    public class OrganizationResourceType
    {
        /// <summary>
        /// Shared client. Its token, sender, token factory, validation handler and await flag are
        /// read at call time, so changes to them apply to later calls.
        /// </summary>
        private readonly ApiClient proxy;

        internal OrganizationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// The same path that Get, Put and Delete write into their requests; they do not read this
        /// property.
        /// </summary>
        public string Url
        {
            get { return "settings/organization"; }
        }
 
        /// <summary>
        /// Get settings
        /// </summary>
        public virtual async Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var urlBuilder = new StringBuilder();
            urlBuilder.Append("settings/organization");

            var request_ = new HttpRequestMessage(new HttpMethod("GET"), urlBuilder.ToString());

            // A null or empty token throws InvalidOperationException before any request is sent;
            // tokens of only whitespace are not rejected here.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response_;

            // Caller headers go in after Authorization, so repeating Authorization throws rather
            // than overriding the bearer token.
            if (additionalHeaders != null)
                foreach (var enclosure in additionalHeaders)
                    request_.Headers.Add(enclosure.Key, enclosure.Value);

            // A token passed by the caller takes precedence; otherwise the factory, if set, builds
            // one from the fully assembled request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);

            // proxy.ConfigAwait decides, per client, whether the await resumes on the captured
            // context.
            if (cancellationToken != null)
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);

            var status_ = response_.StatusCode;

            // Non-success statuses come back here too, since nothing throws on 4xx or 5xx, and the
            // body stays unread until the wrapper's Content is accessed.
            return new GetResponse
            {
                StatusCode = status_,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }
 
        /// <summary>
        /// Update organization settings.
        /// </summary>
        public virtual async Task<PutResponse> Put(PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var urlBuilder = new StringBuilder();
            urlBuilder.Append("settings/organization");

            var request_ = new HttpRequestMessage(new HttpMethod("PUT"), urlBuilder.ToString());

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response_;

            if (additionalHeaders != null)
                foreach (var enclosure in additionalHeaders)
                    request_.Headers.Add(enclosure.Key, enclosure.Value);
            // Validation runs only when a handler is registered. A failing body just invokes the
            // handler, and the request is still sent unless the handler throws; with a handler
            // set, a null contentBody throws here.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names apply and
            // the body is an object holding a "settings" array.
            request_.Content = new ObjectContent(
            typeof(PutRequestParameter),
            contentBody,
            new JsonMediaTypeFormatter());

            // Runs after the content is attached, so the factory sees the request with its JSON
            // body.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);

            if (cancellationToken != null)
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);

            var status_ = response_.StatusCode;

            return new PutResponse
            {
                StatusCode = status_,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }
 
        /// <summary>
        /// Delete the organization setting by key name or delete all organization settings by not setting the 'setting' parameter.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string setting, System.Threading.CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var urlBuilder = new StringBuilder();
            urlBuilder.Append("settings/organization");
            // The query text is built on its own and appended only if it ends up non-empty.
            var urlQuery = string.Empty;
            // A setting that is null, or that ApiClient.GetAsString renders blank, adds nothing,
            // which the summary says deletes every organization setting. Otherwise the rendered
            // text is URL-encoded, so a value rendered as "mail signature" gives
            // "setting=mail+signature". urlQuery is still empty here, so no "&" is prepended.
            urlQuery += string.IsNullOrWhiteSpace(setting == null ? null : ApiClient.GetAsString(setting)) ? "" : (urlQuery.Any() ? "&" : "") + "setting=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(setting));
            // For that example the path becomes "settings/organization?setting=mail+signature";
            // with no query it stays the bare path.
            urlBuilder.Append(urlQuery.Any() ? "?" + urlQuery : "");

            var request_ = new HttpRequestMessage(new HttpMethod("DELETE"), urlBuilder.ToString());

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            HttpResponseMessage response_;

            if (additionalHeaders != null)
                foreach (var enclosure in additionalHeaders)
                    request_.Headers.Add(enclosure.Key, enclosure.Value);

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);

            if (cancellationToken != null)
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);

            var status_ = response_.StatusCode;

            // DeleteResponse exposes no typed body, so only the status, headers, reason and raw
            // content are returned.
            return new DeleteResponse
            {
                StatusCode = status_,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }
 
    }
}
