/*
 * Sends a POST with no body to mail_relay/inbound/prepare. It attaches the bearer token from the
 * shared ApiClient, adds the caller's headers, picks a cancellation token, sends the request and
 * wraps the reply in a PostResponse. That response parses its typed content lazily. Nothing is
 * validated or serialized here, because the request carries no content.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Exceptions;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare
{
    public class PrepareResourceType
    {
        private readonly ApiClient proxy;
    
        internal PrepareResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
    
    
        public string Url
        {
            get
            {
                return ("mail_relay/inbound/prepare");
            }
        }
        public virtual async Task<PostResponse> Post(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // set default values
            string path = "mail_relay/inbound/prepare";
    
            // set method and uri
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            // set authentication headers
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                // The token is read from the proxy on every call, so setting OAuthAccessToken
                // later affects later calls without rebuilding this object.
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // A null or empty token fails here, before any request is sent.
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            HttpResponseMessage response;
    
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    // Caller headers are added after Authorization. Add appends values rather than
                    // replacing ones already set.
                    requestMessage.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }
    
            // execute the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // A token passed by the caller always takes priority. The factory is consulted
                // only when none was passed, and it receives the request with all its headers
                // already set.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // The reply's status, content, headers and reason are copied without checking the
            // status. A 401 or 500 therefore comes back as an ordinary PostResponse rather than an
            // exception.
            return new PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
