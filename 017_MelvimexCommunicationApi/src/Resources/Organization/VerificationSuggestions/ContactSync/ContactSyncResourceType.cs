/*
 * Sends the PATCH that updates verification suggestions for external recipients in bulk. Patch
 * builds the fixed path, requires an OAuth token and adds caller headers. It lets the client's
 * OnValidationError handler see a body that fails Validate, then serializes PatchRequestParameter
 * as JSON and sends it. PatchResponse carries the raw reply and later maps 200, 400 and 401 bodies
 * to their own typed classes.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync
{
    /// <summary>
    /// Resource-type for 'contact_sync'.
    /// </summary>
    public class ContactSyncResourceType
    {
        /// <summary>
        /// Shared client settings used by Patch: the token, the HttpClient, the default
        /// cancellation factory, the validation handler and ConfigAwait.
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// The constructor is internal, so only code in this assembly creates the resource and
        /// chooses which client it uses.
        /// </summary>
        internal ContactSyncResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        public String Url
        {
            get { return "organization/verification_suggestions/contact_sync"; }
        }
        
        /// <summary>
        /// Updates verification suggestions for external recipients.
        /// </summary>
        /// <param name="contentBody">New values for the model's attributes</param>
        /// <param name="cancellationToken">Token to cancel the operation</param>
        /// <param name="completionOption">HttpCompletionOption to be used for the request</param>
        /// <param name="additionalHeaders">Additional headers that will be added to the HTTP request</param>
        /// <returns>
        /// <c>Task&lt;PatchResponse&gt;</c> and a strongly typed HttpResponseMessage
        /// </returns>
        public virtual async Task<PatchResponse> Patch(PatchRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, System.String> additionalHeaders = null)
        {
            // A fixed path with no placeholders. It matches Url but is built locally.
            var url = "organization/verification_suggestions/contact_sync";
            
            // A relative URI, resolved against the HttpClient's BaseAddress at send time.
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PATCH"), url);
            // Without a non-empty token the method throws InvalidOperationException, and nothing
            // is sent.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            // Added after Authorization. A duplicate Authorization entry or a content header makes
            // Headers.Add throw.
            if (additionalHeaders != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, System.String> h in additionalHeaders)
                {
                    httpRequestMessage.Headers.Add(h.Key, h.Value);
                }
            }
            
            // PatchRequestParameter.Validate checks Items through Items_Validator. A failure only
            // calls the handler, and the PATCH is still sent. With a handler set, a null
            // contentBody throws NullReferenceException here.
            if (proxy.OnValidationError != null && !(contentBody.Validate()))
            {
                proxy.OnValidationError(contentBody);
            }
            
            // JsonMediaTypeFormatter writes the body as JSON with Content-Type application/json. A
            // null Items is written as an explicit null.
            httpRequestMessage.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // The body is already attached, so the factory sees the full request. A
            // caller-supplied token skips the factory.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // assign default cancellation token if none is given and default CancelTokenFactory is defined
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            
            HttpResponseMessage httpResponseMessage;
            // The default ResponseContentRead buffers the body before returning.
            // ResponseHeadersRead leaves it to be streamed when PatchResponse.Content is read.
            if (cancellationToken.HasValue)
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponseMessage = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            // Returned for every status. The caller inspects StatusCode, or the typed properties,
            // which are null for unmapped codes.
            return new PatchResponse()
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
