/*
 * Reads and updates one organization business rule, addressed by its id, through the shared
 * ApiClient. Get and Put follow the same steps: check the id, fill it into the path, require the
 * client's OAuth token, add extra headers, choose a cancellation token and await the send. Put
 * also runs the optional validation hook and attaches the JSON body before the token is chosen.
 * Each returns a wrapper whose body is parsed only on demand and only for 200 OK.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById
{
    /// <summary>
    /// Type-safe class for the 'RuleById' resource
    /// </summary>
    public class RuleByIdResourceType
    {
        #region class RuleByIdResourceType
    
        private readonly ApiClient proxy;
    
        internal RuleByIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
        }


        /// <summary>
        /// Url of the 'RuleById' resource
        /// </summary>
        public string Url { get { return "business_rules/organization/{rule_id}";  } }

        /// <summary>
        /// Send a GET request for the 'RuleById' resource
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="cancellationToken">The optional default cancel token of the proxy is ignored when this cancellationToken argument is set.</param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns>A task containing the response on completion</returns>
        public virtual async Task<GetResponse> Get(string ruleId, CancellationToken? cancellationToken = default(CancellationToken?),
             HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // The path comes from this literal, not from the Url property; id "r1" gives
            // "business_rules/organization/r1", relative to the client's BaseAddress.
            string uri = "business_rules/organization/{rule_id}";
        
    	    // A null, empty or whitespace-only id throws ArgumentException before any request
    	    // exists.
    	    if (string.IsNullOrWhiteSpace(ruleId?.ToString()))
    	    {
    		    throw new ArgumentException($"Uri parameter ruleId cannot be null or empty!");
    	    }
    	    uri = uri.Replace("{rule_id}", ruleId.ToString());
    
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);
    
            // Without a token this throws InvalidOperationException, so nothing is sent without an
            // Authorization header.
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
                // HttpHeaders.Add throws for content headers such as Content-Type, which do not
                // belong on request headers.
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            
            // An explicit token always wins; the factory sees the request with every header
            // already set.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            
            // With no token and no factory the send cannot be cancelled; ConfigAwait on the client
            // decides the continuation's context.
            if(cancellationToken.HasValue)
            {	
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {	
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            
            // Non-success statuses do not throw; callers read StatusCode and use ContentOK, which
            // stays null unless the status was 200 OK.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
    
        }
        
        /// <summary>
        /// Send a PUT request for the 'RuleById' resource
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="contentBody"></param>
        /// <param name="cancellationToken">The optional default cancel token of the proxy is ignored when this cancellationToken argument is set.</param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns>A task containing the response on completion</returns>
        public virtual async Task<PutResponse> Put(string ruleId, PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?),
             HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Put repeats Get's literal path, so a change to the route must be made in both
            // methods; Url is not consulted.
            string uri = "business_rules/organization/{rule_id}";
        
    	    // The id and token checks run before the body is touched, so a bad id or a missing
    	    // token throws even when contentBody is valid.
    	    if (string.IsNullOrWhiteSpace(ruleId?.ToString()))
    	    {
    		    throw new ArgumentException($"Uri parameter ruleId cannot be null or empty!");
    	    }
    	    uri = uri.Replace("{rule_id}", ruleId.ToString());
    
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PUT"), uri);
    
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
                foreach (var header in additionalHeaders)
                {
                    // Extra headers go onto request headers only; content headers like
                    // Content-Type would make Add throw here as well.
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // Validate runs only when an OnValidationError handler is set; a failing body is
            // passed to the handler, and unless the handler throws, the request is still sent.
            if(proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names and the
            // enum converter on PutRequestParameter shape the body, with blocking and enabled
            // written as JSON booleans.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // The body is attached before the factory runs, so a default cancel token factory sees
            // the complete request, content included.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }
            
            if(cancellationToken.HasValue)
            {	
                // The explicit or factory token is passed through; ConfigAwait on the client
                // controls where the await resumes.
                response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {	
                response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            
            // Wrapped the same way as Get's result; ContentOK parses a 200 OK body into
            // PutOKContent on first access.
            return new PutResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase};
    
        }
        #endregion class RuleByIdResourceType
    }
}
