using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Webhooks.Chargebee
{
    /// <summary>
    /// Posts Chargebee events to the fixed webhook path.
    /// </summary>
    public class ChargebeeResourceType
    {
        /// <summary>Resource type url</summary>
        public string Url => "webhooks/chargebee";

        private readonly ApiClient proxy;

        internal ChargebeeResourceType(ApiClient proxy) { this.proxy = proxy; }

        /// <param name="contentBody">Request body used for the request as the body of the request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <param name="completionOption">When the operation should complete (as soon as a response is available or after the complete response, including the content, is read).</param>
        /// <param name="additionalHeaders">Additional request headers to use for this call</param>
        /// <returns>PostOKContent</returns>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default)
        {
            // This call adds no Authorization header and does not check OAuthAccessToken, unlike
            // the other calls.
            var url = $"webhooks/chargebee";

            // Create the request
            HttpRequestMessage httpRequest = new HttpRequestMessage(new HttpMethod("POST"), url);
            
            // Set additional headers
            if (additionalHeaders != null)
            {
                // A duplicate or invalid header name throws here, before the request is sent.
                foreach (var header in additionalHeaders)
                    httpRequest.Headers.Add(header.Key, header.Value);
            }
            // Validation
            if (proxy.OnValidationError != null)
            {
                // Validation runs only when OnValidationError is set, and the request is sent
                // afterwards regardless.
                if (!contentBody.Validate())
                {
                    proxy.OnValidationError(contentBody);
                }
            }

            // Add the content
            httpRequest.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
            
            // Make the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
            // An explicit token wins over the client factory's token.
            HttpResponseMessage httpResponse;
            if (cancellationToken.HasValue)
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Parse reponse
            var responseResult = new PostResponse();
            // The status code is returned, not thrown.
            responseResult.StatusCode = httpResponse.StatusCode;
            responseResult.RawContent = httpResponse.Content;
            responseResult.RawHeaders = httpResponse.Headers;            
            responseResult.ReasonPhrase = httpResponse.ReasonPhrase;
            return responseResult;
        }
   }
}
