/*
 * Sends the current user's push-notification requests on notifications/push. GET reads the token
 * data, PUT sends the sendNotificationsDefault flag, and POST sends a subscription type and token.
 * It also exposes DeviceByUuid for per-device deletion, built with the same ApiClient. Every call
 * requires the client's OAuth token and adds the caller's headers. Each may validate its body
 * through OnValidationError, picks a cancellation token and returns a response wrapping the raw
 * reply.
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

namespace Melvimex.Communication.Api.Resources.Notifications.Push
{
    public class PushResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Notifications.Push.DeviceByUuid.DeviceByUuidResourceType DeviceByUuid { get; private set; }

        internal PushResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // DeviceByUuid is created once here with the shared ApiClient, so its calls use the
            // same token and defaults.
            this.DeviceByUuid = new Melvimex.Communication.Api.Resources.Notifications.Push.DeviceByUuid.DeviceByUuidResourceType(proxy);
        }

        public string Url
        {
            get { return "notifications/push"; }
        }


        /// <summary>
        /// Get the users push notification token
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "notifications/push";
            var request = new HttpRequestMessage(new HttpMethod("GET"), url);
            // The token is checked before headers are built; an empty token throws
            // InvalidOperationException and nothing is sent.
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
                // Dictionary keys are unique, so each header name is added once. Names that
                // HttpRequestHeaders does not accept, such as Content-Type, make Add throw.
                foreach(var headerFieldKeyValue in additionalHeaders)
                {
                    request.Headers.Add(headerFieldKeyValue.Key, headerFieldKeyValue.Value);
                }
            }

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory is asked only when the caller passes no token, and it gets the
                // finished request.
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            if(cancellationToken != null)
            {
                // With ResponseHeadersRead the await ends once the headers arrive, and the body is
                // read later when GetResponse.Content is accessed.
                httpResponse = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Status, headers and reason phrase are copied; the body stays unread in RawContent.
            return new GetResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }

        /// <summary>
        /// Update the users push notification token
        /// </summary>
        public virtual async Task<PutResponse> Put(PutRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "notifications/push";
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
                // Validation runs only when a handler is attached. A failing body is passed to
                // OnValidationError and the PUT is sent anyway. With a handler set, a null
                // contentBody throws NullReferenceException here.
                if(contentBody.Validate() == false) proxy.OnValidationError((object)contentBody);
            }
            // The body is serialized as JSON under the name sendNotificationsDefault; false is
            // still written because the property is a plain bool.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // This runs after Content is set, so the factory sees the complete PUT.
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

            // The push PutResponse has no typed body.
            return new PutResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }

        /// <summary>
        /// Update the users push notification token
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "notifications/push";
            // POST and PUT share the same path; only the method and the body type tell them apart.
            var request = new HttpRequestMessage(new HttpMethod("POST"), url);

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
                // Same rule as Put: an invalid PostRequestParameter goes to the handler and is
                // sent regardless.
                if(contentBody.Validate() == false) proxy.OnValidationError((object)contentBody);
            }
            // The declared type PostRequestParameter decides which JsonProperty names and
            // JsonConverter attributes shape the serialized body.
            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            // Set the cancel token if not already set
            if(cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory sees the request including its POST body.
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            if(cancellationToken != null)
            {
                // ConfigAwait decides whether the rest of this method resumes on the captured
                // synchronization context.
                httpResponse = await proxy.Client.SendAsync(request, completionOption, (CancellationToken)cancellationToken).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Callers inspect StatusCode, because PostResponse parses nothing.
            return new PostResponse { StatusCode = httpResponse.StatusCode, RawContent = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase };
        }
    }
}
