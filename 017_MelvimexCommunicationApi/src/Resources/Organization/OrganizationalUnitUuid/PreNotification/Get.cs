/*
 * Reads and changes an organizational unit's pre-notification settings and adds notification
 * emails. All three methods of the resource type share one pipeline: put the unit identifier into
 * the path, require the OAuth token, add caller headers, optionally validate the body, serialize
 * it as JSON, choose a cancellation token and send through the shared HTTP client. Get's response
 * type parses a 200 body into the settings content on first read and caches it. Post and Patch
 * take request types declared beside this one in the same namespace, and the resource also exposes
 * a Preview sub-resource built on the same client.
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

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    /// <summary>
    /// Shape of a 200 body from Get: an enabled flag plus the list of configured notification
    /// emails.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Whether the prenotifications are enabled for this organizational unit
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// A JSON body without this field leaves Content null, while a missing enabled field leaves
        /// Enabled at false, since a bool cannot be null.
        /// </summary>
        [JsonProperty("content")]
        public ICollection<EntityPreNotificationEmail> Content { get; set; }

        /// <summary>
        /// Nothing in GetResponse calls this; both validators must pass, and &amp;&amp; skips the
        /// Content check once Enabled fails.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(Enabled) &&
                Content_Validator.Validate(Content);
        }


        /// <summary>
        /// These validators are static and public, so reassigning one changes the check for every
        /// instance.
        /// </summary>
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        /// <summary>
        /// The arguments are fixed here, and Validate above is the only reader of both fields in
        /// this file.
        /// </summary>
        public static ValidatorArray Content_Validator = new ValidatorArray(null, null, false, true);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    /// <summary>
    /// Wraps a Get reply; the raw content stays unparsed until Content is first read.
    /// </summary>
    public class GetResponse : Response
    {

        /// <summary>
        /// Caches the parsed body. It stays null for any status other than 200, so those reads
        /// re-run the switch each time and return null.
        /// </summary>
        private ResponseContent _typedContent = null;
        /// <summary>
        /// Gets the strong typed response content.
        /// </summary>
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                // Only 200 is parsed; a 404 or 500 falls through with no typed content, which
                // leaves ContentOK null.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and deserialized; the
                        // result is cached, so later reads do not touch RawContent again.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            }
        }
        /// <summary>
        /// Gets the typed response content when a 200 response is returned.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.PreNotification
{
    /// <summary>
    /// Entry point for the pre_notification path; it keeps the client it was constructed with and
    /// passes that client to Preview, so both use the same token and HTTP client.
    /// </summary>
    public class PreNotificationResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Created once in the constructor and not replaceable from outside, since the setter is
        /// private.
        /// </summary>
        public Resources.Organization.OrganizationalUnitUuid.PreNotification.Preview.PreviewResourceType Preview { get; private set; }

        internal PreNotificationResourceType (ApiClient proxy) {
            this.proxy = proxy;
            this.Preview = new Resources.Organization.OrganizationalUnitUuid.PreNotification.Preview.PreviewResourceType(proxy);
        }

        /// <summary>
        /// Gets the uri of this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Unfilled template; the methods below build their own copy of this literal, so
                // changing it alone does not move any request.
                return "organization/{organizational_unit_uuid}/pre_notification";
            }
        }



        /// <summary>
        /// Get the prenotification settings
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<GetResponse> Get(string organizationalUnitUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/pre_notification";
            // Rejects null, empty or whitespace identifiers, such as "" or "  ", with
            // ArgumentException before anything else runs.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("GET"), _url);
            // Without a token the call throws InvalidOperationException, and nothing has been sent
            // at that point.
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
                    // Each pair is added as a request header; an invalid value or a content header
                    // name makes Add throw.
                    _req.Headers.Add(item.Key, item.Value);
                }
            }
            // Register cancellation token factory
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // A caller-supplied token always wins; the client's factory is asked only when
                // none was given.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The status is not checked: a 403 comes back as a GetResponse whose ContentOK is
            // null.
            return new GetResponse
            {
                StatusCode = _res.StatusCode,
                RawContent = _res.Content,
                RawHeaders = _res.Headers,
                ReasonPhrase = _res.ReasonPhrase,
            };
        }


        /// <summary>
        /// Add a notification email
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<PostResponse> Post(string organizationalUnitUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/pre_notification";
            // Same guard as Get; the body type here is the PostRequestParameter from this
            // namespace, an email with body, subject and language.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("POST"), _url);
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
                    _req.Headers.Add(item.Key, item.Value);
                }
            }

            // Validate request object
            if (proxy.OnValidationError != null)
            {
                // Validation runs only when a handler is set. A failing body is reported to the
                // handler, and the request is still serialized and sent afterwards unless the
                // handler throws. A null contentBody throws here.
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
                // Asked after the body is attached, so the factory sees the full request.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // This PostResponse declares no typed content of its own, so callers read RawContent
            // for any reply body.
            return new PostResponse
            {
                StatusCode = _res.StatusCode,
                RawContent = _res.Content,
                RawHeaders = _res.Headers,
                ReasonPhrase = _res.ReasonPhrase,
            };
        }


        /// <summary>
        /// Change the prenotification settings
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<PatchResponse> Patch(string organizationalUnitUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/pre_notification";
            // Same identifier check and substitution as Get; for example, "ou-7" gives
            // organization/ou-7/pre_notification.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("PATCH"), _url);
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
                    _req.Headers.Add(item.Key, item.Value);
                }
            }

            // Validate request object
            if (proxy.OnValidationError != null)
            {
                // PatchRequestParameter validates only Enabled; a failure goes to the handler and
                // the PATCH is still sent.
                if (!contentBody.Validate())
                {
                    proxy.OnValidationError(contentBody);
                }
            }
        // serialize request body parameter
        _req.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // Register cancellation token factory
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // Runs after serialization, as in Post.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The status is copied through unchecked, so a failed PATCH must be detected from
            // StatusCode.
            return new PatchResponse
            {
                StatusCode = _res.StatusCode,
                RawContent = _res.Content,
                RawHeaders = _res.Headers,
                ReasonPhrase = _res.ReasonPhrase,
            };
        }


    }

}
