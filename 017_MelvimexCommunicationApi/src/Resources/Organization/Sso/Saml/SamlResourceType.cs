/*
 * Reads, sets and deletes the organization's SAML setting through GET, POST and DELETE on one
 * relative path, organization/sso/saml. Every method builds the request, requires the client's
 * OAuth token and adds it as a Bearer header, and copies the caller's headers. It then chooses the
 * caller's or the default cancellation token, sends through the shared HttpClient and wraps
 * status, raw content, headers and reason phrase in a typed response. Only Post carries a body,
 * serialized as JSON after an optional validation report. HTTP error statuses are returned in the
 * response objects rather than thrown.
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

namespace Melvimex.Communication.Api.Resources.Organization.Sso.Saml
{
    public  class SamlResourceType
    {
        
        /// <summary>
        /// Shared ApiClient holding the HttpClient, token, handlers and await setting; it is
        /// assigned once and used by all three methods.
        /// </summary>
        private readonly ApiClient proxy;

        internal SamlResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        /// <summary>
        /// The same path each method builds its request from; the methods repeat the literal
        /// instead of reading this.
        /// </summary>
        public string Url
        {
            get { return "organization/sso/saml"; }
        }

        
        public virtual async  Task<GetResponse> Get(CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
        
            var url_ = "organization/sso/saml";
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url_);

            // The token is checked on each call, so one set on the client after construction is
            // picked up; null or empty throws InvalidOperationException.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                ___httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } 
            else 
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            System.Net.Http.HttpResponseMessage ____response;
            // Caller headers are added after Authorization, one Add per dictionary entry; a null
            // dictionary adds none.
            if (additionalHeaders != null) {foreach (var header in additionalHeaders) {___httpRequestMessage.Headers.Add(header.Key, header.Value);}}
            // The factory, if any, is used only when the caller gave no token, and it sees the
            // finished request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory!=null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(___httpRequestMessage);
            }
            
            // ConfigureAwait uses the client's ConfigAwait, so the client as a whole decides
            // whether the rest of this method resumes on the captured context.
            if (cancellationToken.HasValue)
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } 
            else 
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The content is handed over unread in RawContent.
            return new GetResponse
            {
                StatusCode = ____response.StatusCode,
                RawContent = ____response.Content,
                RawHeaders = ____response.Headers,
                ReasonPhrase = ____response.ReasonPhrase
            };
        }

        
        public virtual async  Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
        
            var url_ = "organization/sso/saml";
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url_);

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
            // Validate is evaluated only when OnValidationError is set; a failing body is reported
            // and then still sent.
            if (proxy.OnValidationError!=null && !contentBody.Validate())
            {
                proxy.OnValidationError( contentBody );
            }
            // ObjectContent serializes contentBody as JSON through JsonMediaTypeFormatter, using
            // the declared PostRequestParameter type.
            ___httpRequestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody,  new System.Net.Http.Formatting.JsonMediaTypeFormatter());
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

        
        /// <summary>
        /// Delete has no body and no validation step; otherwise it matches Get.
        /// </summary>
        public virtual async  Task<DeleteResponse> Delete(CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
        
            var url_ = "organization/sso/saml";
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url_);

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
            // Without a caller token the default factory may supply one; if neither exists, only
            // the HttpClient's timeout bounds the send.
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

            // A failed delete shows only in StatusCode and ReasonPhrase; nothing here throws for
            // it.
            return new DeleteResponse
            {
                StatusCode = ____response.StatusCode,
                RawContent = ____response.Content,
                RawHeaders = ____response.Headers,
                ReasonPhrase = ____response.ReasonPhrase
            };
        }
        

    }

}
