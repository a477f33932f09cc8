/*
 * Sends the organization remove call as an authenticated POST through the shared ApiClient. Post
 * builds a request for the relative path, attaches a Bearer token from the client and copies the
 * caller's headers. It reports an invalid body if a handler is set, serializes the body as JSON,
 * picks a cancellation token and sends through the client's HttpClient. The reply is wrapped in a
 * PostResponse with status, raw content, headers and reason phrase, and a non-success status is
 * returned rather than thrown.
 */
#pragma warning disable

using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Remove
{
    public  class RemoveResourceType
    {
        
        private readonly ApiClient proxy;

        internal RemoveResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        public string Url
        {
            get { return "organization/remove"; }
        }

        
        public virtual async  Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
        
            var url_ = "organization/remove";
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url_);

            // A null or empty token throws before anything is sent, so OAuthAccessToken must be
            // set on the client first.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                ___httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } 
            else 
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            System.Net.Http.HttpResponseMessage ____response;
            if (additionalHeaders != null) {foreach (var header in additionalHeaders) {___httpRequestMessage.Headers.Add(header.Key, header.Value);}}
            // Validate runs only when a handler is set; the handler learns of an invalid body, but
            // the request is still sent.
            if (proxy.OnValidationError!=null && !contentBody.Validate())
            {
                proxy.OnValidationError( contentBody );
            }
            ___httpRequestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody,  new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // The default factory is used only when the caller passed no token, and it receives
            // the fully built request, body included.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory!=null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(___httpRequestMessage);
            }
            
            if (cancellationToken.HasValue)
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } 
            else 
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            return new PostResponse
            {
                StatusCode = ____response.StatusCode,
                RawContent = ____response.Content,
                RawHeaders = ____response.Headers,
                ReasonPhrase = ____response.ReasonPhrase
            };
        }
        

    }

}
