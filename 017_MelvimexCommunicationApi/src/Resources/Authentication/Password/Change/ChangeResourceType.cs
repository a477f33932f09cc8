/*
 * Changes the account password. Post serializes a PostRequestParameter as JSON and posts it with a
 * bearer token to the relative path authentication/password/change. PostResponse defines no typed
 * body, so callers rely on the status code and raw content it carries.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Password.Change
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Threading;
    using System.Threading.Tasks;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    /// <summary>
    /// <para>Response data for the POST operation</para>
    /// <para>Possible HTTP status codes:</para>
    /// <para>200: OK</para>
    /// </summary>
    public class PostResponse : Response
    {
    }
    
    public class ChangeResourceType
    {
        private readonly ApiClient proxy;
        
        internal ChangeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        
        public string Url
        {
            get
            {
                return "authentication/password/change";
            }
        }
        
        
        /// <summary>
        /// Post Operation
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string path = this.Url;
    
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);
    
            // Authentication is checked first, so a missing token throws InvalidOperationException
            // before any validation or body building happens.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }
            }
            
            // Validate runs only when an OnValidationError handler is set. A failing body is
            // reported to the handler, and the request is still sent unless the handler throws.
            // With no handler, contentBody is never checked.
            if (this.proxy.OnValidationError != null && !contentBody.Validate())
            {
                        this.proxy.OnValidationError(contentBody);
            }
            
            
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names
            // oldPassword and newPassword are what go on the wire.
            requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter()); 
            
            // The default factory runs after the body is attached, so it is given the complete
            // request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }
    
            HttpResponseMessage responseMessage;
            if (cancellationToken.HasValue)
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }
            
            // There is no status check: any reply, including errors, comes back as a PostResponse
            // with its content unread.
            return new PostResponse
            {
                StatusCode = responseMessage.StatusCode,
                RawContent = responseMessage.Content,
                RawHeaders = responseMessage.Headers,
                ReasonPhrase = responseMessage.ReasonPhrase,
            };
        }
    }
}
