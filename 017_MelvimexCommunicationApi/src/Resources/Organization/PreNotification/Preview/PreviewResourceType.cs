/*
 * Sends the pre-notification preview request: it posts email content and returns the reply unread.
 * It follows the same sequence as the other resource calls: token check, extra headers, optional
 * validation callback, JSON body, cancellation token, send. The reply is wrapped in a
 * PostResponse, which has no typed content, so the rendered output must be read from RawContent.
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

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview
{
    public class PreviewResourceType
    {
        /// <summary>
        /// Shared with the parent pre-notification resource. Its token and settings are read at
        /// each call.
        /// </summary>
        private readonly ApiClient proxy;

        internal PreviewResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// /organization/pre_notification/preview
        /// </summary>
        public string Url { get { return "organization/pre_notification/preview"; } }

        /// <summary>
        /// Render a preview of the current pre-notification email template with specified content
        ///
        /// Operation: postPreNotificationEmailPreview
        /// Consumes: application/json
        /// Produces: text/html
        ///
        /// API Permission: write:organization_pre_notification_emails
        /// </summary>
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Fixed path; no identifier to validate.
            var path = "organization/pre_notification/preview";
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

            // Validation only happens when a handler is registered. An invalid body is passed to
            // it and then sent anyway, unless the handler throws.
            if (proxy.OnValidationError != null)
            {
                if (!contentBody.Validate()) proxy.OnValidationError(contentBody);
            }

            // Serialized with Json.NET as application/json using the body, subject and language
            // keys.
            request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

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

            // The body is not read here. An HTTP error status is returned rather than thrown, so
            // check StatusCode before reading RawContent.
            var responseObj = new PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };

            return responseObj;
        }

    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview
