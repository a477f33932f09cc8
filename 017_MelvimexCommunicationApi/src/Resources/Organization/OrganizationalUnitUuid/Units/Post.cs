/*
 * Creates an organizational unit beneath the one named in the path. The caller's name and optional
 * SCIM identifier are validated if the client has a validation handler, then serialized as JSON
 * and sent with the OAuth token. The reply's response type parses a 200 body into the new unit's
 * details and a 409 body into a list of duplicates, and caches whichever it parsed. Other statuses
 * leave the typed content null and must be handled through StatusCode and RawContent.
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

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Units
{
    /// <summary>
    /// Details of the created unit as returned on a 200.
    /// </summary>
    public class PostOKContent : ResponseContent
    {

        /// <summary>
        /// Number of accounts within the organizational unit
        /// </summary>
        [JsonProperty("accounts")]
        public long Accounts { get; set; }

        /// <summary>
        /// Identifier of the organizational unit
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Whether or not this organizational unit is the default one for all new users
        /// </summary>
        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Base64 encoded logo of the organizational unit
        /// </summary>
        [JsonProperty("logo", NullValueHandling = NullValueHandling.Ignore)]
        public string Logo { get; set; }

        /// <summary>
        /// Name of the organizational unit
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Fields marked Ignore do not receive null JSON values, so Logo, PrimaryBusinessContact
        /// and ScimIdentifier stay null when they are absent or null.
        /// </summary>
        [JsonProperty("primaryBusinessContact", NullValueHandling = NullValueHandling.Ignore)]
        public EntityPrimaryBusinessContact PrimaryBusinessContact { get; set; }

        /// <summary>
        /// Branding for noreply header/footer, subject tag and signature.
        /// </summary>
        [JsonProperty("currentBranding")]
        public string CurrentBranding { get; set; }

        /// <summary>
        /// SCIM unique identification number.
        /// </summary>
        [JsonProperty("scimIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public string ScimIdentifier { get; set; }

        /// <summary>
        /// Covers only the five fields without NullValueHandling.Ignore; each must pass, and
        /// evaluation stops at the first failure.
        /// </summary>
        public bool Validate()
        {
            return Accounts_Validator.Validate(Accounts) &&
                Id_Validator.Validate(Id) &&
                IsDefault_Validator.Validate(IsDefault) &&
                Name_Validator.Validate(Name) &&
                CurrentBranding_Validator.Validate(CurrentBranding);
        }


        /// <summary>
        /// These validators are shared by all instances and publicly assignable, so replacing one
        /// changes validation everywhere this type is checked.
        /// </summary>
        public static ValidatorNumber Accounts_Validator = new ValidatorNumber(null, null, false, 0, false, true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase IsDefault_Validator = new ValidatorBase(true);
        public static ValidatorString Logo_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Name_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase PrimaryBusinessContact_Validator = new ValidatorBase(false);
        public static ValidatorString CurrentBranding_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString ScimIdentifier_Validator = new ValidatorString(null, null, null, false);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Units
{
    /// <summary>
    /// Body of a 409 reply: the duplicates that blocked creation.
    /// </summary>
    public class PostConflictContent : ResponseContent
    {

        [JsonProperty("duplicates")]
        public ICollection<EOrganizationalUnitUpdateError> Duplicates { get; set; }

        public bool Validate()
        {
            return Duplicates_Validator.Validate(Duplicates);
        }


        /// <summary>
        /// Differs from the array validator in the pre-notification settings only in its third
        /// argument, which is true here.
        /// </summary>
        public static ValidatorArray Duplicates_Validator = new ValidatorArray(null, null, true, true);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Units
{
    /// <summary>
    /// Request body; Name is always written, as null if unset, while a null ScimIdentifier is left
    /// out of the JSON entirely.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// Name of the organizational unit *(required)*
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// SCIM unique identification number.
        /// </summary>
        [JsonProperty("scimIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public string ScimIdentifier { get; set; }

        /// <summary>
        /// Checks Name alone; this method does not validate the SCIM identifier.
        /// </summary>
        public bool Validate()
        {
            return Name_Validator.Validate(Name);
        }


        /// <summary>
        /// Passes 255 first, unlike the response's name validator, which passes null.
        /// </summary>
        public static ValidatorString Name_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorString ScimIdentifier_Validator = new ValidatorString(null, null, null, false);
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Units
{
    /// <summary>
    /// Turns the raw reply into typed content on first read, according to the status code.
    /// </summary>
    public class PostResponse : Response
    {

        /// <summary>
        /// Holds the first successful parse; for a 201 or 400 it stays null, and every read of
        /// Content re-runs the switch.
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

                // Example: a 409 yields PostConflictContent, so ContentConflict returns it and
                // ContentOK returns null through the as cast.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks until the body is read; the result is cached, so the body is read
                        // only once.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    case HttpStatusCode.Conflict:
                        // Parsed the same way as the 200 case and cached in the same field, so
                        // each response holds only one typed form.
                        _typedContent = RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                // Null for any status other than 200 or 409.
                return _typedContent;
            }
        }
        /// <summary>
        /// Gets the typed response content when a 200 response is returned.
        /// </summary>
        public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }

        /// <summary>
        /// Gets the typed response content when a 409 response is returned.
        /// </summary>
        public virtual PostConflictContent ContentConflict { get { return Content as PostConflictContent; } }
    }
}

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Units
{
    /// <summary>
    /// Holds the shared client and exposes the single POST operation on the units path.
    /// </summary>
    public class UnitsResourceType
    {
        private readonly ApiClient proxy;

        internal UnitsResourceType (ApiClient proxy) {
            this.proxy = proxy;
        }

        /// <summary>
        /// Gets the uri of this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // Template only; Post builds its own copy.
                return "organization/{organizational_unit_uuid}/units";
            }
        }



        /// <summary>
        /// Create a new organizational unit
        /// </summary>
        /// <param name="cancellationToken">Token that can be used to cancel the request.</param>
        /// <param name="completionOption">Completion option, default is ResponseContentRead.</param>
        /// <param name="additionalHeaders">Dictionary object containing additional headers.</param>
        public virtual async Task<PostResponse> Post(string organizationalUnitUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,  Dictionary<string, string> additionalHeaders = null)
        {
            // Replace path parameters with given input
            string _url = "organization/{organizational_unit_uuid}/units";
            // Rejects null, empty or whitespace identifiers; "root" becomes
            // organization/root/units.
            if (String.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }
            _url = _url.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());

            // Create HttpRequest
            var _req = new HttpRequestMessage(new HttpMethod("POST"), _url);
            // A missing token throws InvalidOperationException before headers, validation or
            // sending.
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
                    // These go to the request headers only, and content header names make Add
                    // throw.
                    _req.Headers.Add(item.Key, item.Value);
                }
            }

            // Validate request object
            if (proxy.OnValidationError != null)
            {
                // Runs only when a handler is set. A null contentBody throws here, and a body that
                // fails is passed to the handler and then still sent unless the handler throws.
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
                // Used only when the caller supplied no token; the factory gets the request with
                // its JSON body.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            }

            // Send HttpRequest
            var _res = cancellationToken.HasValue ? await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // A 409 is returned, not thrown; read ContentConflict to see the duplicates.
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
