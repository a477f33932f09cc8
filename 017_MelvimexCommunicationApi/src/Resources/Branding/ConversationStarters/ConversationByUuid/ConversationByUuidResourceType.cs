/*
 * Sends an authenticated GET for the branding of one conversation starter, addressed by its uuid,
 * through the shared ApiClient. Get checks the uuid, fills it into the path, requires the client's
 * OAuth token, adds extra headers, picks a cancellation token and awaits the send. The reply comes
 * back as a GetResponse whose body is parsed only when read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Branding.ConversationStarters.ConversationByUuid
{
    /// <summary>
    /// Type-safe class for the 'ConversationByUuid' resource
    /// </summary>
    public class ConversationByUuidResourceType
    {
        #region class ConversationByUuidResourceType
    
        private readonly ApiClient proxy;
    
        internal ConversationByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
        }


        /// <summary>
        /// Url of the 'ConversationByUuid' resource
        /// </summary>
        public string Url { get { return "branding/conversation_starters/{conversation_uuid}";  } }

        /// <summary>
        /// Send a GET request for the 'ConversationByUuid' resource
        /// </summary>
        /// <param name="conversationUuid"></param>
        /// <param name="cancellationToken">The optional default cancel token of the proxy is ignored when this cancellationToken argument is set.</param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns>A task containing the response on completion</returns>
        public virtual async Task<GetResponse> Get(string conversationUuid, CancellationToken? cancellationToken = default(CancellationToken?),
             HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // The path comes from this literal, not from the Url property, so editing Url alone
            // does not move the request.
            string uri = "branding/conversation_starters/{conversation_uuid}";
        
    	    // A null, empty or whitespace-only uuid throws ArgumentException before any request is
    	    // built.
    	    if (string.IsNullOrWhiteSpace(conversationUuid?.ToString()))
    	    {
    		    throw new ArgumentException($"Uri parameter conversationUuid cannot be null or empty!");
    	    }
    	    // For example, uuid "c1" gives "branding/conversation_starters/c1", a relative path
    	    // that HttpClient resolves against its BaseAddress.
    	    uri = uri.Replace("{conversation_uuid}", conversationUuid.ToString());
    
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
                // Extra headers go on after Authorization; HttpHeaders.Add throws if a name is a
                // content header such as Content-Type.
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            
            // An explicit token always wins; the factory runs only without one and sees the
            // request with all headers set.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            
            // With neither a token nor a factory the send cannot be cancelled; ConfigAwait on the
            // client decides the continuation's context.
            if(cancellationToken.HasValue)
            {	
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {	
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            
            // Non-success statuses do not throw; the wrapper carries status, headers, reason and
            // content, and ContentOK is null unless the status was 200 OK.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
    
        }
        #endregion class ConversationByUuidResourceType
    }
}
