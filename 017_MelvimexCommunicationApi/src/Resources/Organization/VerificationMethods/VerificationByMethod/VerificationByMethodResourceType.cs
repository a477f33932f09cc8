/*
 * Sends the PUT that switches one organization verification method on or off. Put fills the method
 * name into the path template and refuses to run without an OAuth token. It adds any caller
 * headers and reports a failed body check through the client's OnValidationError handler when one
 * is set. It then serializes the body as JSON and sends it through the client's HttpClient. The
 * reply comes back wrapped in PutResponse without its body being read, whatever the status, so
 * errors show up only through StatusCode and the typed content.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods.VerificationByMethod
{
    /// <summary>
    /// Resource-type for 'verification_methods/{verification_method}'.
    /// </summary>
    public class VerificationByMethodResourceType
    {
        /// <summary>
        /// Shared client state read on every call: the access token, the HttpClient, the default
        /// cancellation factory, the validation handler and the ConfigAwait setting.
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// The constructor is internal, so instances come from the parent
        /// VerificationMethodsResourceType, which passes its own client.
        /// </summary>
        internal VerificationByMethodResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        public String Url
        {
            // The path template only. Put builds its own copy of the template rather than reading
            // this property.
            get { return "organization/verification_methods/{verification_method}"; }
        }
        
        /// <summary>
        /// Enables or disables a verification method based on ID (<c>type</c>).
        /// </summary>
        /// <param name="verificationMethod">The method of verification</param>
        /// <param name="contentBody">New values for the model's attributes</param>
        /// <param name="cancellationToken">Token to cancel the operation</param>
        /// <param name="completionOption">HttpCompletionOption to be used for the request</param>
        /// <param name="additionalHeaders">Additional headers that will be added to the HTTP request</param>
        /// <returns>
        /// <c>Task&lt;PutResponse&gt;</c> and a strongly typed HttpResponseMessage
        /// </returns>
        public virtual async Task<PutResponse> Put(string verificationMethod, PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, System.String> additionalHeaders = null)
        {
            // Starts from the template. The placeholder is replaced below once the argument has
            // passed its check.
            var url = "organization/verification_methods/{verification_method}";
            // Null, empty and whitespace-only values are rejected with ArgumentException before
            // any request is built. ToString on a string returns the same value.
            if (string.IsNullOrWhiteSpace(verificationMethod == null ? null : verificationMethod.ToString()))
                throw new System.ArgumentException("Uri parameter verificationMethod cannot be null or empty!");
            
            // The value is inserted as given. For "abc", the path becomes
            // organization/verification_methods/abc.
            url = url.Replace("{verification_method}", verificationMethod.ToString());
            
            // A relative URI, so it is resolved against the HttpClient's BaseAddress when sent.
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), url);
            // The token check runs after the path check. A null or empty token never produces a
            // request.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // Raised before any network traffic. The caller must set OAuthAccessToken on the
                // client first.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            // Caller headers are added after Authorization. A second Authorization entry, or a
            // content header such as Content-Type, makes Headers.Add throw instead of being sent.
            if (additionalHeaders != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, System.String> h in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(h.Key, h.Value);
                }
            }
            
            // The check runs only when a handler is set, and a failed check does not stop the
            // send; the request goes out after the handler returns. With a handler set, a null
            // contentBody throws NullReferenceException here.
            if (proxy.OnValidationError != null && !(contentBody.Validate()))
            {
                // Receives the failing body object. Throwing from the handler is the only way for
                // it to stop this request.
                proxy.OnValidationError(contentBody);
            }
            
            // The body is attached before the default cancellation factory runs, so the factory
            // receives the complete request.
            httpRequestMessage.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // A token passed by the caller always wins. The factory is asked only when none was
            // given.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // assign default cancellation token if none is given and default CancelTokenFactory is defined
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            
            HttpResponseMessage httpResponseMessage;
            // With the default ResponseContentRead, the body is buffered before this await
            // finishes. ResponseHeadersRead returns after the headers and leaves the body to be
            // read later through PutResponse.Content.
            if (cancellationToken.HasValue)
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // There is no status check: a 400 or 500 reply is returned the same way as a 200. The
            // body is parsed only when Content is read.
            return new PutResponse()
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
