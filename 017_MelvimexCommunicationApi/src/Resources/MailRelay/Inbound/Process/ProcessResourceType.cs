/*
 * Sends the process POST to mail_relay/inbound/process with a PostRequestParameter as its JSON
 * body. The steps run in a fixed order: bearer header from the shared ApiClient, caller headers,
 * optional validation through the client's OnValidationError hook, JSON content, then a
 * cancellation token. The reply is wrapped in a PostResponse, which parses its 200 body lazily.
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
using Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process
{
    public class ProcessResourceType
    {
        private readonly ApiClient proxy;
    
        internal ProcessResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
    
    
        public string Url
        {
            get
            {
                return ("mail_relay/inbound/process");
            }
        }
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // set default values
            string path = "mail_relay/inbound/process";
    
            // set method and uri
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            // set authentication headers
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // With no token, this throws InvalidOperationException before validation or
                // serialization run.
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            HttpResponseMessage response;
    
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    requestMessage.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }
    
            // Validation
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);
    
    
            // The request is sent whether or not Validate passed; the hook only observes a
            // failure, unless it throws. Validate checks Draft and Token, so a body missing either
            // one reaches the hook. contentBody must be non-null while a hook is set. The JSON
            // formatter writes the JsonProperty names, such as draft and token, and omits
            // inReplyToConversationId when it is null.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
    
            // execute the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory runs after the body is attached, so it sees the complete request.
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
    
            // The HTTP status is not checked. Callers should read StatusCode, or ContentOK, which
            // is null unless the reply was 200.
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
