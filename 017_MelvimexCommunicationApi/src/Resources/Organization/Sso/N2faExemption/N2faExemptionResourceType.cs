/*
 * Sends one authenticated POST to organization/sso/2fa_exemption with a JSON body holding an
 * authentication context exemption string. The method requires the client's OAuth token and adds
 * the caller's headers. It reports an invalid body to the client's handler when one is set,
 * serializes the body, takes the caller's or the default cancellation token and sends through the
 * shared HttpClient. The reply is wrapped in PostResponse with status, raw content, headers and
 * reason phrase, and failure statuses are returned rather than thrown.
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

namespace Melvimex.Communication.Api.Resources.Organization.Sso.N2faExemption
{
    public  class N2faExemptionResourceType
    {
        
        private readonly ApiClient proxy;

        internal N2faExemptionResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        public string Url
        {
            get { return "organization/sso/2fa_exemption"; }
        }

        
        public virtual async  Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
        
            var url_ = "organization/sso/2fa_exemption";
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url_);

            // A null or empty token throws here, before the body is validated or serialized.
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
            // Reporting is advisory: once the handler returns, the body is sent unchanged, and
            // without a handler Validate is never called.
            if (proxy.OnValidationError!=null && !contentBody.Validate())
            {
                proxy.OnValidationError( contentBody );
            }
            ___httpRequestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody,  new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory!=null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(___httpRequestMessage);
            }
            
            // A token from either source is passed to SendAsync; otherwise the overload without a
            // token is used.
            if (cancellationToken.HasValue)
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } 
            else 
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The HttpResponseMessage is not disposed; its content is kept in RawContent for the
            // caller to read.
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
