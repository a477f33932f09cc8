/*
 * Root client for the organization's verification suggestions: Get lists them, Post creates them,
 * and the constructor builds the ContactSync, EmailByAddress and Validate sub-resources around the
 * same ApiClient. Both calls attach the ApiClient's Bearer token and caller headers, choose a
 * cancellation token, send, and wrap the status, headers and raw content without reading the body.
 * Before sending, Post runs PostRequestParameter.Validate when the client has an OnValidationError
 * handler, then serializes the parameter as JSON. GetResponse parses a 200 body into GetOKContent
 * on first access; PostResponse adds nothing to Response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync;
using Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.EmailByAddress;
using Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.Validate;

namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions
{
    #region Get

    /// <summary>
    /// Unqualified GetOKContent and GetResponse in this namespace bind to these types rather than
    /// the same-named types in the EmailByAddress namespace imported above, because members of the
    /// enclosing namespace are found before the file's using directives.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        #region Static validators
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
        #endregion

        #region Properties and setters

        /// <summary>
        /// An absent items member leaves the collection null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "items")]
        public ICollection<VerificationSuggestion> Items { get; set; }
        #endregion

        #region Methods
        public bool Validate()
        {
            // The result comes solely from Items_Validator, so a null or empty list passes or
            // fails as that validator decides.
            return Items_Validator.Validate(Items);
        }
        #endregion
    }

    public class GetResponse : Response
    {
        #region Fields

        /// <summary>
        /// Null until an OK body has been parsed; later reads of Content return this cached object.
        /// </summary>
        private ResponseContent _typedContent;

        #endregion

        #region Properties

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                // Only 200 OK is parsed; for any other status Content stays null, and each access
                // repeats this check.
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks until the list is read; a parse error is thrown from the Content
                        // getter.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    default:
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null when the status is not OK.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

        #endregion
    }
    #endregion

    #region Post
    public class PostRequestParameter
    {
        #region Static validators

        /// <summary>
        /// Uses the same constructor arguments as GetOKContent.Items_Validator, but is a separate
        /// static instance.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true); 

        #endregion

        #region Properties and setters

        /// <summary>
        /// Post serializes this with Json.NET's JsonMediaTypeFormatter, which honors this
        /// attribute, so the body is an object with a single items member.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "items")]
        public ICollection<VerificationSuggestion> Items { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called by Post only when the ApiClient has an OnValidationError handler.
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }

        #endregion
    }

    /// <summary>
    /// Adds nothing to Response, so a create call exposes no typed body.
    /// </summary>
    public class PostResponse : Response
    {
    }
    #endregion
    #region ResourceType
    public class VerificationSuggestionsResourceType
    {
        private readonly ApiClient proxy;

        public string Url
        {
            get { return "organization/verification_suggestions"; }
        }

        #region Constructor

        /// <summary>
        /// Each sub-resource receives the same ApiClient, and every call reads the token and
        /// cancellation factory from it at call time, so settings changed later apply to all of
        /// them.
        /// </summary>
        internal VerificationSuggestionsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            ContactSync = new ContactSyncResourceType(proxy);
            EmailByAddress = new EmailByAddressResourceType(proxy);
            Validate = new ValidateResourceType(proxy);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Assigned once in the constructor; the private setter keeps callers from replacing it.
        /// </summary>
        public ContactSyncResourceType ContactSync { get; private set; }

        public EmailByAddressResourceType EmailByAddress { get; private set; }

        /// <summary>
        /// Validate data for the creation of verification suggestions.
        /// </summary>
        public ValidateResourceType Validate { get; private set; }

        /// <summary>
        /// Retrieve verification suggestions.
        /// </summary>
        public virtual async Task<GetResponse> Get(
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Fixed relative path, resolved against the HTTP client's base address.
            var uri = "organization/verification_suggestions";
            var request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // A null or empty token throws InvalidOperationException before anything is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Caller headers go on the request headers only; content header names make Add throw.
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    request.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }

            // A token passed by the caller takes precedence; otherwise the factory, if set, is
            // called with the built request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = cancellationToken != null
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The body is left unread for GetResponse.Content; a non-success status is returned,
            // not thrown.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        /// <summary>
        /// Create verification suggestions.
        /// </summary>
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var uri = "organization/verification_suggestions";
            var request = new HttpRequestMessage(new HttpMethod("POST"), uri);

            // Same token rule as Get: without a token the call throws before validation or
            // serialization.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    request.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }

            // Because && short-circuits, Validate runs only when a handler is set. The handler
            // receives the parameter object, and when it returns normally the request is still
            // built and sent; only an exception from the handler stops the call.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // ObjectContent serializes contentBody with the JSON formatter when the content is
            // sent and sets an application/json Content-Type. For example, one suggestion yields
            // {"items":[{...}]}, and a null Items yields {"items":null} under the formatter's
            // default null handling.
            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // Cancellation is chosen after the content is attached, so the factory sees the
            // complete request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = cancellationToken != null
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The status and raw content are returned without being read; PostResponse defines no
            // typed parse of them.
            return new PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
        #endregion
    }
    #endregion
}
