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

namespace Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlanById
{
    /// <summary>A specific price plan from Chargebee provider for the Melvimex platform</summary>
    public class PlanByIdResourceType
   {
        /// <summary>Resource type url</summary>
        public string Url => "website/chargebee/plans/{plan_id}";

        private readonly ApiClient proxy;

        internal PlanByIdResourceType(ApiClient proxy) { this.proxy = proxy; }

        /// <summary>Gets a specific price plan from Chargebee provider for the Melvimex platform Returns</summary>
        /// <param name="planId">Plan id from chargebee</param>
        /// <param name="currency">Currency</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <param name="completionOption">When the operation should complete (as soon as a response is available or after the complete response, including the content, is read).</param>
        /// <param name="additionalHeaders">Additional request headers to use for this call</param>
        /// <returns>GetOKContent</returns>
        public virtual async Task<GetResponse> Get(string planId, ECurrency currency, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default)
        {
            // The template is kept with its placeholder and then filled by Replace, so it matches
            // the Url pattern above.
            var url = $"website/chargebee/plans/{{plan_id}}";
            // verify required params are set
            if (string.IsNullOrWhiteSpace(planId?.ToString())) throw new ArgumentException("Uri parameter planId cannot be null or empty!");

            // planId goes into the path as given, without URL encoding, so a value holding '/' or
            // '?' changes the path.
            url = url.Replace("{plan_id}", planId.ToString());
            string qs = string.Empty;
            // The currency is added only when its string form is not blank. With qs empty, the
            // result looks like "currency=EUR", and the value is URL encoded.
            qs += string.IsNullOrWhiteSpace(ApiClient.GetAsString(currency)) ? "" : (qs.Any() ? "&" : "") + "currency=" + HttpUtility.UrlEncode(ApiClient.GetAsString(currency));
            // The '?' is added only when at least one query parameter was written, so a bare path
            // never ends in '?'.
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
                // Headers.Add throws on a duplicate or an invalid header name, such as a content
                // header. An extra Authorization header would be added next to the bearer one.
                foreach (var header in additionalHeaders)
                    httpRequest.Headers.Add(header.Key, header.Value);
            }

            // Make the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
            // An explicit token wins. The client's factory is asked only when the caller passed
            // none, and it receives the finished request.
            HttpResponseMessage httpResponse;
            // With no token from either source, the client's own timeout is the only limit on the
            // call.
            if (cancellationToken.HasValue)
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Parse reponse
            var responseResult = new GetResponse();
            // The status code is copied as is, and no exception is thrown for non-success codes.
            // Callers must check StatusCode themselves.
            responseResult.StatusCode = httpResponse.StatusCode;
            // The content is handed over unread. With ResponseHeadersRead, the body is still
            // streaming and must be read and disposed by the caller.
            responseResult.RawContent = httpResponse.Content;
            responseResult.RawHeaders = httpResponse.Headers;            
            responseResult.ReasonPhrase = httpResponse.ReasonPhrase;
            return responseResult;
        }
   }
}
