/*
 * Sends a POST that changes an account's type through the to_regular path. The class takes its
 * token, default cancellation factory, await setting and sender from the ApiClient passed to its
 * internal constructor. Post checks the id, substitutes it into the URL, attaches the bearer token
 * and extra headers, and sends a request without a body. It returns the status, raw content,
 * headers and reason phrase in a PostResponse without reading the body.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Web;
using System.Runtime;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.ToRegular
{
    public class ToRegularResourceType
    {
        private readonly ApiClient proxy;

        internal ToRegularResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            // Post does not read this property; it repeats the template locally.
            get { return "accounts/{account_uuid}/to_regular"; }
        }

        /// <summary>
        /// Change the account type of the user
        /// </summary> 
        public virtual async Task<PostResponse> Post(string accountUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string url = "accounts/{account_uuid}/to_regular";
            // A blank or whitespace id fails here before the token is checked or anything is sent.
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            }

            // The id replaces the placeholder unescaped, so a value such as "a/b" would add a path
            // segment.
            url = url.Replace("{account_uuid}", accountUuid.ToString());

            var request = new HttpRequestMessage(new HttpMethod("POST"), url);
            // Post refuses to send without an access token and throws instead.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            HttpResponseMessage response;
            // Caller headers are added after Authorization, and each one goes through the
            // request-header validation of Headers.Add.
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders)
                {
                    request.Headers.Add(h.Key, h.Value);
                }
            }
            // An explicit token wins; otherwise the client's factory, if set, supplies one from
            // the built request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Error statuses come back here like success; no exception is raised for them.
            var result = new PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
            return result;

        }
    }
}
