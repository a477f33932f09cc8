/*
 * Sends an authenticated GET for one account's branding, addressed by its uuid, through the shared
 * ApiClient. Get checks the uuid, fills it into the path, requires the client's OAuth token, adds
 * any extra headers, picks a cancellation token and awaits the send. The reply comes back as a
 * GetResponse whose body is parsed later, on demand.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Branding.Accounts.AccountByUuid
{
    /// <summary>
    /// Type-safe class for the 'AccountByUuid' resource
    /// </summary>
    public class AccountByUuidResourceType
    {
        #region class AccountByUuidResourceType
    
        private readonly ApiClient proxy;
    
        internal AccountByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
        }


        /// <summary>
        /// Url of the 'AccountByUuid' resource
        /// </summary>
        public string Url { get { return "branding/accounts/{account_uuid}";  } }

        /// <summary>
        /// Send a GET request for the 'AccountByUuid' resource
        /// </summary>
        /// <param name="accountUuid"></param>
        /// <param name="cancellationToken">The optional default cancel token of the proxy is ignored when this cancellationToken argument is set.</param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns>A task containing the response on completion</returns>
        public virtual async Task<GetResponse> Get(string accountUuid, CancellationToken? cancellationToken = default(CancellationToken?),
             HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // The path comes from this literal, not from the Url property, so editing Url alone
            // does not change where the request goes.
            string uri = "branding/accounts/{account_uuid}";
        
    	    // A null, empty or whitespace-only uuid throws ArgumentException before any request is
    	    // built.
    	    if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
    	    {
    		    throw new ArgumentException($"Uri parameter accountUuid cannot be null or empty!");
    	    }
    	    // For example, uuid "abc" gives "branding/accounts/abc", a relative path that
    	    // HttpClient resolves against its BaseAddress.
    	    uri = uri.Replace("{account_uuid}", accountUuid.ToString());
    
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);
    
            // A missing or empty token throws InvalidOperationException, so no request leaves
            // without an Authorization header.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            HttpResponseMessage response;
            
            if (additionalHeaders != null)
            {
                // Extra headers are added after Authorization; HttpHeaders.Add throws if a name is
                // a content header such as Content-Type.
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            
            // The factory runs only when the caller passed no token, and it receives the request
            // with every header already set.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            
            // With neither a token nor a factory the send has no cancellation; ConfigAwait on the
            // client decides the continuation's context.
            if(cancellationToken.HasValue)
            {	
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {	
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            
            // Non-success statuses do not throw; status, headers, reason and content go into the
            // wrapper, and ContentOK stays null unless the status was 200 OK.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
    
        }
        #endregion class AccountByUuidResourceType
    }
}
