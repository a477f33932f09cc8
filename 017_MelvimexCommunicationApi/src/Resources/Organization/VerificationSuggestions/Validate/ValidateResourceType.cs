/*
 * Client call that posts CSV text to the suggestion validation endpoint and reads back accepted
 * and rejected lists. ValidateResourceType.Post sends PostRequestParameter.Text as a UTF-8
 * text/csv body with the shared ApiClient's Bearer token, then wraps the reply in PostResponse
 * without reading it. PostResponse.Content parses a 200 body into PostOKContent once and caches
 * it. PostOKContent keeps any JSON members it has no property for in an extension-data dictionary,
 * and mirrors them into the public AdditionalProperties through serialization callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync;
using Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.EmailByAddress;
using Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.Validate;

namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.Validate
{
    #region Post
    /// <summary>
    /// Result of a successful validation post, parsed by PostResponse.Content.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        #region Static validators

        public static ValidatorArray Accepted_Validator = new ValidatorArray(null, null, false, false);
        public static ValidatorArray Rejected_Validator = new ValidatorArray(null, null, false, false);
        #endregion

        #region Properties and setters

        /// <summary>
        /// An absent accepted member leaves this collection null; Include makes a null list
        /// serialize back as an explicit null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "accepted", NullValueHandling = Newtonsoft.Json.NullValueHandling.Include)]
        public ICollection<VerificationSuggestionValidationAccepted> Accepted { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "rejected", NullValueHandling = Newtonsoft.Json.NullValueHandling.Include)]
        public ICollection<VerificationSuggestionValidationRejected> Rejected { get; set; }

        /// <summary>
        /// Properties that are not (yet) defined in this type
        /// </summary>
        [Newtonsoft.Json.JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// Properties that are not (yet) defined in this type
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Runs after Json.NET has filled the object. Unknown members gathered in
        /// _additionalProperties are copied into a new public dictionary, so later edits to
        /// AdditionalProperties do not reach the private one until the next serialization. When the
        /// private dictionary is null, AdditionalProperties is left unchanged.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// Runs before Json.NET writes the object. The public dictionary is copied back into the
        /// extension-data field, so its entries are written as top-level members; for example,
        /// AdditionalProperties holding "note" = "x" serializes as an extra note member next to
        /// accepted and rejected. A null AdditionalProperties leaves the private dictionary as it
        /// was.
        /// </summary>
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        #endregion

        #region Methods

        public bool Validate()
        {
            return
                true;
        }
        #endregion
    }

    /// <summary>
    /// Carries no JSON attributes because Post sends Text itself as the raw request body rather
    /// than serializing this object.
    /// </summary>
    public class PostRequestParameter
    {
        #region Properties and setters

        /// <summary>
        /// [CSV](https://datatracker.ietf.org/doc/html/rfc4180) text.
        /// </summary>
        public string Text { get; set; }

        #endregion
    }

    public class PostResponse : Response
    {
        #region Fields

        /// <summary>
        /// Null until an OK body has been parsed, then returned on every later access to Content.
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

                // Only 200 OK is parsed; for any other status Content stays null.
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks until the body is read and parsed; a malformed body throws from
                        // the getter, not from Post.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    default:
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null for any status other than OK.
        /// </summary>
        public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }

        #endregion
    }

    #endregion

    public class ValidateResourceType
    {
        private readonly ApiClient proxy;

        public string Url
        {
            // Same fixed path that Post builds locally; reading this property has no side effect.
            get { return "organization/verification_suggestions/validate"; }
        }

        /// <summary>
        /// Created by VerificationSuggestionsResourceType, which gives it the same ApiClient as its
        /// sibling resources.
        /// </summary>
        internal ValidateResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Validates data with a [CSV](https://datatracker.ietf.org/doc/html/rfc4180) format.
        /// </summary>
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Has no path parameters, so the path is fixed and is resolved against the HTTP
            // client's base address.
            var uri = "organization/verification_suggestions/validate";
            var request = new HttpRequestMessage(new HttpMethod("POST"), uri);

            // A null or empty token throws InvalidOperationException before the body is built or
            // anything is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Headers are added to the request only; content headers passed here make
            // HttpRequestHeaders.Add throw.
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    request.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }

            // StringContent encodes Text as UTF-8 and sets Content-Type to text/csv;
            // charset=utf-8. A null contentBody throws NullReferenceException here, and a null
            // Text makes the StringContent constructor throw ArgumentNullException; both happen
            // after the token check. Unlike the parent resource's Post, this call runs no
            // OnValidationError check.
            request.Content = new StringContent(contentBody.Text, Encoding.UTF8, "text/csv");

            // A token passed by the caller takes precedence; only when none is passed does the
            // ApiClient's factory receive the finished request and supply one.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            // Without a token from either source, the overload without one is used; the
            // ApiClient's ConfigAwait setting decides where the continuation resumes.
            var response = cancellationToken != null
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The reply is not read here; a non-success status is returned in PostResponse rather
            // than thrown.
            return new PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
