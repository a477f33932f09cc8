/*
 * Lists and creates SMTP credentials for the organization and exposes the per-credential calls.
 * The constructor builds the CredentialByUuid child on the same ApiClient, so both share the
 * token, HttpClient and settings. Get and Post target the same relative path. Each requires the
 * OAuth token, adds caller headers, picks a cancellation token and sends. Post also serializes a
 * description body after an optional validation report. Results come back as GetResponse or
 * PostResponse, whose Content parses an OK body lazily, and error statuses are returned, not
 * thrown.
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

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials
{
    public  class SmtpCredentialsResourceType
    {
        
        private readonly ApiClient proxy;
        #region submodules
        
        /// <summary>
        /// Set only in the constructor within this class, because the setter is private.
        /// </summary>
        public Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid.CredentialByUuidResourceType CredentialByUuid { get; private set; }

        #endregion

        internal SmtpCredentialsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.CredentialByUuid = new Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid.CredentialByUuidResourceType(proxy);
        }
        
        /// <summary>
        /// Base path of this resource; Get and Post repeat the literal rather than reading this
        /// property.
        /// </summary>
        public string Url
        {
            get { return "organization/smtp_credentials"; }
        }

        
        public virtual async  Task<GetResponse> Get(CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
        
            var url_ = "organization/smtp_credentials";
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url_);

            // A null or empty token throws InvalidOperationException before any header is added or
            // any request is sent.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                ___httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } 
            else 
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            System.Net.Http.HttpResponseMessage ____response;
            // Caller headers are added after Authorization through Headers.Add, so each name must
            // be a valid request header; content headers such as Content-Type are rejected there.
            if (additionalHeaders != null) {foreach (var header in additionalHeaders) {___httpRequestMessage.Headers.Add(header.Key, header.Value);}}
            // The default factory runs only when no token was passed, and it receives the built
            // request.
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
                // With no token from either source, only the HttpClient's own timeout bounds the
                // send.
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // No status check is made: a 4xx or 5xx reply is returned in GetResponse, and Content
            // is null for anything but OK.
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
        
            var url_ = "organization/smtp_credentials";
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
            // Validate runs only if a handler is set, and an invalid body is still serialized and
            // sent after the handler returns.
            if (proxy.OnValidationError!=null && !contentBody.Validate())
            {
                proxy.OnValidationError( contentBody );
            }
            // JsonMediaTypeFormatter writes the body with its JsonProperty names, for example
            // {"description":"..."}.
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
        

    }

}
