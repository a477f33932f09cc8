/*
 * Sends the GET and PUT requests for the organization's Smart Gateway settings through the shared
 * ApiClient. Each call builds a request on a relative path, requires the client's OAuth access
 * token and adds the caller's headers. It then picks a cancellation token, awaits the send and
 * wraps status, headers, reason phrase and unread content in a response object. PUT also validates
 * and serializes a PutRequestParameter body. Non-success HTTP statuses come back as responses, not
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Gateways.Smart
{
    public class SmartResourceType
    {
        private readonly ApiClient proxy;

        internal SmartResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get { return "notifications/gateways/smart"; }
        }


        /// <summary>
        /// Get the organization's Smart Gateway settings
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "notifications/gateways/smart";
            var request = new HttpRequestMessage(new HttpMethod("GET"), url);
            // The token check comes before any header or body work, so a null or empty token
            // throws InvalidOperationException without sending anything.
            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer "+ proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            HttpResponseMessage httpResponse;

            // Add additional headers
            if(additionalHeaders != null)
            {
                // These are added after Authorization. A name that HttpRequestHeaders rejects,
                // such as a content header, makes Add throw and aborts the call before sending.
                foreach(var headerFieldKeyValue in additionalHeaders)
                {
                    request.Headers.Add(headerFieldKeyValue.Key, headerFieldKeyValue.Value);
                }
            }

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory gets the fully built request, so it can inspect it. A token passed
                // by the caller always takes precedence over the factory.
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            if(cancellationToken != null)
            {
                // completionOption decides when this await finishes. ResponseContentRead waits for
                // the full body; ResponseHeadersRead returns after the headers and leaves the body
                // to be read when Content is accessed.
                httpResponse = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The body is not read here; GetResponse parses it lazily from RawContent.
            return new GetResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }

        /// <summary>
        /// Update the organization's Smart Gateway settings
        /// </summary>
        public virtual async Task<PutResponse> Put(PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "notifications/gateways/smart";
            var request = new HttpRequestMessage(new HttpMethod("PUT"), url);

            if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer "+ proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            HttpResponseMessage httpResponse;

            // Add additional headers
            if(additionalHeaders != null)
            {
                foreach(var headerFieldKeyValue in additionalHeaders)
                {
                    request.Headers.Add(headerFieldKeyValue.Key, headerFieldKeyValue.Value);
                }
            }

            // Call contract validation
            if(proxy.OnValidationError != null)
            {
                // Validation runs only when an OnValidationError handler is set. An invalid body
                // is reported to the handler and the request is still sent. With a handler set, a
                // null contentBody throws here.
                if(contentBody.Validate() == false) proxy.OnValidationError((object)contentBody);
            }
            // ObjectContent serializes the body with the JSON formatter when the request is sent,
            // so JsonProperty names such as sendSecuredSendingNotification appear in the payload.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // This step comes after the body is attached, so the factory sees the complete PUT
                // request.
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            if(cancellationToken != null)
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // PutResponse has no typed content, so callers check StatusCode and RawContent.
            return new PutResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }
    }
}
