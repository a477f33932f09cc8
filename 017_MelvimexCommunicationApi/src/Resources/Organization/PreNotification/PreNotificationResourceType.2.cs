/*
 * Sends the read, replace and status-update requests for the organization-wide pre-notification
 * email, and exposes the preview resource. The path is fixed with no identifier, so the only
 * precondition before a send is a non-empty OAuth token on the shared ApiClient. When the client
 * has an OnValidationError handler, Post and Patch report an invalid body to it and send anyway.
 * Every method returns the reply wrapped but unread. Only GetResponse later parses a typed body,
 * and only for status 200. A second namespace block defines the body type for the preview call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification
{
    /// <summary>
    /// Replace the pre-notification email content with the content specified in the request
    ///
    /// Update the pre-notification email content for a single language
    ///
    /// Update the enabled state of the pre-notification email
    /// </summary>
    public class PreNotificationResourceType
    {
        /// <summary>
        /// Supplies the HTTP client, token, cancellation factory, await setting and validation
        /// callback; read afresh on every call.
        /// </summary>
        private readonly ApiClient proxy;

        public Preview.PreviewResourceType Preview { get; private set; }

        /// <summary>
        /// Internal, so instances come from inside the library. The preview child receives this
        /// same client.
        /// </summary>
        internal PreNotificationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Preview = new Preview.PreviewResourceType(proxy);
        }

        /// <summary>
        /// /organization/pre_notification
        /// </summary>
        public string Url { get { return "organization/pre_notification"; } }

        /// <summary>
        /// Get the pre-notification email status and content objects
        ///
        /// Operation: getPreNotificationEmail
        /// Consumes: application/json
        /// Produces: application/json
        ///
        /// API Permission: read:organization_pre_notification_emails
        /// </summary>
        public virtual async Task<GetResponse> Get(
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // A constant path, so unlike the organizational-unit calls there is no argument to
            // check.
            var path = "organization/pre_notification";
            var request = new HttpRequestMessage(new HttpMethod("GET"), path);

            // A null or empty token throws InvalidOperationException before any send.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // HttpRequestHeaders.Add throws for malformed names and for content headers such as
            // Content-Type.
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders) request.Headers.Add(h.Key, h.Value);
            }


            // A caller's token takes precedence. Otherwise the factory is asked with the finished
            // request, and with neither the send has no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage response;
            // ConfigureAwait follows the client's setting for resuming on the captured context.
            if (cancellationToken.HasValue)
            {
                response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // An HTTP error status comes back here, not as an exception. The body stays unread
            // until GetResponse.Content is read.
            var responseObj = new GetResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

        /// <summary>
        /// Replace the pre-notification email content with the content specified in the request
        ///
        /// Operation: postPreNotificationEmail
        /// Consumes: application/json
        /// Produces: application/json
        ///
        /// API Permission: write:organization_pre_notification_emails
        /// </summary>
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Same path as Get; only the method and the body differ.
            var path = "organization/pre_notification";
            var request = new HttpRequestMessage(new HttpMethod("POST"), path);

            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders) request.Headers.Add(h.Key, h.Value);
            }

            // With a handler registered, an invalid body, such as a three-letter uppercase
            // language, goes to the handler and is then sent regardless. A null contentBody throws
            // NullReferenceException here.
            if (proxy.OnValidationError != null)
            {
                if (!contentBody.Validate()) proxy.OnValidationError(contentBody);
            }

            // Json.NET writes body, subject and language under their JsonProperty names as
            // application/json.
            request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Organization.PreNotification.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // The factory is called after the body is attached, so it sees the whole request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage response;
            if (cancellationToken.HasValue)
            {
                response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // PostResponse has no typed content, so the reply body is read through RawContent.
            var responseObj = new PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

        /// <summary>
        /// Update the pre-notification email status
        ///
        /// Operation: updatePreNotificationEmail
        /// Consumes: application/json
        /// Produces: application/json
        ///
        /// API Permission: write:organization_pre_notification_emails
        /// </summary>
        public virtual async Task<PatchResponse> Patch(
            PatchRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Same path as Get and Post; the PATCH body carries only the enabled flag.
            var path = "organization/pre_notification";
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), path);

            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null)
            {
                foreach (var h in additionalHeaders) request.Headers.Add(h.Key, h.Value);
            }

            // Enabled_Validator receives the bool. Runs only with a handler set, and a failing
            // body is still sent.
            if (proxy.OnValidationError != null)
            {
                if (!contentBody.Validate()) proxy.OnValidationError(contentBody);
            }

            // The flag is sent as {"enabled":true} or {"enabled":false}; no key is ever omitted.
            request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Organization.PreNotification.PatchRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request);
            }

            HttpResponseMessage response;
            if (cancellationToken.HasValue)
            {
                response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // PatchResponse adds no typed content, so callers inspect StatusCode and RawContent.
            var responseObj = new PatchResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification
namespace Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview
{
    /// <summary>
    /// Body for the preview call, with the same three fields and validators as the pre-notification
    /// Post body. It is a separate type in the Preview namespace, and PreviewResourceType.Post
    /// takes only this one.
    /// </summary>
    public class PostRequestParameter
    {
        public static Melvimex.Communication.Api.Base.ValidatorString Body_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

        public static Melvimex.Communication.Api.Base.ValidatorString Subject_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);

        /// <summary>
        /// Two or three lowercase letters: "fr" passes, "FR" fails.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Language_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^[a-z]{2,3}$", true);

        [JsonProperty("body")]
        public string Body { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// ISO-639-1
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// Short-circuits: a failing body skips the subject and language checks.
        /// </summary>
        public bool Validate()
        {
            return Body_Validator.Validate(Body) && Subject_Validator.Validate(Subject) && Language_Validator.Validate(Language);
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview
