using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Webhooks.Kpn.ReferenceByUuid
{
    /// <summary>
    /// Posts KPN status updates to the path keyed by reference UUID.
    /// </summary>
    public class ReferenceByUuidResourceType
    {
        /// <summary>Resource type url</summary>
        public string Url => "webhooks/kpn/{reference_uuid}";

        private readonly ApiClient proxy;

        internal ReferenceByUuidResourceType(ApiClient proxy) { this.proxy = proxy; }

        /// <param name="contentBody">Request body used for the request as the body of the request.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <param name="completionOption">When the operation should complete (as soon as a response is available or after the complete response, including the content, is read).</param>
        /// <param name="additionalHeaders">Additional request headers to use for this call</param>
        /// <returns>PostOKContent</returns>
        public virtual async Task<PostResponse> Post(string referenceUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default)
        {
            var url = $"webhooks/kpn/{{reference_uuid}}";
            // verify required params are set
            if (string.IsNullOrWhiteSpace(referenceUuid?.ToString())) throw new ArgumentException("Uri parameter referenceUuid cannot be null or empty!");

            // The UUID is inserted into the path without URL encoding.
            url = url.Replace("{reference_uuid}", referenceUuid.ToString());
            // Create the request
            HttpRequestMessage httpRequest = new HttpRequestMessage(new HttpMethod("POST"), url);

            // Set the authorization
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                httpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            // Set additional headers
            if (additionalHeaders != null)
            {
                // Headers are added before the body exists, so content headers cannot be set
                // through this dictionary.
                foreach (var header in additionalHeaders)
                    httpRequest.Headers.Add(header.Key, header.Value);
            }
            // Validation
            if (proxy.OnValidationError != null)
            {
                // Validation runs only when OnValidationError is set. The request is sent
                // afterwards whatever the result.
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
            // The body is already attached, so the cancel token factory sees the full request.
            HttpResponseMessage httpResponse;
            if (cancellationToken.HasValue)
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Parse reponse
            var responseResult = new PostResponse();
            // Non-success status codes are returned, not thrown.
            responseResult.StatusCode = httpResponse.StatusCode;
            responseResult.RawContent = httpResponse.Content;
            responseResult.RawHeaders = httpResponse.Headers;            
            responseResult.ReasonPhrase = httpResponse.ReasonPhrase;
            return responseResult;
        }
    }
}
