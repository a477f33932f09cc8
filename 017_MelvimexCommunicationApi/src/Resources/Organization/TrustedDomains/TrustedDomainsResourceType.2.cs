using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.TrustedDomains
{
    /// <summary>
    /// Resource-type for 'trusted_domains'.
    /// </summary>
    public class TrustedDomainsResourceType
    {
        private readonly ApiClient proxy;
        
        internal TrustedDomainsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        public String Url
        {
            get { return "organization/trusted_domains"; }
        }
        
        /// <summary>
        /// Returns list of trusted domains.
        /// </summary>
        /// <param name="cancellationToken">Token to cancel the operation</param>
        /// <param name="completionOption">HttpCompletionOption to be used for the request</param>
        /// <param name="additionalHeaders">Additional headers that will be added to the HTTP request</param>
        /// <returns>
        /// <c>Task&lt;GetResponse&gt;</c> and a strongly typed HttpResponseMessage
        /// </returns>
        public virtual async Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, System.String> additionalHeaders = null)
        {
            // Same path as Post; the HTTP method alone picks the operation.
            var url = "organization/trusted_domains";
            
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // Requires a token; an empty string is treated the same as null.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            // Duplicate keys, or a second Authorization header, make Headers.Add throw.
            if (additionalHeaders != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, System.String> h in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(h.Key, h.Value);
                }
            }
            
            
            // The factory sees the full request, so it can vary the timeout by method or path.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // assign default cancellation token if none is given and default CancelTokenFactory is defined
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            
            HttpResponseMessage httpResponseMessage;
            if (cancellationToken.HasValue)
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // Non-2xx responses come back as a normal result, not an exception.
            return new GetResponse()
                {
                    StatusCode = httpResponseMessage.StatusCode,
                    RawContent = httpResponseMessage.Content,
                    RawHeaders = httpResponseMessage.Headers,
                    ReasonPhrase = httpResponseMessage.ReasonPhrase
                }
            ;
        }
        
        /// <summary>
        /// Add a domain to the organization's domain allow-list.
        /// </summary>
        /// <param name="contentBody">List of trusted domains to add.Total number of entries (including already configured trusted domains) cannot exceed 1000.</param>
        /// <param name="cancellationToken">Token to cancel the operation</param>
        /// <param name="completionOption">HttpCompletionOption to be used for the request</param>
        /// <param name="additionalHeaders">Additional headers that will be added to the HTTP request</param>
        /// <returns>
        /// <c>Task&lt;PostResponse&gt;</c> and a strongly typed HttpResponseMessage
        /// </returns>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, System.String> additionalHeaders = null)
        {
            // The server caps the total list, existing plus new entries, at 1000 domains.
            var url = "organization/trusted_domains";
            
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
            // Throws before the body is built when no token is set.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            if (additionalHeaders != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, System.String> h in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(h.Key, h.Value);
                }
            }
            
            // The body's Validate always returns true, so this handler is never invoked.
            if (proxy.OnValidationError != null && !(contentBody.Validate()))
            {
                proxy.OnValidationError(contentBody);
            }
            
            // A null DomainsList is omitted from the JSON.
            httpRequestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // The caller's token wins; otherwise the factory may supply one.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // assign default cancellation token if none is given and default CancelTokenFactory is defined
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            
            HttpResponseMessage httpResponseMessage;
            if (cancellationToken.HasValue)
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // The caller must check StatusCode; errors are not raised.
            return new PostResponse()
                {
                    StatusCode = httpResponseMessage.StatusCode,
                    RawContent = httpResponseMessage.Content,
                    RawHeaders = httpResponseMessage.Headers,
                    ReasonPhrase = httpResponseMessage.ReasonPhrase
                }
            ;
        }
    }
}
