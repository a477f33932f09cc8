/*
 * Reads the organization's verification methods and exposes the per-method resource. The
 * constructor builds VerificationByMethod on the same ApiClient. Get sends a GET with no body,
 * carrying the OAuth bearer token and any caller headers. It returns the raw reply wrapped in
 * GetResponse, whose Content parses a 200 body into the method list.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods
{
    /// <summary>
    /// Resource-type for 'verification_methods'.
    /// </summary>
    public class VerificationMethodsResourceType
    {
        /// <summary>
        /// The client shared with the child resource. It supplies the token, the HttpClient, the
        /// cancellation factory and the await setting.
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Resource-type for 'verification_methods/{verification_method}'.
        /// </summary>
        public Melvimex.Communication.Api.Resources.Organization.VerificationMethods.VerificationByMethod.VerificationByMethodResourceType VerificationByMethod { get; private set; }
        
        /// <summary>
        /// The constructor is internal. The child is built once here with the same client, and its
        /// private setter keeps it fixed.
        /// </summary>
        internal VerificationMethodsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            VerificationByMethod = new Melvimex.Communication.Api.Resources.Organization.VerificationMethods.VerificationByMethod.VerificationByMethodResourceType(proxy);
        }
        
        public String Url
        {
            get { return "organization/verification_methods"; }
        }
        
        /// <summary>
        /// Returns organization verification methods.
        /// </summary>
        /// <param name="cancellationToken">Token to cancel the operation</param>
        /// <param name="completionOption">HttpCompletionOption to be used for the request</param>
        /// <param name="additionalHeaders">Additional headers that will be added to the HTTP request</param>
        /// <returns>
        /// <c>Task&lt;GetResponse&gt;</c> and a strongly typed HttpResponseMessage
        /// </returns>
        public virtual async Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, System.String> additionalHeaders = null)
        {
            // A fixed path with no placeholders, so no argument checks are needed before building
            // the request.
            var url = "organization/verification_methods";
            
            // A relative URI, resolved against the HttpClient's BaseAddress when sent.
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // Throws InvalidOperationException before sending if the token is null or empty.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            // Headers.Add rejects content headers and a second Authorization value, so such
            // entries throw instead of being sent.
            if (additionalHeaders != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, System.String> h in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(h.Key, h.Value);
                }
            }
            
            
            // A GET has no body and no validation step, so the factory sees the request with its
            // headers only.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // assign default cancellation token if none is given and default CancelTokenFactory is defined
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            
            HttpResponseMessage httpResponseMessage;
            // Without a token, the send cannot be cancelled through this call. ConfigAwait decides
            // whether the continuation returns to the captured context.
            if (cancellationToken.HasValue)
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // Returned for any status. Callers check StatusCode before relying on ContentOK, which
            // is null for replies other than 200.
            return new GetResponse()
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
