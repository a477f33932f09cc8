/*
 * Asks the service to render a preview of a pre-notification email. The request type mirrors the
 * one used to add an email but lives in its own namespace, so the two are separate types whose
 * validators are assigned separately. The resource's single Post method follows the shared
 * pipeline: put the unit identifier into the path, require the OAuth token and add caller headers.
 * It then reports validation failures to the client's handler if one is set, serializes the body
 * as JSON, picks a cancellation token and sends.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

// ReSharper disable All

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification.Preview
{
    /// <summary>
    /// Serialized with the JSON names body, subject and language; null strings are written as null,
    /// since no property here ignores nulls.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// The body of the email
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// The subject of the email
        /// </summary>
        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// The HTML language of the email
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// Short-circuits, so a body failure skips the subject and language checks.
        /// </summary>
        public bool Validate()
        {
            return Body_Validator.Validate(Body) &&
                Subject_Validator.Validate(Subject) &&
                Language_Validator.Validate(Language);
        }


        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, true);
        /// <summary>
        /// Accepts "fr", for example, but rejects "fr-CA" and "FR".
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", true);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification.Preview
{
    /// <summary>
    /// Declares nothing beyond Response.
    /// </summary>
    public class PostResponse : Response
    {
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification.Preview
{
    /// <summary>
    /// Built by PreNotificationResourceType with the same client, so it shares that token, HTTP
    /// client and default cancellation factory.
    /// </summary>
    public class PreviewResourceType
    {
        private readonly ApiClient proxy;

        internal PreviewResourceType (ApiClient proxy) {
            this.proxy = proxy;
        }

        /// <summary>
        /// Gets the uri of this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Unfilled template; Post substitutes into its own copy of this literal.
                return "organization/{organizational_unit_uuid}/pre_notification/preview";
            }
        }



        /// <summary>
        /// Preview a notification email
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<PostResponse> Post(string organizationalUnitUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/pre_notification/preview";
            // A null, empty or whitespace identifier throws ArgumentException; "ou-3" gives
            // organization/ou-3/pre_notification/preview.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("POST"), _url);
            // The token check follows path building, so a bad identifier is reported before a
            // missing token.
            if (!String.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Add custom headers
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    // Added to the request headers; Add throws on content header names or
                    // malformed values.
                    _req.Headers.Add(item.Key, item.Value);
                }
            }

            // Validate request object
            if (proxy.OnValidationError != null)
            {
                // Skipped entirely when no handler is set. On failure the handler receives the
                // body, and the request still goes out afterwards unless the handler throws.
                if (!contentBody.Validate())
                {
                    proxy.OnValidationError(contentBody);
                }
            }
        // serialize request body parameter
        _req.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // Register cancellation token factory
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // Consulted only when the caller passed no token; it sees the request with the
                // body attached.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The preview reply is not parsed here; callers read it from RawContent after checking
            // StatusCode.
            return new PostResponse
            {
                StatusCode = _res.StatusCode,
                RawContent = _res.Content,
                RawHeaders = _res.Headers,
                ReasonPhrase = _res.ReasonPhrase,
            };
        }


    }

}
