/*
 * Client calls for one verification suggestion addressed by email. EmailByAddressResourceType.Get
 * and Delete each put the escaped address into the path, add a Bearer token from the shared
 * ApiClient plus any caller headers, pick a cancellation token, send through the client's HTTP
 * client, and wrap the raw result without reading the body. GetResponse later parses a 200 body
 * into GetOKContent on first access to Content and caches it; DeleteResponse adds nothing to
 * Response. Both calls need ApiClient.OAuthAccessToken set beforehand, or they throw before
 * anything is sent, and non-success statuses are returned rather than thrown.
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

namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.EmailByAddress
{
    #region Delete
    /// <summary>
    /// Adds no members to Response, so a delete result carries only what Response itself exposes,
    /// such as status, headers and reason phrase.
    /// </summary>
    public class DeleteResponse : Response
    {
    }
    #endregion

    #region Get
    /// <summary>
    /// The suggestion record returned by a successful Get, parsed by GetResponse.Content.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        #region Static validators

        public static ValidatorString EmailAddress_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", false);
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);
        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorString AccessCode_Validator = new ValidatorString(255, 1, null, true);
        public static ValidatorString AccessCodeHint_Validator = new ValidatorString(255, 1, null, true);
        #endregion

        #region Properties and setters

        [Newtonsoft.Json.JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "fullName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Include)]
        public string FullName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "phoneNumber", NullValueHandling = Newtonsoft.Json.NullValueHandling.Include)]
        public string PhoneNumber { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "accessCode", NullValueHandling = Newtonsoft.Json.NullValueHandling.Include)]
        public string AccessCode { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "accessCodeHint", NullValueHandling = Newtonsoft.Json.NullValueHandling.Include)]
        public string AccessCodeHint { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Only EmailAddress is checked, so the result depends on that one field alone.
        /// </summary>
        public bool Validate()
        {
            return EmailAddress_Validator.Validate(EmailAddress);
        }
        #endregion
    }

    public class GetResponse : Response
    {
        #region Fields

        /// <summary>
        /// Null until an OK body has been parsed; Content then returns this cached object on every
        /// later access.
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

                // Only 200 OK produces a typed body; any other status leaves Content null.
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks until the body is read and deserialized; a malformed body throws
                        // from the Content getter itself, not from Get.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    default:
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null for any status other than OK, because the cast of a null Content yields null.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

        #endregion
    }
    #endregion

    /// <summary>
    /// Holds no state besides the ApiClient, so each call reads the token, cancellation factory and
    /// HTTP client from it at the moment of the call.
    /// </summary>
    public class EmailByAddressResourceType
    {
        private readonly ApiClient proxy;

        public string Url
        {
            // The template is informational: Get and Delete each build their own copy of this
            // string rather than reading the property.
            get { return "organization/verification_suggestions/{email_address}"; }
        }

        /// <summary>
        /// Internal, so instances are created inside the library;
        /// VerificationSuggestionsResourceType's constructor creates one and passes in its own
        /// ApiClient.
        /// </summary>
        internal EmailByAddressResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Retrieve a verification suggestion.
        /// </summary>
        public virtual async Task<GetResponse> Get(
            string emailAddress,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var uri = "organization/verification_suggestions/{email_address}";
            if (string.IsNullOrWhiteSpace(emailAddress?.ToString())) { throw new ArgumentException("Uri parameter emailAddress cannot be null or empty!"); }
            // The address is escaped, so characters such as '/', '?' or '#' stay within the
            // single path segment.
            uri = uri.Replace("{email_address}", Uri.EscapeDataString(emailAddress.ToString()));
            var request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // A null or empty token throws InvalidOperationException here, so a call without
            // credentials fails locally and never reaches the network.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Caller headers are added after Authorization through HttpRequestHeaders.Add, which
            // accepts request headers only; a content header name such as Content-Type makes Add
            // throw InvalidOperationException.
            if (additionalHeaders != null)
            {
                foreach (var headerPair in additionalHeaders)
                {
                    request.Headers.Add(headerPair.Key, headerPair.Value);
                }
            }

            // A token passed by the caller always takes precedence. Only when none is passed is
            // the ApiClient's factory called with the finished request, and its result is used in
            // place of the missing argument.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            // With no token from either source, the overload without a token is used.
            // ConfigureAwait(proxy.ConfigAwait) lets the ApiClient decide whether the continuation
            // resumes on the captured context.
            var response = cancellationToken != null
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The body is not read here: RawContent keeps the HttpContent, and GetResponse.Content
            // deserializes it on demand. A 404 or 500 comes back as an ordinary GetResponse
            // carrying that StatusCode.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        /// <summary>
        /// Delete a verification suggestion.
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(
            string emailAddress,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var uri = "organization/verification_suggestions/{email_address}";
            // Same null, empty and whitespace check as in Get, throwing ArgumentException before
            // any request is built.
            if (string.IsNullOrWhiteSpace(emailAddress?.ToString())) { throw new ArgumentException("Uri parameter emailAddress cannot be null or empty!"); }
            // As in Get, the address is escaped, so characters such as '/', '?' or '#' stay
            // within the single path segment.
            uri = uri.Replace("{email_address}", Uri.EscapeDataString(emailAddress.ToString()));
            // DELETE sends no body; only the escaped address in the path identifies the
            // suggestion.
            var request = new HttpRequestMessage(new HttpMethod("DELETE"), uri);

            // As in Get, a missing token throws before sending.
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

            // The caller's token takes precedence; otherwise the factory, if set, supplies one for
            // this request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(request);

            var response = cancellationToken != null
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Status, raw content, headers and reason phrase are copied as in Get. DeleteResponse
            // defines no typed parse of RawContent, so reading any body is up to Response or the
            // caller.
            return new DeleteResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
}
