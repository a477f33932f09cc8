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

namespace Melvimex.Communication.Api.Resources.Webhooks.Messagebird
{
    /// <summary>
    /// Forwards a MessageBird delivery report as a GET with query parameters.
    /// </summary>
    public class MessagebirdResourceType
    {
        /// <summary>Resource type url</summary>
        public string Url => "webhooks/messagebird";

        private readonly ApiClient proxy;

        internal MessagebirdResourceType(ApiClient proxy) { this.proxy = proxy; }

        /// <summary>Receive a Delivery Receipt from an SMS-message, informing Melvimex that the message was delivered. Confirms the delivery of a message by recipient.  </summary>
        /// <param name="id">The id of the message as given by MessageBird.</param>
        /// <param name="reference">Reference for the message (if passed along when sending the message).</param>
        /// <param name="recipient">The MSISDN of the recipient this delivery report is about.</param>
        /// <param name="status">The new status of the message as a single character.  Possible values are:   - `scheduled`     Status is returned when you schedule the message for delivery in the future.     - `sent`     Message has been successfully sent. This indicates that the message has been accepted by the upstream connectivity provider and requested to be sent. The message could still be queued there for retry, rate limiting, or submitted out of band.     - `buffered`     Message is buffered on the upstream connection. This happens specifically when sending to China Mobile, which instead of giving us failure messages, return “Send OK” whether the message was sent or not. The platform will respond with “buffered” while the connection continues to send and re-run the message until the message expires, or the requested validity time is met.     - `delivered`     Message has been confirmed as delivered by the upstream provider and confirmed to MessageBird using a delivery receipt. The message was successfully delivered to the remote handset.     - `expired`     Message has been expired by the upstream connection and is not confirmed as delivered. The message was not delivered by the requested expiration time.     - `delivery_failed`     Message has been rejected by the upstream provider or is responded back as failed in the delivery report. The message was not delivered to the destination. @enum {string}</param>
        /// <param name="statusDatetime">Dateteime of the current status in format `YYYY-MM-DDThh:mm:ss±hh:mm`.</param>
        /// <param name="statusErrorCode">Error code, if an error occurred for the message. For `failed` and `rejected` messages this will be populated.  Possible values are:   - `0` &#x3D; No Error   - `1` &#x3D; Unknown Error   - `24` &#x3D; Missing Parameters   - `25` &#x3D; Invalid Parameter Value   - `26` &#x3D; Invalid Originator   - `31` &#x3D; Not enough credits   - `101` &#x3D; Unroutable   - `102` &#x3D; Network Error   - `103` &#x3D; Duplicate message   - `104` &#x3D; Unknown submit error   - `105` &#x3D; Message expired   - `103` &#x3D; Duplicate message   - `104` &#x3D; Unknown submit error   - `105` &#x3D; Message expired   - `311` &#x3D; Not AVAILABLE   - `321` &#x3D; UNDELIVERABLE   - `330` &#x3D; EXPIRED   - `420` &#x3D; Generic delivery error</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <param name="completionOption">When the operation should complete (as soon as a response is available or after the complete response, including the content, is read).</param>
        /// <param name="additionalHeaders">Additional request headers to use for this call</param>
        /// <returns>GetOKContent</returns>
        public virtual async Task<GetResponse> Get(string id, string reference, string recipient, EStatus status, string statusDatetime, long? statusErrorCode, CancellationToken? cancellationToken = default, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default)
        {
            // The query is built in parameter order. '&' is placed before a parameter only when an
            // earlier one was written, so skipped parameters leave no empty pairs.
            var url = $"webhooks/messagebird";
            
            string qs = string.Empty;
            // The null check runs first, so GetAsString is never called with a null id.
            qs += string.IsNullOrWhiteSpace(id == null ? null : ApiClient.GetAsString(id)) ? "":(qs.Any() ? "&" : "") + "id=" + HttpUtility.UrlEncode(ApiClient.GetAsString(id));
            qs += string.IsNullOrWhiteSpace(reference == null ? null : ApiClient.GetAsString(reference)) ? "":(qs.Any() ? "&" : "") + "reference=" + HttpUtility.UrlEncode(ApiClient.GetAsString(reference));
            qs += string.IsNullOrWhiteSpace(recipient == null ? null : ApiClient.GetAsString(recipient)) ? "":(qs.Any() ? "&" : "") + "recipient=" + HttpUtility.UrlEncode(ApiClient.GetAsString(recipient));
            // status is an enum and is always present. It is sent unless its string form is blank.
            qs += string.IsNullOrWhiteSpace(ApiClient.GetAsString(status)) ? "":(qs.Any() ? "&" : "") + "status=" + HttpUtility.UrlEncode(ApiClient.GetAsString(status));
            // statusDatetime is sent as given. UrlEncode turns '+' in an offset into "%2b" and ':'
            // into "%3a".
            qs += string.IsNullOrWhiteSpace(statusDatetime == null ? null : ApiClient.GetAsString(statusDatetime)) ? "":(qs.Any() ? "&" : "") + "statusDatetime=" + HttpUtility.UrlEncode(ApiClient.GetAsString(statusDatetime));
            // A null statusErrorCode is left out. A value of 0 is still sent as
            // "statusErrorCode=0".
            qs += string.IsNullOrWhiteSpace(!statusErrorCode.HasValue ? null : ApiClient.GetAsString(statusErrorCode)) ? "":(qs.Any() ? "&" : "") + "statusErrorCode=" + HttpUtility.UrlEncode(ApiClient.GetAsString(statusErrorCode));
            // When every optional value is null, the URL is just "webhooks/messagebird?status=…".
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
                // A duplicate or invalid header name throws here, before the request is sent.
                foreach (var header in additionalHeaders)
                    httpRequest.Headers.Add(header.Key, header.Value);
            }

            // Make the request
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest);
            // The caller's token takes precedence over the client factory's token.
            HttpResponseMessage httpResponse;
            if (cancellationToken.HasValue)
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                httpResponse = await proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Parse reponse
            var responseResult = new GetResponse();
            // The response is returned without a status check, so callers must inspect StatusCode.
            responseResult.StatusCode = httpResponse.StatusCode;
            responseResult.RawContent = httpResponse.Content;
            responseResult.RawHeaders = httpResponse.Headers;            
            responseResult.ReasonPhrase = httpResponse.ReasonPhrase;
            return responseResult;
        }
    }
}
