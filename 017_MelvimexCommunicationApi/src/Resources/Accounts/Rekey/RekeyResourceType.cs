/*
 * Maps the "accounts/rekey" route onto two calls that share one request path. Get returns a
 * GetResponse whose Content parses the list of rekeyable accounts. Post sends an empty-bodied POST
 * whose PostResponse adds nothing to the base Response, so only the status, headers, reason and
 * raw body come back. Both calls need the shared ApiClient to hold an OAuth token. Each copies
 * caller headers, chooses a cancellation token and sends through the client's HttpClient.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Accounts.Rekey
{
    using Melvimex.Communication.Api.Base;

    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591
    public class RekeyResourceType
    {
    
        /// <summary>
        /// Read on each call for the token, HttpClient, defaults and callbacks.
        /// </summary>
        private readonly ApiClient proxy;
    
    
        internal RekeyResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

    
        /// <summary>
        /// Same literal the methods use, though they do not read this property.
        /// </summary>
        public string Url
        {
            get
            {
                return "accounts/rekey";
            }
        }
         
    
        /// <summary>
        /// Retrieves accounts with an invalid or unset public key. This is a temporary action necessary for the software transition from <b>v4 to v5</b>.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {        
            var url = "accounts/rekey";
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // A null or empty token throws InvalidOperationException before anything is sent.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            // Added after Authorization, so a caller entry with that name cannot replace the
            // bearer value.
            if (additionalHeaders != null)
            {
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // An explicit token wins; the factory is asked only when none is passed, and a null
            // result means the send runs without one.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                // ConfigAwait chooses whether the rest of the method resumes on the captured
                // context.
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // Every status is returned as data; only transport failures and cancellation surface
            // as exceptions from SendAsync.
            return new GetResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
        
    
        /// <summary>
        /// After you made sure that your Organization has rekeyed all invalid accounts, call this endpoint to switch to using the newest public keys (for the accounts that have them).
        /// </summary>
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {        
            var url = "accounts/rekey";
            
            // Sends no content: unlike the account creation call, this path has no body,
            // validation or formatter.
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            if (additionalHeaders != null)
            {
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // The factory sees a request with headers but no content.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // This PostResponse has no typed content, so callers judge the outcome by StatusCode
            // and ReasonPhrase.
            return new PostResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
        
    }
    #pragma warning restore 1591
}
