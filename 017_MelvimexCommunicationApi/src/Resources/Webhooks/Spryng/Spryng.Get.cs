using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Webhooks.Spryng
{
    /// <summary>
    /// Forwards a Spryng delivery receipt as a GET with query parameters.
    /// </summary>
    public class SpryngResourceType
    {
        /// <summary>Resource type url</summary>
        public string Url => "webhooks/spryng";

        private readonly ApiClient proxy;

        internal SpryngResourceType(ApiClient proxy) { this.proxy = proxy; }

        /// <summary>Receive a Delivery Receipt from an SMS-message, informing Melvimex that the message was delivered. Confirms the delivery of a message by recipient.  </summary>
        /// <param name="rEFERENCE">An unique ID associated with this MT message. This is to guarantee that the MT message is sent exactly once. </param>
        /// <param name="sTATUS">Delivery status of the MT message. - `200021` &#x3D; DELIVERED &gt; This message was successfully delivered to the destination. - `200026` &#x3D; BUFFERED &gt; The message was sent to the operator, which did not acknowledge receipt nor failure. The message might or might not have been delivered to the destination. - `200027` &#x3D; EXPIRED &gt; This message is expired (either by the operator or by SPRYNG), and probably was not delivered to the destination.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <param name="completionOption">When the operation should complete (as soon as a response is available or after the complete response, including the content, is read).</param>
        /// <param name="additionalHeaders">Additional request headers to use for this call</param>
        /// <returns>GetOKContent</returns>
        public virtual async Task<GetResponse> Get(string rEFERENCE, long sTATUS, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default)
        {
            // Parameters are appended in a fixed order, REFERENCE then STATUS. Each one is
            // prefixed with '&' only when qs already holds text.
            var url = $"webhooks/spryng";
            
            string qs = string.Empty;
            // A null or blank reference is left out entirely rather than sent as "REFERENCE=".
            qs += string.IsNullOrWhiteSpace(rEFERENCE == null ? null : ApiClient.GetAsString(rEFERENCE)) ? "":(qs.Any() ? "&" : "") + "REFERENCE=" + HttpUtility.UrlEncode(ApiClient.GetAsString(rEFERENCE));
            // sTATUS is a long and always has a string form, so STATUS is always sent. For
            // example, 200021 gives "STATUS=200021".
            qs += string.IsNullOrWhiteSpace(ApiClient.GetAsString(sTATUS)) ? "":(qs.Any() ? "&" : "") + "STATUS=" + HttpUtility.UrlEncode(ApiClient.GetAsString(sTATUS));
            // With both parameters set, the URL becomes
            // "webhooks/spryng?REFERENCE=abc&STATUS=200021".
            url += qs.Any() ? "?" + qs : "";

            // Create the request
            HttpRequestMessage httpRequest = new HttpRequestMessage(new HttpMethod("GET"), url);

            // Set the authorization
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                httpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            // Set additional headers
            if (additionalHeaders != null)
            {
                // Same header rules as the other calls: a duplicate or restricted name throws
                // before anything is sent.
                foreach (var header in additionalHeaders)
                    httpRequest.Headers.Add(header.Key, header.Value);
            }

            // Make the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
            // Token resolution order: the caller's token first, then the client factory, then
            // none.
            HttpResponseMessage httpResponse;
            if (cancellationToken.HasValue)
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Parse reponse
            var responseResult = new GetResponse();
            // Non-success status codes are returned, not thrown.
            responseResult.StatusCode = httpResponse.StatusCode;
            responseResult.RawContent = httpResponse.Content;
            responseResult.RawHeaders = httpResponse.Headers;            
            responseResult.ReasonPhrase = httpResponse.ReasonPhrase;
            return responseResult;
        }
    }
}
