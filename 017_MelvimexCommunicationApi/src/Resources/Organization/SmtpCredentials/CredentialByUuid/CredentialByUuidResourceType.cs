/*
 * Sends delete and patch calls for one SMTP credential, which is addressed by its identifier in
 * the path. Both methods check the identifier, put it into the path template, require the client's
 * OAuth token, add caller headers, choose a cancellation token and send through the shared
 * client's HttpClient. Patch also serializes a body holding the active flag. When a validation
 * handler is set, Patch reports an invalid body and then sends it anyway. Each result wraps
 * status, raw content, headers and reason phrase, and HTTP error statuses are returned rather than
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

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid
{
    public  class CredentialByUuidResourceType
    {
        
        private readonly ApiClient proxy;

        internal CredentialByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        /// <summary>
        /// Returns the template with its placeholder still unfilled; the methods fill their own
        /// copy of the path instead of reading this.
        /// </summary>
        public string Url
        {
            get { return "organization/smtp_credentials/{credential_uuid}"; }
        }

        
        public virtual async  Task<DeleteResponse> Delete(string credentialUuid, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            
            var url_ = "organization/smtp_credentials/{credential_uuid}";
            // A null, empty or whitespace-only identifier throws ArgumentException before the
            // token is checked, so this error is raised when both are missing.
            if(string.IsNullOrWhiteSpace(credentialUuid == null ? null : credentialUuid.ToString())) {
              throw new System.ArgumentException("Uri parameter credentialUuid cannot be null or empty!");
            }
            // The identifier is inserted as given: "abc" yields
            // "organization/smtp_credentials/abc", a relative path resolved against the client's
            // base address.
            url_ = url_.Replace("{credential_uuid}", credentialUuid.ToString());
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url_);

            // Without a token the call throws InvalidOperationException and no request is sent.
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
            // The client's default factory supplies a token only when the caller gave none, and it
            // sees the complete request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory!=null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(___httpRequestMessage);
            }
            
            // ConfigureAwait follows the client's setting, which decides whether the continuation
            // returns to the captured context.
            if (cancellationToken.HasValue)
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } 
            else 
            {
                ____response = await proxy.Client.SendAsync(___httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The response message is not disposed here; its content stays reachable through
            // RawContent for later reading.
            return new DeleteResponse
            {
                StatusCode = ____response.StatusCode,
                RawContent = ____response.Content,
                RawHeaders = ____response.Headers,
                ReasonPhrase = ____response.ReasonPhrase
            };
        }
        
        
        public virtual async  Task<PatchResponse> Patch(string credentialUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            
            var url_ = "organization/smtp_credentials/{credential_uuid}";
            // Same identifier check as Delete, and it runs before the body is looked at.
            if(string.IsNullOrWhiteSpace(credentialUuid == null ? null : credentialUuid.ToString())) {
              throw new System.ArgumentException("Uri parameter credentialUuid cannot be null or empty!");
            }
            url_ = url_.Replace("{credential_uuid}", credentialUuid.ToString());
            var ___httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PATCH"), url_);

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
            // When a handler is set, Validate runs and a failing body is passed to the handler,
            // yet serialization and sending still go ahead.
            if (proxy.OnValidationError!=null && !contentBody.Validate())
            {
                proxy.OnValidationError( contentBody );
            }
            // The body is written as JSON through JsonMediaTypeFormatter, using the JsonProperty
            // names such as "isActive".
            ___httpRequestMessage.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody,  new System.Net.Http.Formatting.JsonMediaTypeFormatter());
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

            // Unlike Delete, the returned PatchResponse can deserialize an OK body into
            // PatchOKContent on demand.
            return new PatchResponse
            {
                StatusCode = ____response.StatusCode,
                RawContent = ____response.Content,
                RawHeaders = ____response.Headers,
                ReasonPhrase = ____response.ReasonPhrase
            };
        }
        

    }

}
